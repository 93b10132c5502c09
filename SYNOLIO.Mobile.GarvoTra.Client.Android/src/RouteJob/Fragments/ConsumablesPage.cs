/*
 * Shows the route job's consumables in a list and lets the user edit one or add an extra one
 * through dialogs. Data comes from the parent fragment's activity as IRouteJobConsumablesContext.
 * RefreshList copies its consumables into the adapter and decides whether the add button shows,
 * then SetReadOnlyMode locks the list and the button. The page listens to ConsumablesChanged only
 * between OnResume and OnPause, so edits made in the dialogs redraw it while it is in front.
 * Moving next asks the context to recalculate costs.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class ConsumablesPage : RouteJobDetailsPage
    {
        #region Properties
        /// <summary>
        /// Hides the base DataContext with the parent fragment's activity cast to the consumables
        /// context, so that activity must implement the interface or the cast throws.
        /// </summary>
        public new IRouteJobConsumablesContext DataContext => (IRouteJobConsumablesContext)ParentFragment.Activity;

        private List<RouteJobConsumable> consumables { get; set; }

        /// <summary>
        /// Consumables that can still be added; passed to the add dialog, and when empty they hide
        /// the add button.
        /// </summary>
        private List<RouteJobConsumable> extraConsumables { get; set; }

        private ListView list { get; set; }
        /// <summary>
        /// Read back from the list on each use, so it has no value until OnCreateView assigns the
        /// list's adapter.
        /// </summary>
        private RouteJobConsumableAdapter adapter => list.Adapter as RouteJobConsumableAdapter;

        private Button addButton { get; set; }

        #endregion

        #region Lifecycle Events
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.routejob_consumables, container, false);

            if (view != null)
            {
                list = view.FindViewById<ListView>(Resource.Id.consumableList);
                addButton = view.FindViewById<Button>(Resource.Id.extraChargesButton);

                list.Adapter = new RouteJobConsumableAdapter(ParentFragment.Activity);
                // The clicked row is fetched from the adapter by position and cast, so every
                // adapter item must be a RouteJobConsumable.
                list.ItemClick += (s, e) => ShowEditConsumableDialog((RouteJobConsumable)adapter[e.Position]);

                addButton.Click += (s, e) => ShowAddConsumableDialog();

                view.FindViewById<Button>(Resource.Id.nextButton).Click += (s, e) =>
                {
                    if (IsNextValid()) { Next(); }
                };

                // This save button navigates back; IsBackValid always returns true here, so Back
                // runs on every click.
                view.FindViewById<Button>(Resource.Id.saveButton).Click += (s, e) =>
                {
                    if (IsBackValid()) { Back(); }
                };
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (DataContext != null)
            {
                // Subscribing here and unsubscribing in OnPause keeps repeated resumes from
                // stacking handlers.
                DataContext.ConsumablesChanged += OnConsumablesChanged;
            }

            Refresh();
        }

        public override void OnPause()
        {
            if (DataContext != null)
            {
                DataContext.ConsumablesChanged -= OnConsumablesChanged;
            }

            base.OnPause();
        }
        #endregion

        #region Context / Execution Methods
        public override void Refresh()
        {
            RefreshList();
            SetReadOnlyMode();
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        public override bool IsReadOnly()
        {
            // Read-only when the job has not started, is not actionable, already has a valid
            // customer signature, or belongs to a read-only route group; any one of these is
            // enough.
            return (!DataContext.RouteJob.StartTime.HasValue
                || !DataContext.RouteJob.IsActionable
                || DataContext.RouteJob.IsCustomerSignatureValid
                || DataContext.RouteJob.IsRouteGroupReadonly);
        }

        /// <summary>
        /// Either the context or its CalculateCosts delegate may be null, and then nothing runs.
        /// </summary>
        public override void DoPageNextSpecificOperations() => DataContext?.CalculateCosts?.Invoke();
        public override void DoPageBackSpecificOperations() { }
        #endregion

        protected override void SetReadOnlyMode()
        {
            bool readOnly = IsReadOnly();
            list.Enabled = !readOnly;
            addButton.Enabled = !readOnly;
        }

        #region Events
        private void OnConsumablesChanged()
        {
            Refresh();
        }

        private void ShowEditConsumableDialog(RouteJobConsumable consumable)
        {
            EditRouteJobConsumableDialog dialog = EditRouteJobConsumableDialog.NewInstance(ParentFragment.Activity, consumable);
            dialog.Show(ParentFragment.Activity.SupportFragmentManager, "EditConsumable");
        }

        private void ShowAddConsumableDialog()
        {
            AddRouteJobConsumableDialog dialog = AddRouteJobConsumableDialog.NewInstance(ParentFragment.Activity, extraConsumables);
            dialog.Show(ParentFragment.Activity.SupportFragmentManager, "AddConsumable");
        }

        private void RefreshList()
        {
            // Both lists are rebuilt from the context on every refresh, so the add dialog always
            // receives the current extra consumables.
            consumables = new List<RouteJobConsumable>();
            consumables.AddRange(DataContext?.GetConsumables());

            extraConsumables = new List<RouteJobConsumable>();
            extraConsumables.AddRange(DataContext?.GetExtraConsumables());

            // Invisible rather than Gone, so the button keeps its place in the layout when there
            // is nothing extra to add.
            if (extraConsumables.Any())
            {
                addButton.Visibility = ViewStates.Visible;
            }
            else
            {
                addButton.Visibility = ViewStates.Invisible;
            }

            adapter.IsReadOnly = IsReadOnly();
            adapter.SetItems(consumables);
        }
        #endregion
    }
}
