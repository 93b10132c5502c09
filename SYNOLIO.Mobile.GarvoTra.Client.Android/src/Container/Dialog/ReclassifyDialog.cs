/*
 * Lets the user pick an action to reclassify to from a spinner and passes the chosen action id
 * back to the parent context. NewInstance checks the activity, sets the title, and stores the
 * action ids and descriptions in a Bundle. That Bundle is saved with the instance state and
 * restored in OnCreate, so a recreated dialog keeps its list and its choice. The spinner writes
 * the selection into ActionId, and the OK button reads it, treating 0 as nothing chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
	using View = global::Android.Views.View;

	public class ReclassifyDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		public interface IReclassifyContext
		{
			void CommitReclassify(int reclassifyToActionId);
		}

		protected IReclassifyContext ReclassifyContext => (IReclassifyContext)ParentContext;

		const string CancelButtonTag = "BUTTON_CANCEL";
		const string OkButtonTag = "BUTTON_OK";

		/// <summary>
		/// Every dialog value lives in this Bundle so that all of them survive recreation together;
		/// the properties below are typed accessors over its keys.
		/// </summary>
		private Bundle State = new Bundle();

		protected int ActionId
		{
			get => State.GetInt("ActionId");
			set => State.PutInt("ActionId", value);
		}

		protected int[] ActionIds
		{
			get => State.GetIntArray("ActionIds");
			set => State.PutIntArray("ActionIds", value);
		}

		protected string[] ActionDescriptions
		{
			get => State.GetStringArray("ActionDescriptions");
			set => State.PutStringArray("ActionDescriptions", value);
		}

		const string StateKey = "ReclassifyDialog_State";

		public static ReclassifyDialog NewInstance(Activity context, IList<ActionEntity> reclassifyActions)
		{
			if (!(context is IReclassifyContext))
			{
				throw new ArgumentException($"context must implement {nameof(ReclassifyDialog)}.{nameof(IReclassifyContext)}");
			}

			var dialog = new ReclassifyDialog();

			dialog.Title = context.Resources.GetString(Resource.String.select_action);
			dialog.ActionIds = reclassifyActions.Select(a => a.ActionId).ToArray();
			dialog.ActionDescriptions = reclassifyActions.Select(a => a.Description).ToArray();
			// Validity of this dialog depends on this value being set
			dialog.ActionId = 0;
			return dialog;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBundle(StateKey, State);
			base.OnSaveInstanceState(outState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			if (savedInstanceState != null)
			{
				// The fresh Bundle is replaced before base.OnCreate runs, so all later code sees
				// the restored values.
				State = savedInstanceState.GetBundle(StateKey);
			}
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.reclassify_dialog, null);

			var spinner = view.FindViewById<Spinner>(Resource.Id.reclassifyDialog_spinner);
			// The spinner list is a prompt entry followed by the descriptions, so each spinner
			// position is one higher than the matching index in ActionIds.
			var items = new string[] { Dialog.Context.Resources.GetString(Resource.String.select) }.Concat(ActionDescriptions).ToArray();
			spinner.Adapter = new ArrayAdapter<string>(Dialog.Context, global::Android.Resource.Layout.SimpleSpinnerDropDownItem, items);
			spinner.ItemSelected += (s, e) => 
			{
				if (e.Position > 0)
				{
					// Example: ids [7, 9] give the items [prompt, description of 7, description of
					// 9]. Choosing position 2 stores ActionIds[1], which is 9; position 0 stores
					// 0.
					ActionId = ActionIds[e.Position - 1];
				}
				else
				{
					ActionId = 0;
				}
			};

			// don't add the buttons if this is a recreated instance; otherwise we will end up with duplicate buttons
			if (savedInstanceState == null)
			{
				AddButton(ParentContext.Resources.GetString(Resource.String.cancel), CancelButtonTag);
				AddButton(ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag);
			}
			Cancelable = true;

			return view;
		}

		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			switch (buttonTag)
			{
				case OkButtonTag:
				{
					int actionId = ActionId;
					// When no action is chosen, a short toast asks for one and the handler returns
					// without committing.
					if (actionId == 0)
					{
						ShowToast(Resources.GetString(Resource.String.select_action_toast), SYNOLIO.Mobile.Client.IToastDuration.Short, SYNOLIO.Mobile.Client.IToastType.Info);
						return;
					}
					ReclassifyContext.CommitReclassify(actionId);
					break;
				}
				case CancelButtonTag: Dismiss(); break;
			}
		}
	}
}
