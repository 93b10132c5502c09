/*
 * Shows a route item's photos in a swipeable pager and lets the user capture, replace or delete
 * them, handing each real action to delegates the caller assigns (Cancel, Done, TakePhoto,
 * DeletePhoto). The caller feeds photos in through SetPhotos, which switches between the pager and
 * the empty text, decides whether PhotoLimit has been reached and pushes the list into the pager
 * adapter. Capture and delete taps open confirmation dialogs and pass the photo on the current
 * page to the delegates. The stateBundle carries ButtonId, the DisableButtons flag and the current
 * page across recreation: OnSaveInstanceState writes it, and OnCreateActivity restores it before
 * the adapter is created.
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
    using global::Android.Views;
    using global::Android.Widget;
    using SYNOLIO.Mobile.Client.Android;
    using SYNOLIO.Mobile.Client.IO;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.Client.Android.Widgets.Image;

    /// <summary>
    /// The activity is locked to portrait and declares orientation, keyboard-hidden and screen-size
    /// changes as handled by itself, so Android does not recreate it for those changes.
    /// </summary>
    [Activity(Label = "RouteItemImageGalleryView",
        Theme = "@style/MobileActionBarTheme",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RouteItemImageGalleryView : MobileActionBarActivity, IRouteItemImageGalleryView
    {
        /// <summary>
        /// Key under which the whole stateBundle is nested inside Android's instance-state bundle.
        /// </summary>
        private const string StateKey = "RouteItemImageGalleryView_State";
        /// <summary>
        /// Key in stateBundle for the pager page showing when state was saved; RefreshImagePager
        /// reads it back.
        /// </summary>
        private const string CurrentItemKey = "CurrentItem";
        /// <summary>
        /// Starts as an empty bundle so ButtonId and DisableButtons read as 0 and false before any
        /// state is restored.
        /// </summary>
        private Bundle stateBundle = new Bundle();
        private ImageView deleteButton = null;
        /// <summary>
        /// Created once in SetPagerAdapter; while it is null the delete tap does nothing and a
        /// capture tap always takes a new photo.
        /// </summary>
        private ImageGalleryPagerAdapter imageGalleryPagerAdapter = null;
        private TextView emptyText;
        /// <summary>
        /// Set by SetPhotos when the count reaches PhotoLimit; while true, a capture offers to
        /// replace the current photo instead of adding one.
        /// </summary>
        private bool isMaxPhotos;

        public Action<bool> Cancel { get; set; }

        public Action Done { get; set; }

        public Func<ImageFile, Task> TakePhoto { get; set; }

        public Func<ImageFile, Task> DeletePhoto { get; set; }

        public IList<ImageFile> photos { get; set; }

        private ViewPager ImagePager => FindViewById<ViewPager>(Resource.Id.routeItemImageGalleryView_imagePager);

        public int PhotoLimit { get; set; }

        /// <summary>
        /// Kept in stateBundle so the value survives recreation of the activity.
        /// </summary>
        public int ButtonId
        {
            get { return stateBundle.GetInt("ButtonId"); }
            set { stateBundle.PutInt("ButtonId", value); }
        }

        /// <summary>
        /// Stored in stateBundle under the key IsCustomerSignatureValid so it survives recreation;
        /// HideButtons reads it.
        /// </summary>
        public bool DisableButtons
        {
            get { return stateBundle.GetBoolean("IsCustomerSignatureValid"); }
            set { stateBundle.PutBoolean("IsCustomerSignatureValid", value); }
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            // On recreation the saved bundle replaces the empty default, bringing back ButtonId,
            // DisableButtons and the last page index.
            if (bundle != null)
            {
                this.stateBundle = bundle.GetBundle(StateKey);
            }

            SetContentView(Resource.Layout.RouteItemImageGalleryView);
            Title = this.Resources.GetString(Resource.String.RouteItemImageGalleryView_Title);
            this.FindViewById<ImageView>(Resource.Id.routeItemImageGalleryView_captureButton).Click += async (object sender, EventArgs e) =>
                {
                    if (this.TakePhoto != null)
                    {
                        // Replacement needs the limit reached, a delete delegate, an adapter and a
                        // current page that maps to a photo. Example: PhotoLimit 3, three photos,
                        // page 2 gives 2 + 1 <= 3, so the dialog offers to replace photos[2]; with
                        // PhotoLimit 0 and no photos, 0 + 1 <= 0 fails and a new photo is taken.
                        if (this.isMaxPhotos && this.DeletePhoto != null && imageGalleryPagerAdapter != null && ImagePager.CurrentItem + 1 <= photos.Count)
                        {
                            RunOnUiThread(() =>
                            {
                                AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                                confirmDialog.SetTitle(this.Resources.GetString(Resource.String.PicturesView_Capture_Resave_Title));
                                confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PicturesView_Capture_Resave_Message));
                                confirmDialog.SetPositiveButton(Resource.String.Dialog_ConfirmSelection_OK, (a, b) =>
                                {
                                    RunOnUiThread(async () =>
                                    {
                                        var dialog = confirmDialog.Create();
                                        // The page index is read again when OK is pressed, so the
                                        // photo passed is the one showing at that moment.
                                        await this.TakePhoto(photos[ImagePager.CurrentItem]);
                                        dialog.Dismiss();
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

            this.emptyText = this.FindViewById<TextView>(Resource.Id.routeItemImageGalleryView_TextView_EmptyText);
            this.deleteButton = this.FindViewById<ImageView>(Resource.Id.routeItemImageGalleryView_deleteButton);
            // Deletion needs both a DeletePhoto delegate and an adapter; DeleteItem checks the
            // delegate again before showing its dialog.
            this.deleteButton.Click += (object sender, EventArgs e) =>
            {
                if (this.DeletePhoto != null)
                {
                    if (imageGalleryPagerAdapter != null)
                    {
                        this.DeleteItem();
                    }
                }
            };

            // Done is invoked without a null check, so the caller must assign it before the user
            // can tap the button.
            this.FindViewById<Button>(Resource.Id.routeItemImageGalleryView_doneButton).Click += (object sender, EventArgs e) =>
            {
                this.Done();
            };

            // Runs after the views are wired; photos may still be null here, and SetPhotos later
            // fills the adapter through RefreshImagePager.
            SetPagerAdapter();
        }

        /// <summary>
        /// Can also show the buttons: delete and capture become Gone when DisableButtons is true
        /// and Visible when it is false.
        /// </summary>
        public void HideButtons()
        {
            var capture_button = this.FindViewById<ImageView>(Resource.Id.routeItemImageGalleryView_captureButton);

            deleteButton.Visibility = DisableButtons ? ViewStates.Gone : ViewStates.Visible;
            capture_button.Visibility = DisableButtons ? ViewStates.Gone : ViewStates.Visible;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The page index goes into stateBundle first so it travels inside the nested bundle
            // stored under StateKey.
            stateBundle.PutInt(CurrentItemKey, ImagePager.CurrentItem);

            outState.PutBundle(StateKey, this.stateBundle);

            base.OnSaveInstanceState(outState);
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            var itemId = item.ItemId;
            // The up arrow enabled in SetPagerAdapter calls Cancel(true) instead of the default
            // navigation.
            if (itemId == global::Android.Resource.Id.Home)
            {
                this.Cancel(true);
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        public void ShowMandatoryMessage()
        {
            this.RunOnUiThread(() =>
            {
                // Non-cancelable alert whose only OK button just closes it, so the user has to
                // acknowledge the mandatory message.
                AlertDialog.Builder confirmDialog = new AlertDialog.Builder(this);
                confirmDialog.SetTitle(this.Resources.GetString(Resource.String.Generic_Alert));
                confirmDialog.SetMessage(this.Resources.GetString(Resource.String.PicturesView_Mandatory_Message));
                confirmDialog.SetPositiveButton(Resource.String.DataCapture_Message_Ok, (s, e) =>
                {
                });
                confirmDialog.SetCancelable(false);
                confirmDialog.Create();
                confirmDialog.Show();
            });
        }

        public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
        {
            this.photos = photos;
            // With a null list, Count is null and the comparison is false, so the pager and delete
            // button stay visible; only an empty list shows the empty text.
            if (this.photos?.Count <= 0)
            {
                this.deleteButton.Visibility = ViewStates.Gone;
                this.ImagePager.Visibility = ViewStates.Gone;
                this.emptyText.Visibility = ViewStates.Visible;
            }
            else
            {
                this.deleteButton.Visibility = ViewStates.Visible;
                this.ImagePager.Visibility = ViewStates.Visible;
                this.emptyText.Visibility = ViewStates.Gone;
            }

            // A null list also gives false here; with PhotoLimit 5, five or more photos give true.
            this.isMaxPhotos = this.photos?.Count >= this.PhotoLimit;
            RefreshImagePager();
        }

        public void DeleteItem()
        {
            if (DeletePhoto != null)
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
                            var dialog = confirmDialog.Create();
                            // A page index past the end of the list, such as page 3 with three
                            // photos, deletes nothing.
                            if (ImagePager.CurrentItem + 1 <= photos.Count)
                            {
                                await this.DeletePhoto(photos[ImagePager.CurrentItem]);
                            }

                            dialog.Dismiss();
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
        /// Status messages are ignored by this view.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        private void SetPagerAdapter()
        {
            if (ImagePager != null)
            {
                // Set the adapter if it is null, otherwise let the update code handle it.
                if (ImagePager.Adapter == null)
                {
                    // Built with the current photos, which may still be null; later lists reach it
                    // through the adapter's SetPhotos.
                    this.imageGalleryPagerAdapter = new ImageGalleryPagerAdapter(this, this.photos, this.Resources.GetString(Resource.String.RouteWorkItemView_ImageExpand_Title), false);
                    ImagePager.Adapter = this.imageGalleryPagerAdapter;
                }
            }

            // Enables the up arrow whose tap OnOptionsItemSelected turns into Cancel(true).
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        private void RefreshImagePager()
        {
            if (this.photos != null)
            {
                this.RunOnUiThread(() =>
                {
                    // Relies on the adapter that SetPagerAdapter installed during
                    // OnCreateActivity.
                    var adapter = this.ImagePager.Adapter as ImageGalleryPagerAdapter;
                    adapter.SetPhotos(this.photos);
                    // The saved page is applied only while the pager is on page 0, so later
                    // refreshes do not move a page the user has swiped to; without saved state it
                    // stays at 0.
                    if (ImagePager.CurrentItem == 0)
                    {
                        ImagePager.SetCurrentItem(this.stateBundle.GetInt(CurrentItemKey, 0), false);
                    }
                });
            }
        }
    }
}
