/*
 * Lists disposal supplier sites in a single-item list, with each site's name as the main text and
 * its distance plus a mile or kilometre suffix as the subtext; the base adapter builds each row
 * and the result is then passed through SetTextViewProps.
 */
using Android.Content;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class DisposalSiteAdapter : SingleItemListAdapter<DisposalSupplierSiteEntity>
    {
        private string uom;

        public DisposalSiteAdapter(Context context, List<DisposalSupplierSiteEntity> disposalSuppliers) : base(context, true, ListTextAlignment.ToRight, true)
        {
            // The unit suffix is read once, at construction, so a later change to the imperial
            // setting only shows in adapters created after it.
            uom = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial ? "mi" : "km";
            SetItems(disposalSuppliers);
        }

        public override string GetMaintext(int position)
        {
            return ((SupplierSiteEntity)Data[position]).SiteName;
        }

        public override string GetSubtext (int position)
        {
            // A distance of 3 with imperial units renders as "3mi"; no space is inserted between
            // value and suffix.
            return $"{((SupplierSiteEntity)Data[position]).Distance}{uom}";
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            return SetTextViewProps(view);
        }
    }
}
