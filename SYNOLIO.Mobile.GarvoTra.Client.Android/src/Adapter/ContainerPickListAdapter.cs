/*
 * Shows container pick-list entries as tiles with the container type, quantity, a colour swatch
 * and a waste-type chip in the same colour. A null item list is swapped for an empty list, both on
 * construction and in SetItems, so Count and the indexer always have a list to read. Each entry's
 * colour string is normalised by ColorHelper and parsed once per bind, with a fixed fallback
 * colour when parsing fails.
 */
#nullable enable
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using System.Collections.Generic;
    using global::Android.App;
    using global::Android.Database;
    using global::Android.Views;

    using SYNOLIO.Mobile.GarvoTra.Entity;

    public class ContainerPickListAdapter : BaseAdapter<ContainerPickListItem>
    {
        private IList<ContainerPickListItem> items;
        private readonly Context context;

        public ContainerPickListAdapter(Context context, IList<ContainerPickListItem>? items)
        {
            this.context = context;
            // The given list is kept by reference, not copied.
            this.items = items ?? new List<ContainerPickListItem>();
        }

        public void SetItems(IList<ContainerPickListItem>? newItems)
        {
            this.items = newItems ?? new List<ContainerPickListItem>();
            // Observers are notified here, so callers need no separate refresh.
            this.NotifyDataSetChanged();
        }

        public override int Count => this.items.Count;

        public override ContainerPickListItem this[int position] => this.items[position];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(this.context)
                    .Inflate(Resource.Layout.container_type_tile, parent, false);
            }

            var item = this.items[position];

            var containerTypeText = convertView.FindViewById<TextView>(Resource.Id.container_type_text);
            containerTypeText.Text = item.ContainerType;

            var quantityText = convertView.FindViewById<TextView>(Resource.Id.quantity_text);
            quantityText.Text = item.Quantity.ToString();

            var containerColor = ParseColorSafe(item.Color);

            var colorSwatch = convertView.FindViewById<View>(Resource.Id.container_color_swatch);
            // The swatch and chip are null-checked, so a layout without them still binds the text
            // fields.
            colorSwatch?.SetBackgroundColor(containerColor);

            var wasteTypeChip = convertView.FindViewById<TextView>(Resource.Id.waste_type_text);
            if (wasteTypeChip is not null)
            {
                wasteTypeChip.Text = item.WasteType;
                // A new drawable is built on every bind, so rows never share one background
                // instance.
                wasteTypeChip.Background = BuildChipBackground(containerColor);
            }

            return convertView;
        }

        private static Color ParseColorSafe(string? value)
        {
            string normalized = ColorHelper.NormalizeColor(value);

            try
            {
                return Color.ParseColor(normalized);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                return Color.ParseColor("#CCCCCC");
            }
        }

        private static GradientDrawable BuildChipBackground(Color color)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            // The radius is in pixels, so its visual size varies with screen density.
            drawable.SetCornerRadius(8f);
            drawable.SetColor(color);
            return drawable;
        }
    }
}
