/*
 * Renders one row per container type and material combination for quantity pre-priced work,
 * showing container, material and completed quantity. Rows come from the base class's
 * ContainerJobCombinations. Each row's button is enabled unless the base marks the adapter
 * read-only. The button carries its combination in a tag holder and sends clicks to the Context,
 * which must implement View.IOnClickListener because the cast otherwise throws.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class QuantityPrePricedContainerTypeMaterialCombinationAdapter : ContainerTypeMaterialCombinationAdapter
    {
        public QuantityPrePricedContainerTypeMaterialCombinationAdapter(Context context) : base(context) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(Context).Inflate(Resource.Layout.QuantityPrePricedContainerTypeMaterial_ListItem, null);
            }

            var combination = ContainerJobCombinations[position];

            // Container
            var text = convertView.FindViewById<TextView>(Resource.Id.ContainerName);
            text.Text = combination.ContainerTypeDescription;

            // Material
            text = convertView.FindViewById<TextView>(Resource.Id.MaterialName);
            text.Text = combination.MaterialDescription;

            // Quantity completed
            text = convertView.FindViewById<TextView>(Resource.Id.QuantitiesCompletedOfCombination);
            // A null ActualQuantity shows as 0.
            text.Text = combination.ActualQuantity?.ToString() ?? "0";

            // Button
            var actionButton = convertView.FindViewById<Button>(Resource.Id.ContainerMaterialDiscrepancy);
            // Layouts without this button still bind, since its setup is skipped.
            if (actionButton != null)
            {
                actionButton.Enabled = !IsReadOnly;
                actionButton.SetTag(Resource.Id.Tag_Entity,
                    new JobContainerTypeMaterialCombinationTagHolder
                    {
                        Data = ContainerJobCombinations[position]
                    });

                actionButton.SetOnClickListener((View.IOnClickListener)Context);
            }

            return convertView;
        }
    }
}
