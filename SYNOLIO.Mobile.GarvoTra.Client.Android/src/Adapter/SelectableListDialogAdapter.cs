/*
 * Feeds a selectable dialog list in which each entry has a name and an optional address line; it
 * accepts either plain names or name and address pairs. The constructors and both SetItems
 * overloads store every entry as a tuple, and plain names get an empty address. Each row is bound
 * through a SiteViewHolder kept in the view's Tag, and its padding depends on whether the entry
 * has address text.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class SelectableListDialogAdapter : BaseAdapter<(string Name, string AddressTxt)>
    {
        private readonly List<(string Name, string AddressTxt)> names = new List<(string Name, string AddressTxt)>();
        private readonly bool isBoldTextRequired;
        private readonly bool isPaddingRequired;
        protected Context context;
        private readonly ListTextAlignment alignment;

        /// <summary>
        /// Shared setup for the two public constructors, which then fill names.
        /// </summary>
        private SelectableListDialogAdapter(Context context, bool isBoldTextRequired = false, ListTextAlignment alignment = ListTextAlignment.Default, bool isPaddingRequired = false)
        {
            this.context = context;
            this.isBoldTextRequired = isBoldTextRequired;
            this.alignment = alignment;
            this.isPaddingRequired = isPaddingRequired;
        }

        public SelectableListDialogAdapter(Context context, IEnumerable<string> names, bool isBoldTextRequired = false, ListTextAlignment alignment = ListTextAlignment.Default, bool isPaddingRequired = false)
            : this(context, isBoldTextRequired, alignment, isPaddingRequired)
        {
            foreach (var site in names)
            {
                this.names.Add((site, string.Empty));
            }
        }

        public SelectableListDialogAdapter(Context context, List<(string Name, string AddressTxt)> names, bool isBoldTextRequired = false, ListTextAlignment alignment = ListTextAlignment.Default, bool isPaddingRequired = false)
            : this (context, isBoldTextRequired, alignment, isPaddingRequired) 
        {
            this.names.AddRange(names);
        }

        public override int Count => names == null ? 0 : names.Count;

        /// <summary>
        /// Row ids are positions, so an item's id changes when the list is replaced or reordered.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // The holder is created only for a freshly inflated row and is stored in Tag, so
                // recycled rows reuse it.
                convertView = LayoutInflater.From(context)?.Inflate(Resource.Layout.YardDisplayRow, parent, false);
                convertView.Tag = new SiteViewHolder(convertView, alignment, isBoldTextRequired);
            }

            var holder = convertView.Tag as SiteViewHolder;
            holder.SetSite(names[position]);
            // Padding is recomputed for each row because a recycled view may come from an entry
            // with or without an address.
            var padding = GetPadding(names[position].AddressTxt);
            convertView.SetPadding(padding, padding, padding, padding);
            return convertView;
        }

        /// <summary>
        /// Converts dp to pixels by multiplying by the screen density and adding 0.5 before
        /// truncating, which rounds to the nearest pixel; at density 2.0, 30 dp gives 60 px and 20
        /// dp gives 40 px. Entries with address text always get the 20 dp value, while entries
        /// without it get 30 dp only when isPaddingRequired and 0 otherwise. The result is applied
        /// equally to all four sides.
        /// </summary>
        private int GetPadding(string text)
        {
            int padding = 0;
            if (isPaddingRequired && string.IsNullOrWhiteSpace(text))
            {
                padding = (int)(context.Resources.DisplayMetrics.Density * 30 + 0.5); // horizontal padding
            }
            else if (!string.IsNullOrWhiteSpace(text))
            {
                padding = (int)(context.Resources.DisplayMetrics.Density * 20 + 0.5); // vertical padding
            }

            return padding;
        }

        /// <summary>
        /// Replaces the contents in place, keeping the same readonly list, and notifies the list
        /// view so that it rebinds.
        /// </summary>
        public void SetItems(IList<string> names)
        {
            this.names.Clear();
            foreach (var site in names)
            {
                this.names.Add((site, string.Empty));
            }
            NotifyDataSetChanged();
        }


        public void SetItems(List<(string Name, string AddressTxt)> names)
        {
            this.names.Clear();
            this.names.AddRange(names);
            NotifyDataSetChanged();
        }

        public override (string Name, string AddressTxt) this[int position] => names[position];
    }
}
