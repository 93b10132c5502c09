/*
 * Supplies an Android adapter view with rows built from a list of material entities, each row
 * showing the material's description. Row views are inflated only when no recycled view is passed
 * in, and each item id is the material's id, which lets a caller map an id back to a row position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class FlexiblePrePricedCombinationDialog_MaterialAdapter : 
    BaseAdapter<MaterialEntity>
    {
        /// <summary>
        /// The caller's list is kept by reference, so later changes to it show up in Count and
        /// GetView.
        /// </summary>
        private readonly List<MaterialEntity> materials;
        protected  Context context;
        public FlexiblePrePricedCombinationDialog_MaterialAdapter(Context context, List<MaterialEntity> materials)
        {
            this.context = context;
            this.materials = materials;
        }
        public override int Count => materials.Count;
        public override MaterialEntity this[int position] => materials[position];
        public override long GetItemId(int position)
        {
            return materials[position].MaterialId;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row keeps its layout, and only its text is overwritten below.
            if (convertView == null)
                convertView = LayoutInflater.From(context)
                    .Inflate(Resource.Layout.flexible_prepriced_combination_material, parent, false);

            var material = materials[position];

            convertView.FindViewById<TextView>(Resource.Id.material)
                .Text = material.Description;

            return convertView;
        }

        /// <summary>
        /// Returns the index of the first material with the given id, or -1 when none matches; for
        /// ids [5, 9, 9] and 9 the result is 1.
        /// </summary>
        public int GetItemPosition(int materialId)
        {
            var material = materials.FirstOrDefault(m => m.MaterialId == materialId);
            if (material != null)
            {
                return materials.IndexOf(material);
            }
            return -1;
        }
    }
}
