/*
 * Turns a list of job charge entities into rows showing name, unit of measure, expected quantity
 * and actual quantity, plus a button tagged with the charge id. Taps on that button go to the
 * adapter's context, which must implement View.IOnClickListener. The click handler there reads the
 * id from the tag to learn which charge was picked.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter
{
    using View = global::Android.Views.View;

    public class ContainerJobChargeAdapter : BaseAdapter<JobChargeEntity>
    {
        private readonly List<JobChargeEntity> charges;
        protected Context context;

        public ContainerJobChargeAdapter(Context context, List<JobChargeEntity> charges)
        {
            this.context = context;
            // The list is held by reference, not copied, so changes made by its owner appear once
            // the rows are redrawn.
            this.charges = charges;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override JobChargeEntity this[int position]
        {
            get { return charges[position]; }
        }

        public override int Count
        {
            get { return charges.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.listitem_container_job_charge, parent, false);
            }

            JobChargeEntity charge = charges[position];

            var chargeNameView = convertView.FindViewById<TextView>(Resource.Id.containerJobCharge_chargeNameTextView);
            chargeNameView.Text = charge.Name;

            var unitOfMeasureView = convertView.FindViewById<TextView>(Resource.Id.containerJobCharge_unitOfMeasureTextView);
            unitOfMeasureView.Text = charge.UOMName;

            var expectedQuantity = convertView.FindViewById<TextView>(Resource.Id.containerJobCharge_quantityExpectedTextView);
            expectedQuantity.Text = charge.ExpectedQuantity.ToString();

            var actualQuantity = convertView.FindViewById<TextView>(Resource.Id.containerJobCharge_quantityActualTextView);
            // An actual quantity that is not yet recorded (null) shows as an empty field rather
            // than 0.
            actualQuantity.Text = charge.ActualQuantity?.ToString() ?? string.Empty;

            var editButton = convertView.FindViewById<Button>(Resource.Id.containerJobCharge_removeButton);
            editButton.SetTag(Resource.Id.container_job_charge_id, charges[position].JobChargeId);
            // Throws InvalidCastException if the context does not implement View.IOnClickListener;
            // every row shares that one listener.
            editButton.SetOnClickListener((View.IOnClickListener)context);

            return convertView;
        }
    }
}
