/*
 * Pages through a list of image files in a ViewPager, with one inflated item view per photo. Each
 * page decodes its bitmap scaled to the container's measured size and shows an optional position
 * caption. When the adapter is not read-only and ItemDeleted has a handler, a long press raises
 * that event with the page position. SetPhotos swaps the list, and because every item reports
 * PositionNone, the pager rebuilds all pages; DestroyItem recycles each page's bitmap.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using AndroidX.ViewPager.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Views.View;

namespace SYNOLIO.Mobile.Client.Android.Widgets.Image
{
    using View = global::Android.Views.View;
    public class ImageGalleryPagerAdapter : PagerAdapter
    {
        private readonly Context context;
        private List<ImageFile> photos = new List<ImageFile>();
        private LayoutInflater inflater;
        private readonly string progressTextFormat;
        /// <summary>
        /// Read only when a page is instantiated, so SetReadOnlyFlag affects only pages created
        /// afterwards.
        /// </summary>
        private bool isReadOnly;

        public ImageGalleryPagerAdapter(Context context, IList<ImageFile> photos, string progressTextFormat, bool isReadOnly = false)
        {
            this.context = context;

            if (photos != null)
            {
                this.photos.AddRange(photos);
            }

            this.progressTextFormat = progressTextFormat;
            this.isReadOnly = isReadOnly;
        }

        public event ImageGalleryItemDeletedEventHandler ItemDeleted;

        public override int Count
        {
            get => photos.Count;
        }

        public void SetPhotos(IList<ImageFile> photos)
        {
            // Leaves the adapter with its own copy of the given photos, so later changes to the
            // caller's list do not show until SetPhotos is called again.
            this.photos = photos.ToList();
            this.photos.Clear();
            this.photos.AddRange(photos);
            NotifyDataSetChanged();
        }

        public void SetReadOnlyFlag(bool isReadOnly)
        {
            this.isReadOnly = isReadOnly;
        }

        public override int GetItemPosition(Java.Lang.Object obj)
        {
            // PositionNone makes the pager drop and recreate every page on NotifyDataSetChanged,
            // which also renews the positions captured by the long-click listeners.
            return PositionNone;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object obj)
        {
            // InstantiateItem returns the inflated view itself as the page key, so the match is by
            // reference.
            return view == (LinearLayout)obj;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            System.GC.Collect();

            inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            var itemView = inflater.Inflate(Resource.Layout.ImageGalleryViewPagerItem, container, false);

            var imageView = itemView.FindViewById<ImageView>(Resource.Id.ImageGalleryViewPager_Image);

            if (ItemDeleted != null && !isReadOnly)
            {
                imageView.SetOnLongClickListener(new ViewPagerLongClickListener(position, ItemDeleted));
            }

            var displayPositionTextView = itemView.FindViewById<TextView>(Resource.Id.ImageGalleryViewPager_Text);

            if (!string.IsNullOrEmpty(progressTextFormat))
            {
                // The arguments are the one-based position and the total, so a format such as
                // "{0}/{1}" shows "3/5" on the third of five photos.
                displayPositionTextView.Text = string.Format(progressTextFormat, position + 1, photos.Count);
            }
            else
            {
                displayPositionTextView.Visibility = ViewStates.Gone;
            }

            Bitmap image = ImageHelper.DecodeSampledBitmapFromByteArray(photos[position].Content, container.MeasuredWidth, container.MeasuredHeight);
            imageView.SetImageBitmap(image);
            imageView.SetScaleType(ImageView.ScaleType.CenterInside);

            // An unmeasured container has height 0, so the container is sized from the bitmap
            // instead; for a bitmap 800 wide by 600 high, this gives 600/800×600 = 450.
            if (container.MeasuredHeight == 0)
            {
                container.LayoutParameters.Height = ImageHelper.CalculateProportionedHeight(image);
                container.RequestLayout();
            }

            container.AddView(itemView);

            return itemView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            var imageView = ((LinearLayout)obj).FindViewById<ImageView>(Resource.Id.ImageGalleryViewPager_Image);

            if (imageView.Drawable != null)
            {
                // Recycling frees the bitmap's pixel memory at once instead of leaving it to
                // garbage collection.
                using (var bitmap = ((BitmapDrawable)imageView.Drawable).Bitmap)
                {
                    bitmap?.Recycle();
                }
            }

            container.RemoveView(imageView);
            container.RemoveView((LinearLayout)obj);
        }

        public class ViewPagerLongClickListener : Activity, IOnLongClickListener
        {
            private readonly int currentItem;
            private readonly ImageGalleryItemDeletedEventHandler itemDeleted;

            public ViewPagerLongClickListener(int currentItem, ImageGalleryItemDeletedEventHandler itemDeleted)
            {
                this.currentItem = currentItem;
                this.itemDeleted = itemDeleted;
            }

            /// <summary>
            /// Consumes the long press only when a handler was given; the event carries the
            /// position captured when the page was built.
            /// </summary>
            public bool OnLongClick(View v)
            {
                if (itemDeleted != null)
                {
                    itemDeleted(this, new ImageGalleryItemDeletedEventArgs { Position = currentItem });
                    return true;
                }

                return false;
            }
        }
    }
}
