/*
 * Base adapter for simple lists whose rows show a main text and an optional subtext in the
 * site_list_item layout. Subclasses supply both texts by position through GetMaintext and
 * GetSubtext, and GetView binds them through a SiteViewHolder kept in each row's Tag. The
 * alignment and bold options are applied once, when a row is inflated. The padding option decides
 * the spacing of rows without subtext on every bind. SetItems replaces the held data and redraws,
 * and SetTextViewProps lets subclasses turn the row's text views into multi-line, wrapping views.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using static Android.Widget.AdapterView;
using Android.Content.Res;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
   public abstract class SingleItemListAdapter<T> : BaseAdapter<T>
    {

        protected Context context;
        private readonly bool isBoldTextRequired;
        private readonly ListTextAlignment alignment;
        private readonly bool isPaddingRequired;

        protected List<T> Data { get; } = new List<T>();

        public SingleItemListAdapter(
            Context context, 
            bool isBoldTextRequired = false, 
            ListTextAlignment alignment = ListTextAlignment.Default,
            bool isPaddingRequired = false) : base()
        {
            this.context = context;
            this.isBoldTextRequired = isBoldTextRequired;
            this.alignment = alignment;
            this.isPaddingRequired = isPaddingRequired;
        }
       
        public override int Count { get { return Data?.Count ?? 0; } }

        /// <summary>
        /// The position doubles as the id, so ids do not follow an item when SetItems reorders the
        /// data.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The holder is built only for freshly inflated rows; reused rows keep the one stored
            // in their Tag, including its alignment and bold styling.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context)?.Inflate(Resource.Layout.site_list_item, parent, false);
                convertView.Tag = new SiteViewHolder(convertView, alignment, isBoldTextRequired);
            }

            var holder = convertView.Tag as SiteViewHolder;
            holder.SetMaintext(GetMaintext(position));
            holder.SetSubtext(GetSubtext(position));

            // Padding is picked from the subtext, which is asked from the subclass a second time,
            // and is applied equally on all four sides.
            int padding = GetPadding(GetSubtext(position));
            convertView.SetPadding(
                padding,
                padding,
                padding,
                padding);

            return convertView;
        }

        /// <summary>
        /// Converts density-independent units to pixels with rounding. Rows without subtext get 30
        /// units when padding was requested and none otherwise, and rows with subtext get 20. At
        /// density 2.0 that is 2*30+0.5=60.5, cast to 60 pixels, or 2*20+0.5=40.5, cast to 40.
        /// </summary>
        private int GetPadding(string text)
        {
            int padding = 0;
            if (isPaddingRequired && string.IsNullOrWhiteSpace(text))
            {
                padding = (int)(context.Resources.DisplayMetrics.Density * 30 + 0.5);
            }
            else if (!string.IsNullOrWhiteSpace(text))
            {
                padding = (int)(context.Resources.DisplayMetrics.Density * 20 + 0.5);
            }

            return padding;
        }

        /// <summary>
        /// Copies the entries into the held list, so the caller's list stays separate; a null
        /// argument makes AddRange throw.
        /// </summary>
        public void SetItems(List<T> data)
        {
            Data.Clear();

            Data.AddRange(data);
            this.NotifyDataSetChanged();
        }

        public override T this[int position] { get { return Data[position]; } }

        public abstract string GetMaintext(int position);
        public abstract string GetSubtext(int position);

        /// <summary>
        /// Lets both text views wrap onto up to ten lines without ellipsis, and makes them and the
        /// row wrap their content height. Each step is skipped when the view or its layout
        /// parameters are missing. Returns the same view so the call can be chained.
        /// </summary>
        protected static View SetTextViewProps(View view)
        {
            var widgetTexts = view.FindViewById<TextView>(Resource.Id.bookingListItemTextView1);
            if (widgetTexts != null)
            {
                widgetTexts.SetSingleLine(false); 
                widgetTexts.Ellipsize = null; 
                widgetTexts.SetMaxLines(10);
                widgetTexts.SetHorizontallyScrolling(false);
                if (widgetTexts.LayoutParameters != null)
                {
                    widgetTexts.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                }
            }
            

            var general = view.FindViewById<TextView>(Resource.Id.bookingListItemTextView);
            if (general != null)
            {
                general.SetSingleLine(false);
                general.Ellipsize = null;
                general.SetMaxLines(10);

                if (general.LayoutParameters != null)
                {
                    general.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                }
            }

            if (view.LayoutParameters != null)
            {
                view.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
            }

            return view;
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in a view's Tag.
    /// </summary>
    public class SiteViewHolder : Java.Lang.Object
    {
        private TextView mainText { get; set; }
        private TextView subtext { get; set; }

        public SiteViewHolder(View view, ListTextAlignment alignment, bool isBoldTextRequired)
        {
            mainText = view.FindViewById<TextView>(Resource.Id.bookingListItemTextView);
            subtext = view.FindViewById<TextView>(Resource.Id.bookingListItemTextView1);

            // Only ToRight aligns right; every other alignment, including Default, aligns left.
            var gravity = alignment == ListTextAlignment.ToRight ? GravityFlags.Right : GravityFlags.Left;
            mainText.Gravity = gravity;
            subtext.Gravity = gravity;

            if (isBoldTextRequired) mainText.Typeface = Typeface.DefaultBold;
        }

        /// <summary>
        /// Sets both texts from a pair at once; the subtext's visibility follows whether it has
        /// non-blank text.
        /// </summary>
        public void SetSite((string, string) site)
        {
            mainText.Text = site.Item1;
            subtext.Text = site.Item2;

            subtext.Visibility = (!string.IsNullOrWhiteSpace(site.Item2)).ToVisibility();
        }
        /// <summary>
        /// Visibility is recomputed on every call because rows are reused and a previous subtext
        /// may have been hidden or shown.
        /// </summary>
        public void SetSubtext(string subtext)
        {
            this.subtext.Text = subtext;

            this.subtext.Visibility = (!string.IsNullOrWhiteSpace(subtext)).ToVisibility();
        }
        public void SetMaintext(string maintext)
        {
            mainText.Text = maintext;
        }
        
    }
}
