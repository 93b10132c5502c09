/*
 * Shows image thumbnails in a swipeable pager and asks the user to confirm before a deletion.
 * SetImageThumbnails installs or refreshes the pager adapter and listens for its ItemDeleted
 * event. On confirmation the matching ImageFile goes to the DeleteImage callback, which does the
 * actual removal and can then call SetImageThumbnails again with the new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.View;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class ImageGalleryView : MobileActivity, IImageGalleryView
    {
        /// <summary>
        /// Used to map a deleted position back to its ImageFile; a null input is stored as an empty
        /// list.
        /// </summary>
        private IList<ImageFile> _thumbnails;

        public Action<ImageFile> EnlargeImage { get; set; }
        public Action<ImageFile> DeleteImage { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.ImageGalleryView);

            Title = Resources.GetString(Resource.String.ImageGallery_Title);
        }

        public void SetImageThumbnails(IList<ImageFile> thumbnails)
        {
            this._thumbnails = thumbnails;
            if(this._thumbnails == null)
            {
                this._thumbnails = new List<ImageFile>();
            }

            // Views are touched directly here, so this must run on the UI thread after
            // OnCreateActivity has set the layout.
            var viewPager = FindViewById<ViewPager>(Resource.Id.ImageGallery_ImageViewPager);
            if (viewPager.Adapter == null)
            {
                // The adapter is created once per pager, and later calls only swap in new photos.
                // The handler is detached before it is attached, so repeated calls keep a single
                // subscription instead of opening the dialog once per call.
                viewPager.Adapter = new ImageGalleryPagerAdapter(this, thumbnails, Resources.GetString(Resource.String.ImageGalleryProgressGeneric), false);
            }
            (viewPager.Adapter as ImageGalleryPagerAdapter).SetPhotos(thumbnails);
            (viewPager.Adapter as ImageGalleryPagerAdapter).ItemDeleted -= ImagesFragment_ItemDeleted;
            (viewPager.Adapter as ImageGalleryPagerAdapter).ItemDeleted += ImagesFragment_ItemDeleted;
        }

        public void ImagesFragment_ItemDeleted(object sender, SYNOLIO.Mobile.Client.Images.ImageGalleryItemDeletedEventArgs e)
        {
            // With no DeleteImage callback, nothing can remove the image, so no dialog is shown.
            if (DeleteImage != null) {
                RunOnUiThread(() =>
                {
                    AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                    confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                    confirmDialog.SetTitle(Resources.GetString(Resource.String.DeleteImageConfirmationTitle));
                    confirmDialog.SetMessage(Resources.GetString(Resource.String.DeleteImageConfirmationMessage));
                    confirmDialog.SetPositiveButton(Resource.String.Dialog_Yes, delegate
                    {
                        this.RunOnUiThread(() => {
                            AlertDialog confirmAlert = confirmDialog.Create();
                            // Position 2 in a list of 3 passes (2 + 1 <= 3); a position at or past
                            // the count is ignored, so a list that shrank since the event was
                            // raised is never indexed past its end.
                            if (e.Position + 1 <= _thumbnails.Count) {
                                DeleteImage.Invoke(_thumbnails[e.Position]);
                            }
                            confirmAlert.Dismiss();
                        });
                    });
                    // "No" runs nothing; the dialog just closes.
                    confirmDialog.SetNegativeButton(Resource.String.Dialog_No, (o, a) => { });

                    // Built fresh for every delete event, so each request gets its own dialog.
                    AlertDialog nestedAlert = confirmDialog.Create();
                    if(!nestedAlert.IsShowing) {
                        nestedAlert.Show();
                    }
                });
            }
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.ImageGalleryView_lblStatus).Text = message;
        }

    }
}
