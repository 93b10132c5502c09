/*
 * Binds job container-type and material combinations to rows. A base adapter holds the
 * combinations, and a pre-priced subclass draws the rows. SetItems copies the given combinations
 * into a new list and notifies observers, and GetItemId uses each combination's own id. Each row's
 * edit button carries its combination in a Java-object tag holder and sends clicks to the Context,
 * which must implement View.IOnClickListener.
 */
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Entity;

using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    using System;

    using global::Android.Content;

    using Java.Lang;
    using global::Android.Database;

    /// <summary>
    /// Wraps the combination in a Java.Lang.Object so it can be stored with View.SetTag, which only
    /// accepts Java objects.
    /// </summary>
    public class JobContainerTypeMaterialCombinationTagHolder : Java.Lang.Object
    {
        public JobContainerTypeMaterialCombination Data { get; set; }
    }

    public class PrePricedContainerTypeMaterialCombinationAdapter : ContainerTypeMaterialCombinationAdapter
    {
        public PrePricedContainerTypeMaterialCombinationAdapter(Context context) : base(context)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
                convertView = LayoutInflater.From(this.Context).Inflate(Resource.Layout.job_container_type_material_combination_row_prepriced, null);

            var entity = ContainerJobCombinations[position];

            var txtCType = convertView.FindViewById<TextView>(Resource.Id.container_type);
            txtCType.Text = entity.ContainerTypeDescription;


            var txtMaterial = convertView.FindViewById<TextView>(Resource.Id.material_type);
            txtMaterial.Text = entity.MaterialDescription;


            var txtExpected = convertView.FindViewById<TextView>(Resource.Id.expected_quantity);
            txtExpected.Text = entity.ExpectedQuantity.ToString();


            var txtActual = convertView.FindViewById<TextView>(Resource.Id.actual_quantity);
            txtActual.Text = entity.ActualQuantity.ToString();


            var txtFilllevel = convertView.FindViewById<TextView>(Resource.Id.filllevel);
            // The fill level is multiplied by 100 and given a percent sign.
            txtFilllevel.Text = (entity.FillLevel * 100).ToString() + "%";


            var edit = convertView.FindViewById<Button>(Resource.Id.more_button);

            if (edit != null)
            {
                // IsReadOnly is read at bind time, so a change shows only after rows are bound
                // again.
                edit.Enabled = !IsReadOnly;
                JobContainerTypeMaterialCombinationTagHolder tag = new JobContainerTypeMaterialCombinationTagHolder
                {
                    Data = ContainerJobCombinations[position]
                };
                edit.SetTag(SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.Id.job_container_quantity_record_number, tag);
                // The cast throws if the Context does not implement View.IOnClickListener.
                edit.SetOnClickListener((View.IOnClickListener)this.Context);
            }

            return convertView;
        }
    }

    public abstract class ContainerTypeMaterialCombinationAdapter : BaseAdapter<JobContainerTypeMaterialCombination>
    {
        #region Properties
        protected Context Context { get; }

        protected List<JobContainerTypeMaterialCombination> ContainerJobCombinations { get; private set; } =
            new List<JobContainerTypeMaterialCombination>();

        public bool IsReadOnly { get; set; }

        #endregion

        public ContainerTypeMaterialCombinationAdapter(Context context):base()
        {
            this.Context = context;
        }

        public ContainerTypeMaterialCombinationAdapter(Context context, bool isUncollected) : base()
        {
            this.Context = context;
        }

        public override int Count
        {
            get
            {
                return ContainerJobCombinations.Count;
            }

        }

        public override JobContainerTypeMaterialCombination this[int position] => ContainerJobCombinations[position];

        /// <summary>
        /// The row id is the combination's own id, not its position.
        /// </summary>
        public override long GetItemId(int position) => ContainerJobCombinations[position].ContainerTypeMaterialCombinationId;

        #region Public Methods
        public void SetItems(List<JobContainerTypeMaterialCombination> refreshedCombinations)
        {
            // Copies into a fresh list, so later changes to the caller's list do not reach the
            // adapter until SetItems is called again.
            ContainerJobCombinations = new List<JobContainerTypeMaterialCombination>();
            ContainerJobCombinations.AddRange(refreshedCombinations);

            this.NotifyDataSetChanged();
        }
        #endregion
    }
}
