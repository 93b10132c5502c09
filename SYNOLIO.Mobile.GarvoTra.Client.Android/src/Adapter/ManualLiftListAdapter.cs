/*
 * Shows the manual lifts recorded for one container type. Each lift gets a row with a fixed
 * quantity of 1, the net weight plus unit of measure, and a remove button. The list starts empty,
 * and UpdateItems replaces its contents, leaving it empty for a null or empty input. UpdateItems
 * does not notify observers, so that is left to the caller. A removal is handed to the caller's
 * deleteLiftAction, which receives the lift entity.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    class ManualLiftListAdapter : BaseAdapter<LiftEventEntity>
    {
        private readonly List<LiftEventEntity> manualLifts;
        protected Context context;
        private string uom;
        private Action<LiftEventEntity> deleteLiftAction;
        private bool PromptForWeightOnManualLifts;
        private string ContainerTypeDescription;

        public ManualLiftListAdapter(Context context, string uom, Action<LiftEventEntity> deleteLiftAction, string containerTypeDescription, bool PromptForWeightOnManualLifts)
        {
            this.context = context;
            this.manualLifts = new List<LiftEventEntity>();
            this.uom = uom;
            this.deleteLiftAction = deleteLiftAction;
            this.ContainerTypeDescription = containerTypeDescription;
            this.PromptForWeightOnManualLifts = PromptForWeightOnManualLifts;
        }

        public override LiftEventEntity this[int position]
        {
            get { return manualLifts[position]; }
        }

        public override int Count
        {
            get { return manualLifts.Count; }
        }

        public override long GetItemId(int position)
        {
            return manualLifts[position].LiftEventId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.ManualLiftListItem, parent, false);
            }

            var lift = manualLifts[position];

            var containerTypeText = convertView.FindViewById<TextView>(Resource.Id.ContainerTypeText);
            var removeLiftButton = convertView.FindViewById<LinearLayout>(Resource.Id.RemoveLiftLayout);
            var weightTextView = convertView.FindViewById<TextView>(Resource.Id.Weight);
            var quantityTextView = convertView.FindViewById<TextView>(Resource.Id.Quantity);

            containerTypeText.Visibility = ViewStates.Visible;
            // Every row shows the same description, given at construction, and a null description
            // shows as empty.
            containerTypeText.Text = ContainerTypeDescription ?? "";

            //Bind lift's data
            quantityTextView.Text = "1";
            weightTextView.Text = $"{lift.NetWeight} {uom}";
            removeLiftButton.Visibility = ViewStates.Visible;
            // The tag holds the position last bound, and it is read when the button is clicked.
            removeLiftButton.Tag = position;

            // A handler is added only while the view has none, so a recycled row keeps a single
            // handler. Because the tag is read at click time, the handler targets the current row:
            // a view bound at 0 and reused at 4 deletes manualLifts[4].
            if (!removeLiftButton.HasOnClickListeners)
            {
                removeLiftButton.Click += (object? sender, EventArgs args) =>
                {
                    deleteLiftAction(manualLifts[(int)removeLiftButton.Tag]);
                };
            }
            return convertView;
        }

        public void UpdateItems(List<LiftEventEntity> manualLifts)
        {
            this.manualLifts.Clear();

            // For a null list the null-conditional count is null, so the comparison is false and
            // nothing is added.
            if (manualLifts?.Count > 0)
            {
                this.manualLifts.AddRange(manualLifts);
            }
        }

        public bool isEmpty()
        {
            return this.manualLifts.Count == 0;
        }
    }
}
