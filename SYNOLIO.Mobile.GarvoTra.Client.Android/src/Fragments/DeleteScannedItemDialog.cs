/*
 * Asks the user to confirm deleting one scanned item, titled with its barcode, and on OK calls the
 * activity's RemoveItem with that item's GUID. The GUID travels as a string in a private Bundle
 * that is saved under StateKey and restored in OnCreate, so the dialog still knows its item after
 * the fragment is recreated. Clicks on the Cancel and Save buttons come back to
 * DialogButtonClicked because the dialog is its own listener.
 */
using Android.App;
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
	public class DeleteScannedItemDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		public DeleteScannedItemDialog() { }

		/// <summary>
		/// Rejects a host that isn't an IScannedItemView here, since DataContext casts Activity
		/// unconditionally when OK is pressed.
		/// </summary>
		public static DeleteScannedItemDialog NewInstance(Activity context, ScannedItem item)
		{
			if (context is not IScannedItemView)
				throw new ArgumentException("context must implement IScannedItemView");

			var dialog = new DeleteScannedItemDialog();

			dialog.Title = string.Format(context.Resources.GetString(Resource.String.delete_item_message), item.Barcode);
			dialog.GUID = item.GUID.ToString();

			return dialog;
		}

		private const string OkButtonTag = "BUTTON_OK";
		private const string StateKey = "DeleteScannedItem_State";
		private Bundle state = new Bundle();
		private global::Android.Views.View view;
		/// <summary>
		/// Reads and writes the state Bundle directly, so it only holds a value after NewInstance
		/// sets it or OnCreate restores the saved Bundle.
		/// </summary>
		private string GUID { get { return state.GetString("GUID"); } set { state.PutString("GUID", value); } }

		protected IScannedItemView DataContext { get { return (IScannedItemView)Activity; } }

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBundle(StateKey, state);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// Restoring must come before any GUID access; otherwise the fresh empty Bundle gives
			// back no GUID.
			if (savedInstanceState != null)
				state = savedInstanceState.GetBundle(StateKey);

			base.OnCreate(savedInstanceState);
		}

		public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.delete_scanned_item, null);

			// Buttons are added only when there is no saved state, so a restored dialog does not
			// add a second pair here.
			if (savedInstanceState == null)
			{
				AddButton(ParentContext.Resources.GetString(Resource.String.CancelText), "CANCEL", true);
				AddButton(ParentContext.Resources.GetString(Resource.String.SaveText), OkButtonTag, true);
			}

			this.Cancelable = false;

			return view;
		}

		protected override IMobileDialogEventListener DialogEventListener
		{
			get { return this; }
		}

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			if (buttonTag == OkButtonTag)
			{
				// The GUID string is turned back into a Guid for RemoveItem, and then the dialog
				// closes; Cancel only closes it.
				DataContext.RemoveItem(new Guid(GUID));

				Dismiss();
			}
			else if (buttonTag == "CANCEL")
				Dismiss();
		}
	}
}
