/*
 * Lists materials in a single-item list, with each material's description as the main text and its
 * WasteFlowNumber as the subtext; the base adapter builds each row and the result is passed
 * through SetTextViewProps.
 */
using Android.Content;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class SiteMaterialsAdapter : SingleItemListAdapter<MaterialEntity>
    {
        /// <summary>
        /// Passes ToLeft text alignment to the base, unlike the disposal site list, which passes
        /// ToRight.
        /// </summary>
        public SiteMaterialsAdapter(Context context, List<MaterialEntity> materials) : base (context, true, ListTextAlignment.ToLeft, true)
        {
            SetItems(materials);
        }

        public override string GetMaintext(int position)
        {
            return Data[position].Description;
        }

        public override string GetSubtext(int position)
        {
            return Data[position].WasteFlowNumber;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            return SetTextViewProps(view);
        }
    }
}
