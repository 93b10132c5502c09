/*
 * Extends the reason selector with a photo gallery and a notes box for one route item. The caller
 * hands in the route item with SetRouteItem, then photos with SetPhotos, which compares the count
 * with the item's photo limit and refreshes the pager. OnResume creates the pager adapter if it is
 * missing and pushes the photos into it, and each refresh re-subscribes DeleteItem to the
 * adapter's ItemDeleted event. The capture button takes a new photo or, once the limit is reached,
 * asks to replace the photo on the current page and sets IsDeletionRequired; text typed into the
 * notes box is copied straight onto the route item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using AndroidX.ViewPager.Widget;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.OS;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using SYNOLIO.Mobile.Client.Android;
    using SYNOLIO.Mobile.Client.Android.Widgets.Image;
    using SYNOLIO.Mobile.Client.Images;
    using SYNOLIO.Mobile.Client.IO;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.GarvoTra.Client.Util;
    using SYNOLIO.Mobile.GarvoTra.Entity;

    /// <summary>
    /// Route item reason selector view.
    /// </summary>
    public class RouteItemReasonSelectorView : ReasonSelectorView, IRouteItemReasonSelectorView
    {
        /// <summary>
        /// The route item.
        /// </summary>
        private IRouteItemEntity routeItem;
        /// <summary>
        /// Is the maximum number of photos taken?
        /// </summary>
        private bool isMaxPhotos;

        /// <summary>
        /// Gets the list of images to show in the viewer.
        /// </summary>
        /// <value>The photo locations.</value>
        public IList<ImageFile> photos { get; set; }

        /// <summary>
        /// Gets or sets the action to take a new picture.
        /// </summary>
        /// <value>The take picture.</value>
        public Func<ImageFile, Task> TakePhoto { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RouteItemReasonSelectorView"/> is deletion required.
        /// </summary>
        /// <value><c>true</c> if is deletion required; otherwise, <c>false</c>.</value>
        public bool IsDeletionRequired { get; set; }

        /// <summary>
        /// Gets or sets the action to delete the current photo.
        /// </summary>
        /// <value>The delete picture.</value>
        public new Func<ImageFile, Task> DeletePhoto { get; set; }

        /// <summary>
        /// Gets the image pager.
        /// </summary>
        /// <value>The image pager.</value>
        private ViewPager ImagePager => FindViewById<ViewPager>(Resource.Id.imageGallery_Pager);

        /// <summary>
        /// Sets the photos.
        /// </summary>
        /// <param name="photos">Photos.</param>
        /// <param name="setPhotoRequestType"></param>
        public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
        {
            this.photos = photos;
            // Needs SetRouteItem to have run first, because the limit comes from the route item. A
            // null list gives a null Count and a false result; a limit of 2 with two photos gives
            // true.
            this.isMaxPhotos = this.photos?.Count >= this.routeItem.GetPhotoLimit();
            // Does nothing until OnResume has installed the adapter; OnResume then refreshes again
            // with whatever photos were set.
            this.RefreshImagePager();
        }

        /// <summary>
        /// Sets the route item.
        /// </summary>
        /// <param name="routeItem">Route item.</param>
        public void SetRouteItem(IRouteItemEntity routeItem)
        {
            // The same item later receives the notes typed into the other-reason box.
            this.routeItem = routeItem;
        }

        /// <summary>
        /// Deletes the currently shown item.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void DeleteItem(object sender = null, ImageGalleryItemDeletedEventArgs e = null)
        {
            // The optional parameters match the adapter's ItemDeleted event, so this method serves
            // both as that handler and as a direct call; the event data itself is not used.
            if (this.DeletePhoto != null)
            {
                this.RunOnUiThread(() =>
                {
                    AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                    confirmDialog.SetIcon(global::Android.Resource.Drawable.IcDialogAlert);
                    confirmDialog.SetTitle(this.Resources.GetString(Resource.String.PictureView_Delete_Title));
                    confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PictureView_Delete_Body));
                    confirmDialog.SetPositiveButton(Resource.String.Dialog_ConfirmSelection_OK, (a, b) =>
                    {
                        this.RunOnUiThread(async () =>
                        {
                            // The index is read when OK is pressed; a page past the end of the
                            // list, such as page 2 with two photos, deletes nothing.
                            if (ImagePager.CurrentItem + 1 <= photos.Count)
                            {
                                await this.DeletePhoto(photos[ImagePager.CurrentItem]);
                            }
                        });
                    });
                    confirmDialog.SetNegativeButton(Resource.String.General_Cancel, (a, b) => { });
                    var dialog = confirmDialog.Create();
                    if (!dialog.IsShowing)
                    {
                        dialog.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Raises the create activity event.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            // Makes the additional-details layout and the other-reason text box visible.
            this.ShowControls();

            if (this.FindViewById<EditText>(Resource.Id.routeItemReasonSelector_otherReasonEditText) != null)
            {
                // Each text change overwrites RejectReasonAdditionalNotes with the full current
                // text, so a route item must be set before the user types.
                this.FindViewById<EditText>(Resource.Id.routeItemReasonSelector_otherReasonEditText).TextChanged += (s, rejectReasonAdditionalNotesChangedEventArgs) => 
                {
                    routeItem.RejectReasonAdditionalNotes = rejectReasonAdditionalNotesChangedEventArgs.Text.ToString();
                };
            }

            if (this.FindViewById<ImageView>(Resource.Id.routeItemReasonSelector_captureButton) != null)
            {
                this.FindViewById<ImageView>(Resource.Id.routeItemReasonSelector_captureButton).Click += async (object sender, EventArgs e) =>
                {
                    if (this.TakePhoto != null)
                    {
                        // Replacement needs the limit reached, a delete delegate and a current
                        // page that maps to a photo. Example: limit 3, three photos, page 1 gives
                        // 1 + 1 <= 3, so photos[1] is offered for replacement.
                        if (this.isMaxPhotos && this.DeletePhoto != null && ImagePager.CurrentItem + 1 <= photos.Count)
                        {
                            this.RunOnUiThread(() =>
                            {
                                AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                                confirmDialog.SetTitle(this.Resources.GetString(Resource.String.PicturesView_Capture_Resave_Title));
                                confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PicturesView_Capture_Resave_Message));
                                confirmDialog.SetPositiveButton(Resource.String.Dialog_ConfirmSelection_OK, (a, b) =>
                                {
                                    this.RunOnUiThread(async () =>
                                    {
                                        // Raised before TakePhoto runs to mark that the photo
                                        // passed in is to be replaced; nothing in this view sets
                                        // it back to false.
                                        this.IsDeletionRequired = true;
                                        await this.TakePhoto(photos[ImagePager.CurrentItem]);
                                    });
                                });
                                confirmDialog.SetNegativeButton(Resource.String.General_Cancel, (a, b) => { });
                                var dialog = confirmDialog.Create();
                                if (!dialog.IsShowing)
                                {
                                    dialog.Show();
                                }
                            });
                        }
                        else
                        {
                            // Below the limit, or with nothing to replace, TakePhoto receives null
                            // instead of an existing photo.
                            await this.TakePhoto(null);
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Raises the resume event.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // RefreshImagePager does nothing while the pager has no adapter, so the adapter has to
            // be installed first.
            this.SetPagerAdapter();
            this.RefreshImagePager();
        }

        /// <summary>
        /// Updates the status.
        /// </summary>
        /// <param name="message">Message.</param>
        protected override void UpdateStatus(string message)
        {
            // The status view is optional in the layout; without it the message is dropped.
            if (this.FindViewById<TextView>(Resource.Id.reasonSelector_TextView_Status) != null)
            {
                this.FindViewById<TextView>(Resource.Id.reasonSelector_TextView_Status).Text = message;
            }
        }

        /// <summary>
        /// Sets the images pager adapter.
        /// </summary>
        private void SetPagerAdapter()
        {
            if (ImagePager != null)
            {
                // Set the adapter if it is null, otherwise let the update code handle it.
                if (ImagePager.Adapter == null)
                {
                    // Built with the current photos, which may still be null; RefreshImagePager
                    // supplies the list afterwards.
                    ImagePager.Adapter = new ImageGalleryPagerAdapter(this, this.photos, this.Resources.GetString(Resource.String.RouteWorkItemView_ImageExpand_Title), false);
                }
            }
        }

        /// <summary>
        /// Refreshes the image pager.
        /// </summary>
        private void RefreshImagePager()
        {
            // The adapter is read on the calling thread; null here means OnResume has not yet
            // installed it, and the refresh is skipped.
            var adapter = this.ImagePager.Adapter as ImageGalleryPagerAdapter;
            if (adapter != null && this.photos != null)
            {
                this.RunOnUiThread(() =>
                {
                    adapter.SetPhotos(this.photos);
                    // Removing the handler before adding it keeps exactly one DeleteItem
                    // subscription, since this runs on every OnResume and every SetPhotos.
                    adapter.ItemDeleted -= this.DeleteItem;
                    adapter.ItemDeleted += this.DeleteItem;
                });
            }
        }

        /// <summary>
        /// Shows the controls that allow data entry
        /// </summary>
        public void ShowMandatoryMessage()
        {
            this.RunOnUiThread(() =>
            {
                AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                confirmDialog.SetTitle(this.Resources.GetString(Resource.String.Generic_Alert));
                confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PicturesView_Mandatory_Message));
                confirmDialog.SetPositiveButton(Resource.String.DataCapture_Message_Ok, (s, e) =>
                {
                });
                confirmDialog.SetCancelable(false);
                // Builder.Show creates and displays the dialog; since it cannot be cancelled, only
                // OK closes it.
                confirmDialog.Show();
            });
        }

        /// <summary>
        /// Looks up both views without null checks, so the layout must contain them.
        /// </summary>
        private void ShowControls()
        {
            this.FindViewById<LinearLayout>(Resource.Id.routeItemReasonSelector_layout_ads).Visibility = ViewStates.Visible;
            this.FindViewById<EditText>(Resource.Id.routeItemReasonSelector_otherReasonEditText).Visibility = ViewStates.Visible;
        }
    }
}
