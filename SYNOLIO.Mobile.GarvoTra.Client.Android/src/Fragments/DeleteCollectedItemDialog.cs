/*
 * Asks the user to confirm removing one expected item and, on confirmation, has the hosting
 * activity remove it by GUID. NewInstance builds the title from the item's description and stores
 * the GUID as a string in a private Bundle. OnSaveInstanceState writes that Bundle under StateKey
 * and OnCreate reads it back, so the GUID survives recreation of the fragment. The dialog is its
 * own button listener, so each button click lands in DialogButtonClicked.
 */
using Android.App;
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
	public class DeleteCollectedItemDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		public DeleteCollectedItemDialog() { }

		/// <summary>
		/// Checks the host type up front because DataContext later casts Activity without checking
		/// it. An activity that does not implement IRouteJobScanView throws ArgumentException here.
		/// </summary>
		public static DeleteCollectedItemDialog NewInstance(Activity context, ExpectedScannedItem item)
		{
			if (context is not IRouteJobScanView)
				throw new ArgumentException("context must implement IRouteJobScanView");

			var dialog = new DeleteCollectedItemDialog();

			dialog.Title = string.Format(context.Resources.GetString(Resource.String.delete_item_message), item.Description);
			dialog.GUID = item.GUID.ToString();

			return dialog;
		}
		private const string OkButtonTag = "BUTTON_OK";
		/// <summary>
		/// Kept in the state Bundle rather than a field, so the value set in NewInstance is part of
		/// what OnSaveInstanceState saves.
		/// </summary>
		private string GUID { get { return state.GetString("GUID"); } set { state.PutString("GUID", value); } }
		private const string StateKey = "DeleteCollectedItem_State";
		private Bundle state = new Bundle();
		private global::Android.Views.View view;
		protected IRouteJobScanView DataContext { get { return (IRouteJobScanView)Activity; } }

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBundle(StateKey, state);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// On recreation the saved Bundle replaces the empty one from the field initializer,
			// which is what lets DialogButtonClicked still read the GUID.
			if (savedInstanceState != null)
				state = savedInstanceState.GetBundle(StateKey);

			base.OnCreate(savedInstanceState);
		}

		public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.delete_collected_item, null);

			// Buttons are added only on first creation, so a recreated dialog does not add them a
			// second time here.
			if (savedInstanceState == null)
			{
				AddButton(ParentContext.Resources.GetString(Resource.String.CancelText), "CANCEL", true);
				AddButton(ParentContext.Resources.GetString(Resource.String.SaveText), OkButtonTag, true);
			}

			// With Cancelable off, the dialog closes only through the Dismiss calls in
			// DialogButtonClicked.
			this.Cancelable = false;

			return view;
		}

		protected override IMobileDialogEventListener DialogEventListener
		{
			get { return this; }
		}

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			// On OK the stored string is parsed back into a Guid, and the activity, cast to
			// IRouteJobScanContext, removes the item before the dialog closes. A tag other than OK
			// or CANCEL leaves the dialog open.
			if (buttonTag == OkButtonTag)
			{
				((IRouteJobScanContext)DataContext).RemoveCollectedItem(new Guid(GUID));

				Dismiss();
			}
			else if (buttonTag == "CANCEL")
				Dismiss();
		}
	}
}
