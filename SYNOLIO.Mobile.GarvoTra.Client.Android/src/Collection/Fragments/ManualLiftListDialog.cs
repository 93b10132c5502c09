/*
 * Shows the lift events of one route visit in a non-cancelable dialog. From it the user can delete
 * lifts, add extra lifts, or complete or cancel the manual lift step. The hosting activity must
 * implement the nested context interface, which NewInstance checks, and every data operation goes
 * through it. Each callback from the context replaces LiftEvents and calls UpdateView, which
 * refreshes the adapter and the empty label. RouteVisitId, SelectedLiftEventId and the weight
 * prompt flag are kept in a Bundle that is written to the saved instance state and read back in
 * OnCreate, while the lift list and uom are held only in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;
using Java.Lang;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    /// <summary>
    /// Dialog fragment that also serves as its own button listener through DialogEventListener;
    /// buttons are matched by the tag constants below.
    /// </summary>
    [Deprecated]
    public class ManualLiftListDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// The context requirements for this dialog.
        /// </summary>
        public interface IManualLiftListDialogContext
        {
            /// <summary>
            /// The callback receives the whole lift list after the extra lift is added, and the
            /// dialog replaces LiftEvents with it rather than appending.
            /// </summary>
            void AddExtraLift(System.Action<IList<LiftEventEntity>> callback);

            /// <summary>
            /// Called only after the user confirms and after the lift has already been removed from
            /// the local list and the view refreshed.
            /// </summary>
            void DeleteManualLift(LiftEventEntity lift);

            /// <summary>
            /// The int passed to the callback is written to both the net and the gross weight of
            /// the lift.
            /// </summary>
            void EditManualLift(LiftEventEntity lift, System.Action<int> editedLiftCallback);

            void CompleteManualLifts();

            void CancelManualLifts();

            /// <summary>
            /// The callback defaults to null, but this dialog always passes one and turns its
            /// result into LiftEvents.
            /// </summary>
            public void GetLiftEventsByRouteVisit(int routeVisitId, System.Action<IList<LiftEventEntity>> callback = null);
        }

        /// <summary>
        /// Casts the parent context on each access; NewInstance rejects activities that do not
        /// implement the interface.
        /// </summary>
        protected IManualLiftListDialogContext ManualLiftListDialogContext => (IManualLiftListDialogContext)ParentContext;

        private const string CancelButtonTag = "BUTTON_CANCEL";

        private const string AddExtraLiftButtonTag = "BUTTON_ADD_EXTRA_LIFT";

        private const string CompleteButtonTag = "BUTTON_COMPLETE";

        /// <summary>
        /// Key under which the State bundle is nested inside the fragment's saved instance state.
        /// </summary>
        private const string StateKey = "AdditionalExtras_State";

        /// <summary>
        /// Backs the Bundle-based properties below and is replaced wholesale by the saved bundle in
        /// OnCreate.
        /// </summary>
        private Bundle State = new Bundle();

        protected int SelectedLiftEventId
        {
            // Reads 0 when nothing has been stored under this key.
            get { return State.GetInt(nameof(SelectedLiftEventId)); }
            set { State.PutInt(nameof(SelectedLiftEventId), value);}
        }

        /// <summary>
        /// Not kept in State, so it stays null until a context callback or OnResume fills it.
        /// </summary>
        protected List<LiftEventEntity> LiftEvents { get; set; }

        protected bool PromptForWeightOnManualLifts
        {
            get { return State.GetBoolean(nameof(PromptForWeightOnManualLifts)); }
            set { State.PutBoolean(nameof(PromptForWeightOnManualLifts), value); }
        }

        protected int RouteVisitId
        {
            get { return State.GetInt(nameof(RouteVisitId)); }
            set { State.PutInt(nameof(RouteVisitId), value); }
        }

        private global::Android.Widget.ListView manualLiftListView;

        private global::Android.Widget.TextView emptyLabel;

        private ManualLiftListAdapter manualLiftListAdapter;

        /// <summary>
        /// Unit of measure handed to the adapter; set only by NewInstance and not saved.
        /// </summary>
        private string uom;

        public ManualLiftListDialog()
        {
        }

        /// <summary>
        /// Throws ArgumentException unless the activity implements IManualLiftListDialogContext.
        /// The values go through the property setters, so RouteVisitId and the prompt flag land in
        /// State.
        /// </summary>
        public static ManualLiftListDialog NewInstance(Activity context, string uom, int routeVisitId, bool promptForWeightOnManualLifts)
        {
            if (!(context is IManualLiftListDialogContext))
                throw new ArgumentException("context must implement IManualLiftListDialogContext");

            var instance = new ManualLiftListDialog() {
                Title = context.Resources.GetString(Resource.String.manual_lifts),
                uom = uom,
                RouteVisitId = routeVisitId,
                PromptForWeightOnManualLifts = promptForWeightOnManualLifts
            };
            return instance;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, State);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Swaps the fresh bundle for the saved one so RouteVisitId and the other
                // properties survive recreation.
                State = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View? OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup? container, Bundle? savedInstanceState)
        {
            var dialogView = inflater.Inflate(Resource.Layout.manual_lift_dialog, null, false);

            manualLiftListView = dialogView.FindViewById<global::Android.Widget.ListView>(Resource.Id.ManualLiftList);
            emptyLabel = dialogView.FindViewById<global::Android.Widget.TextView>(Resource.Id.EmptyLabel);

            // Builds the adapter once per instance; the edit handler argument is null, so only the
            // delete action is wired into the rows.
            if (manualLiftListAdapter == null)
            {
                manualLiftListAdapter = new ManualLiftListAdapter(ParentContext, uom, OnDeleteClick, null, PromptForWeightOnManualLifts);
                manualLiftListView.Adapter = manualLiftListAdapter;
            }

            // The fetched list is copied into LiftEvents and shown through UpdateView whenever the
            // context invokes the callback.
            ManualLiftListDialogContext.GetLiftEventsByRouteVisit(RouteVisitId, liftEvents => {
                LiftEvents = liftEvents.ToList();

                UpdateView(LiftEvents);
            });

            // When the adapter already has rows, the first lift is selected and checked, and its
            // id is read by casting the first element to HardwareLiftEventEntity.
            if (manualLiftListView.Adapter != null && manualLiftListView.Adapter.Count > 0)
            {
                SelectedLiftEventId = ((HardwareLiftEventEntity)LiftEvents.ElementAt(0)).LiftEventId;
                manualLiftListView.SetSelection(0);
                manualLiftListView.SetItemChecked(0, true);
            }

            // Buttons are added only when there is no saved state, so recreation does not add them
            // a second time.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.cancel), CancelButtonTag, true);
                AddButton(ParentContext.Resources.GetString(Resource.String.add_extra_lift), AddExtraLiftButtonTag, true);
                AddButton(ParentContext.Resources.GetString(Resource.String.complete), CompleteButtonTag, true);
            }

            // Back-press and outside taps cannot close the dialog; it closes through the Complete
            // or Cancel buttons.
            Cancelable = false;

            UpdateView(LiftEvents);

            return dialogView;
        }

        /// <summary>
        /// Pushes the items into the adapter, notifies it and reassigns it to the ListView. The
        /// empty label is visible only when the adapter has no rows.
        /// </summary>
        private void UpdateView(List<LiftEventEntity> items)
        {
            manualLiftListAdapter.UpdateItems(items);
            manualLiftListAdapter.NotifyDataSetChanged();
            manualLiftListView.Adapter = manualLiftListAdapter;
            emptyLabel.Visibility = manualLiftListAdapter.IsEmpty ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }

        public override void OnResume()
        {
            base.OnResume();

            // ensure the list exists even when entered from saved state
            if (View != null)
            {
                // Once the view exists, a null list becomes an empty one, so later Remove or
                // IndexOf calls have a list to work on.
                if (LiftEvents == null)
                    LiftEvents = new List<LiftEventEntity>();
            }
        }

        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Null tags, and tags not matched below, are ignored.
            if (buttonTag == null) return;

            switch (buttonTag)
            {
                case AddExtraLiftButtonTag:

                    ManualLiftListDialogContext.AddExtraLift(lifts => {
                        LiftEvents = lifts.ToList();
                        UpdateView(LiftEvents);
                    });

                    break;
                case CompleteButtonTag:
                    // For both Complete and Cancel, the context is told before the dialog
                    // dismisses itself.
                    ManualLiftListDialogContext.CompleteManualLifts();

                    Dismiss();

                    break;
                case CancelButtonTag:
                    ManualLiftListDialogContext.CancelManualLifts();

                    Dismiss();

                    break;
            }
        }

        /// <summary>
        /// Asks for confirmation before deleting and ignores a null lift. Yes removes the lift
        /// locally, refreshes the view and then tells the context; No does nothing.
        /// </summary>
        private void OnDeleteClick(LiftEventEntity lift)
        {
            if (lift != null)
            {
                var builder = new AlertDialog.Builder(Context, Resource.Style.MyAlertDialogTheme);
                builder.SetTitle(Resource.String.delete_lift);
                builder.SetMessage(Resource.String.delete_lift_confirm);

                var dialog = builder.Create();

                builder.SetPositiveButton(Resource.String.yes, (sender, e) =>
                {
                    LiftEvents.Remove(lift);

                    UpdateView(LiftEvents);

                    ManualLiftListDialogContext.DeleteManualLift(lift);
                });

                builder.SetNegativeButton(Resource.String.no, (sender, e) => { });

                // The confirmation cannot be closed by back-press or outside taps, so the user
                // must choose yes or no.
                builder.SetCancelable(false);

                builder.Create();

                builder.Show();
            }
        }

        private void OnEditClick(LiftEventEntity lift)
        {
            if (lift != null)
            {
                ManualLiftListDialogContext.EditManualLift(lift, weight => {
                    // Finds the lift's position with IndexOf and sets both weights to the edited
                    // value; for example, an edit that returns 120 makes both net and gross weight
                    // 120.
                    var index = LiftEvents.IndexOf(lift);
                    ((HardwareLiftEventEntity)LiftEvents[index]).NetWeight = weight;
                    ((HardwareLiftEventEntity)LiftEvents[index]).GrossWeight = weight;

                    UpdateView(LiftEvents);
                });
            }
        }
    }
}
