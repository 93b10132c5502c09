/*
 * Shows the route visit's photos in a swipeable pager with previous and next controls, an "image n
 * of m" header and a message when there are none, and lets the user take and delete photos. Photos
 * come from the route visit confirmation service. LoadPhotos replaces the local list, raises
 * PhotosCountChanged when the count changes and hands the list to the pager adapter. Taking or
 * deleting a photo ends in RefreshScreen, which reloads and jumps to the last photo. Loading
 * starts in the constructor without being awaited, so the view-dependent steps check their views
 * for null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Entity;
using AndroidX.ViewPager.Widget;
using Debug = System.Diagnostics.Debug;
using Fragment = AndroidX.Fragment.App.Fragment;
using strings = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
    using View = global::Android.Views.View;
    public class PhotosConfirmationFragment : Fragment
    {
        private readonly Context context;
        private readonly IRouteVisitConfirmationService routeVisitConfirmationService;
        /// <summary>
        /// Replaced as a whole by LoadPhotos; the pager adapter is given each new list.
        /// </summary>
        private IList<ImageFile> photos = new List<ImageFile>();
        private ImageGalleryPagerAdapter adapter;
        /// <summary>
        /// Photo count from the route visit at which TakePhoto asks before opening the camera.
        /// </summary>
        private int photoLimit;
        private View tvHeaderDivider;
        private TextView tvHeader;
        private TextView tvPrevious;
        private TextView tvNext;
        private TextView tvNoPhotoMessage;
        private ViewPager viewPager;
        /// <summary>
        /// Raised with the new count when a reload yields a different number of photos than the
        /// adapter held.
        /// </summary>
        public event EventHandler<int> PhotosCountChanged;

        public PhotosConfirmationFragment(Context context, IRouteVisitConfirmationService routeVisitConfirmationService)
        {
            this.context = context;
            this.routeVisitConfirmationService = routeVisitConfirmationService;
            // Built on the empty list; real photos are handed over later by LoadPhotos.
            this.adapter = new ImageGalleryPagerAdapter(context, this.photos, string.Empty, false);
            this.photoLimit = this.routeVisitConfirmationService.RouteVisit.GetPhotoLimit();
            // Not awaited, so the load may finish before or after OnCreateView; the refresh
            // methods cope with views that do not exist yet.
            this.RefreshPhotos();
        }

        public int PhotosCount => this.photos.Count;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_photos_confirmation, container, false);

            var photoCountView = view.FindViewById<ImageView>(Resource.Id.ivPhotoCount);
            // The photo count badge is hidden; the header text carries position and total instead.
            photoCountView.Visibility = ViewStates.Gone;
            var header = view.FindViewById<LinearLayout>(Resource.Id.headerView);
            header.Visibility = ViewStates.Visible;
            this.tvHeaderDivider = view.FindViewById<View>(Resource.Id.hHeaderDivider);
            this.tvHeader = view.FindViewById<TextView>(Resource.Id.tvHeader);
            this.tvHeader.Visibility = ViewStates.Visible;
            this.tvNoPhotoMessage = view.FindViewById<TextView>(Resource.Id.tvNoPhotoMessage);

            this.viewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            this.viewPager.Adapter = this.adapter;
            // PageSelected covers swipes, while the buttons go through SetViewPagerPosition; both
            // paths refresh the controls.
            this.viewPager.PageSelected += this.OnPageChanged;
            this.adapter.ItemDeleted += this.OnItemDeletedClick;

            this.tvPrevious = view.FindViewById<TextView>(Resource.Id.tvPrevious);
            // Moves one page back; on the first page SetComponentsVisibility hides this control.
            this.tvPrevious.Click += (s, e) => { this.SetViewPagerPosition(this.viewPager.CurrentItem - 1); };

            this.tvNext = view.FindViewById<TextView>(Resource.Id.tvNext);
            this.tvNext.Click += (s, e) => { this.SetViewPagerPosition(this.viewPager.CurrentItem + 1); };

            // Starts on the first page and sets the controls for whatever photos are already
            // loaded.
            this.SetViewPagerPosition(0);
            this.RefreshHeaderText();

            return view;
        }

        private async void OnItemDeletedClick(object sender, ImageGalleryItemDeletedEventArgs e)
        {
            // The adapter position indexes the local list directly, since the adapter is given
            // that same list.
            await this.DeleteItem(this.photos[e.Position]);
        }

        /// <summary>
        /// With the popup, the photo is deleted only after the user confirms; without it, as the
        /// camera paths call it, it is deleted at once. Either way the screen then reloads and
        /// moves to the last photo.
        /// </summary>
        public async Task DeleteItem(ImageFile imageFile, bool showConfirmationPopup = true)
        {
            if (showConfirmationPopup)
            {
                var confirmDialog = new AlertDialog.Builder(this.Context);
                confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                confirmDialog.SetTitle(this.context.Resources.GetString(Resource.String.delete_question));
                confirmDialog.SetMessage(this.context.Resources.GetString(Resource.String.delete_image_question));
                confirmDialog.SetPositiveButton(this.context.Resources.GetString(Resource.String.yes), async (e, d) =>
                {
                    var dialog = confirmDialog.Create();
                    await this.routeVisitConfirmationService.DeletePhoto(imageFile);
                    this.RefreshScreen();
                    dialog.Dismiss();
                });
                confirmDialog.SetNegativeButton(this.context.Resources.GetString(Resource.String.no), (a, b) =>
                {
                });

                var alert = confirmDialog.Create();

                if (!alert.IsShowing)
                {
                    alert.Show();
                }
            }
            else
            {
                await this.routeVisitConfirmationService.DeletePhoto(imageFile);
                this.RefreshScreen();
            }
        }

        public override void OnDestroyView()
        {
            // Undoes the subscriptions made in OnCreateView so a recreated view does not get each
            // event twice.
            this.viewPager.PageSelected -= this.OnPageChanged;
            this.adapter.ItemDeleted -= this.OnItemDeletedClick;
            base.OnDestroyView();
        }

        public async Task TakePhoto()
        {
            // At the limit the user is asked first; on yes the camera opens with deleteLastPhoto
            // set, so the last loaded photo is deleted once a new one comes back.
            if (this.photos.Count == this.photoLimit)
            {
                var confirmDialog = new AlertDialog.Builder(context);
                confirmDialog.SetTitle(context.Resources.GetString(Resource.String.alert_dialog_title));
                confirmDialog.SetMessage(context.Resources.GetString(Resource.String.after_take_photo));
                confirmDialog.SetPositiveButton(context.Resources.GetString(Resource.String.yes), async (a, b) =>
                {
                    var dialog = confirmDialog.Create();
                    try
                    {
                        await this.ShowCameraView(true);
                    }
                    catch (Exception e)
                    {
                        // A camera failure is broadcast as a notification rather than thrown out
                        // of the click handler.
                        ApplicationManager.Instance.Broadcast(
                            new NotificationMessage($"TakePhoto failed", e));
                    }
                    dialog.Dismiss();
                });
                confirmDialog.SetNegativeButton(context.Resources.GetString(Resource.String.no), (a, b) =>
                {
                });

                var alert = confirmDialog.Create();

                if (!alert.IsShowing)
                {
                    alert.Show();
                }
            }
            else {
                await this.ShowCameraView();
            }
        }


        private async Task ShowCameraView(bool deleteLastPhoto = false)
        {
            // Overlays are built here, so their times are those of opening the camera, not of the
            // capture.
            var textOverlays = this.BuildTextOverlays();

            // The configured default camera picks the path: the USB path awaits the photo
            // directly, the standard path broadcasts a request and continues in a callback.
            if (GarvoTraConfigurationCollection.Instance.DefaultCamera == GarvoTraConfigurationCollection.CameraEnum.Usb)
            {
                await this.ShowUsbCameraView(deleteLastPhoto, textOverlays);
            }
            else
            {
                this.ShowStandardCameraView(deleteLastPhoto, textOverlays);
            }
        }

        private async Task ShowUsbCameraView(bool deleteLastPhoto,  List<string> textOverlays)
        {
            try
            {
                var photo = await ApplicationManager.Instance.ImageService.TakePhoto(
                    this.routeVisitConfirmationService.RouteVisit.GetType().Name,
                    this.routeVisitConfirmationService.RouteVisit.GetId(), textOverlays);

                // Deletes only when a new photo really came back; the list is still the one loaded
                // before this capture, so its last entry is the newest earlier photo.
                if (photo != null && deleteLastPhoto && this.photos.Count > 0)
                {
                    await this.DeleteItem(this.photos[this.photos.Count - 1], false);
                }

                this.RefreshScreen();
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage($"ShowUsbCameraView failed", e));
            }
        }

        private void ShowStandardCameraView(bool deleteLastPhoto, List<string> textOverlays)
        {
            // Compromise quality unless high-quality capture is enabled in the configuration.
            SYNOLIO.Mobile.Client.Request.Image.TakePhotoRequest.CameraCaptureQuality quality = TakePhotoRequest.CameraCaptureQuality.Compromise;

            if (GarvoTraConfigurationCollection.Instance.IsHighQualityImageCaptureEnabled)
            {
                quality = TakePhotoRequest.CameraCaptureQuality.High;
            }

            // The callback gets the photo or null; like the USB path it deletes the last photo
            // only for a real new one, then reloads.
            ApplicationManager.Instance.Broadcast(new TakePhotoMessage(
                this.routeVisitConfirmationService.Owner,
                this.routeVisitConfirmationService.RouteVisit.GetType(), this.routeVisitConfirmationService.RouteVisit.GetId(),
                async (photo) =>
                {
                    if (photo != null && deleteLastPhoto && this.photos.Count > 0)
                    {
                        await this.DeleteItem(this.photos[this.photos.Count - 1], false);
                    }

                    this.RefreshScreen();
                }, quality, textOverlays));
        }

        private List<string> BuildTextOverlays()
        {
            // One entry per overlay line: UTC time and date, local time and date, the work item
            // name, and then a location line.
            var overlayTexts = new List<String>
            {
                strings.UtcTimestamp + DateTime.UtcNow.ToShortTimeString() + " " +
                DateTime.UtcNow.ToShortDateString(),
                strings.LocalTime + DateTime.Now.ToShortTimeString() + " " + DateTime.Now.ToShortDateString(),
                strings.CustomerSite + this.routeVisitConfirmationService.RouteVisit.WorkItemName
            };

            // With a valid location the line holds "latitude, longitude" of the current location;
            // otherwise it is a fixed unknown-location text.
            if (this.routeVisitConfirmationService.LocationManager.HasValidLocation())
            {
                overlayTexts.Add(strings.Location +
                                 this.routeVisitConfirmationService.LocationManager.GetCurrentLocation().Location
                                     .Latitude + ", " + this.routeVisitConfirmationService.LocationManager
                                     .GetCurrentLocation().Location.Longitude);
            }
            else
            {
                overlayTexts.Add(strings.LocationUnknown);
            }

            return overlayTexts;
        }

        private void OnPageChanged(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Runs on swipes, which bypass SetViewPagerPosition, so header and controls stay in
            // step with the page.
            this.RefreshHeaderText();
            this.SetComponentsVisibility();
        }

        private void RefreshHeaderText()
        {
            var formatString = context.Resources.GetString(Resource.String.image);
            if (this.tvHeader != null)
            {
                // One-based page and total: page index 1 with 5 photos formats with 2 and 5.
                this.tvHeader.Text = string.Format(formatString, this.viewPager.CurrentItem + 1, this.adapter.Count);
            }
        }

        private void SetViewPagerPosition(int position)
        {
            if (this.viewPager != null)
            {
                // Jumps without the scroll animation.
                this.viewPager.SetCurrentItem(position, false);
                this.SetComponentsVisibility();
            }
        }

        private void SetComponentsVisibility()
        {
            if (this.tvNext != null)
            {
                // Next is hidden on the last page and Previous on the first; with one photo both
                // are hidden, as that page is both. With no photos both are hidden, the pager is
                // gone and only the no-photo message shows.
                this.tvNext.Visibility = this.photos.Count == 0 || this.viewPager.CurrentItem == this.adapter.Count - 1
                    ? ViewStates.Invisible
                    : ViewStates.Visible;
            }

            if (this.tvPrevious != null)
            {
                this.tvPrevious.Visibility = this.photos.Count == 0 || this.viewPager.CurrentItem == 0
                    ? ViewStates.Invisible
                    : ViewStates.Visible;
            }

            if (this.tvNoPhotoMessage != null)
            {
                this.tvNoPhotoMessage.Visibility = this.photos.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            if (this.viewPager != null)
            {
                this.viewPager.Visibility = this.photos.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            }

            if (this.tvHeader != null)
            {
                this.tvHeader.Visibility = this.photos.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            if (this.tvHeaderDivider != null)
            {
                this.tvHeaderDivider.Visibility = this.photos.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private async void RefreshScreen()
        {
            // Reloads before moving so the target position comes from the new count, ending on the
            // newest photo.
            await this.LoadPhotos();
            // This runs after the reload has finished; with no photos it passes -1.
            this.SetViewPagerPosition(this.photos.Count - 1);
            this.RefreshHeaderText();
        }

        private async void RefreshPhotos()
        {
            // Unlike RefreshScreen this keeps the current page and only refreshes controls and
            // header.
            await this.LoadPhotos();
            this.SetComponentsVisibility();
            this.RefreshHeaderText();
        }

        private async Task LoadPhotos()
        {
            this.photos = await this.routeVisitConfirmationService.GetPhotos();

            // Compared before SetPhotos hands the new list to the adapter, so the adapter's count
            // is still the old one.
            if (this.adapter.Count != this.photos.Count)
            {
                this.PhotosCountChanged?.Invoke(this, this.photos.Count);
            }

            this.adapter.SetPhotos(this.photos);
        }
    }
}
