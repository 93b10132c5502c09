/*
 * Shows the photos of the route job held by the hosting RouteJobView in a swipeable pager, and
 * lets the user capture or delete photos through that activity's TakePhoto and DeletePhoto
 * callbacks. OnCreateView inflates the layout, wires the capture button and builds the pager
 * adapter, restoring the page saved by OnSaveInstanceState. OnResume and SetPhotos push the
 * current photo list and read-only flag into that adapter, so the adapter must already exist.
 * Read-only mode is recomputed from the job's state on every refresh and also disables the
 * container layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using static SYNOLIO.Mobile.GarvoTra.Client.Util.RouteExtensions;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Fragment = AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;

  public class RouteJobImagesFragment : Fragment
  {
    /// <summary>
    /// Key of the nested bundle that carries this fragment's saved state; the current page is
    /// stored inside it under CurrentItemKey.
    /// </summary>
    const string StateKey = "RouteItemImagesFragment_State";
    const string CurrentItemKey = "CurrentItem";
    /// <summary>
    /// Starts as an empty bundle so RefreshPhotos can read CurrentItemKey with its default of 0
    /// when there is no saved state.
    /// </summary>
    private Bundle state = new Bundle();

    protected RouteJobView EditorActivity => Activity as RouteJobView;
    
    private IList<ImageFile> photos = new List<ImageFile>();

    private ViewPager ImagePager { get; set; } 
    public bool LockPhotoCaptureAfterSignatureCapture { get; set; }
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      base.OnCreateView(inflater, container, savedInstanceState);
      if (savedInstanceState != null)
      {
        // Replaces the empty bundle with the one saved by OnSaveInstanceState, so RefreshPhotos
        // can return to the page shown before recreation.
        state = savedInstanceState.GetBundle(StateKey);
      }

      var view = inflater.Inflate(Resource.Layout.routeitemphotos, container, false);

      // Without a RouteJobView host the pager and button are left unwired and no adapter is
      // created.
      if (EditorActivity != null)
      {
        ImagePager = view.FindViewById<ViewPager>(Resource.Id.photosPager);
        var btnTakePhoto = view.FindViewById<Button>(Resource.Id.btnTakePhoto);
        if (btnTakePhoto != null)
        {
          btnTakePhoto.Click += (s, e) =>
          {
            if (EditorActivity.TakePhoto != null)
            {
              // At or over the photo limit with a real photo on screen, the user must confirm, and
              // the photo on screen is passed to TakePhoto instead of null. With limit 3, three
              // photos and page 1 shown, 2 <= 3 holds, so photos[1] is passed after confirmation.
              // Under the limit, TakePhoto(null) runs directly.
              if (photos.Count >= EditorActivity.RouteJob.GetPhotoLimit() && ImagePager.CurrentItem + 1 <= photos.Count)
              {
                Activity.RunOnUiThread(() =>
                {
                  var confirmDialog = new global::Android.App.AlertDialog.Builder(Context);
                  confirmDialog.SetTitle(Resources.GetString(Resource.String.editCaptureDialogTitle));
                  confirmDialog.SetMessage(Resources.GetString(Resource.String.editCaptureDialogDescription));
                  confirmDialog.SetPositiveButton(Resource.String.ok, (a, b) =>
                  {
                    var dialog = confirmDialog.Create();
                    EditorActivity.TakePhoto(photos[ImagePager.CurrentItem]);
                    dialog.Dismiss();
                  });

                  confirmDialog.SetNegativeButton(Resource.String.cancel, (a, b) => { });

                  var alert = confirmDialog.Create();
                  if (!alert.IsShowing)
                  {
                    alert.Show();
                  }
                });
                return;
              }
              EditorActivity.TakePhoto(null);
            }
          };
        }        

        RefreshPhotos();
      }

      return view;
    }

    public override void OnResume()
    {
      base.OnResume();
      Refresh();
      
      SetReadOnlyMode();
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
      // Records the page now shown so that OnCreateView and RefreshPhotos can restore it.
      state.PutInt(CurrentItemKey, ImagePager.CurrentItem);
      outState.PutBundle(StateKey, state);
      base.OnSaveInstanceState(outState);
    }

    public void SetPhotos(IList<ImageFile> photos)
    {
      this.photos = photos;
      
      Refresh(); 
    }

    /// <summary>
    /// Runs on the UI thread and does nothing once the fragment is detached, because Activity is
    /// then null. It casts the pager's adapter, so RefreshPhotos must have created it first.
    /// </summary>
    private void Refresh()
    {
      Activity?.RunOnUiThread(() =>
      {
        ((ImageGalleryPagerAdapter)ImagePager.Adapter).SetReadOnlyFlag(IsReadOnly());
        ((ImageGalleryPagerAdapter)ImagePager.Adapter).SetPhotos(photos);
        ((ImageGalleryPagerAdapter)ImagePager.Adapter).ItemDeleted -= DeleteItem;
        ((ImageGalleryPagerAdapter)ImagePager.Adapter).ItemDeleted += DeleteItem;
      });
    }

    /// <summary>
    /// Both parameters default to null so the method can also be called directly, without an event;
    /// it always acts on the page the pager is showing.
    /// </summary>
    public void DeleteItem(object sender = null, ImageGalleryItemDeletedEventArgs e = null)
    {
      if (EditorActivity != null)
      {
        var confirmDialog = new global::Android.App.AlertDialog.Builder(Context);
        confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
        confirmDialog.SetTitle(Resources.GetString(Resource.String.removePhotoDialogTitle));
        confirmDialog.SetMessage(Resources.GetString(Resource.String.removePhotoDialogDescription));
        confirmDialog.SetPositiveButton(Resource.String.ok, (a, b) =>
        {
          var dialog = confirmDialog.Create();
          // Guards the index. When the list is empty, CurrentItem is 0 and 1 <= 0 fails, so
          // DeletePhoto is not invoked.
          if (ImagePager.CurrentItem + 1 <= photos.Count)
            EditorActivity.DeletePhoto?.Invoke(photos[ImagePager.CurrentItem]);
          
          dialog.Dismiss();
        });

        confirmDialog.SetNegativeButton(Resource.String.cancel, (a, b) => { });

        var alert = confirmDialog.Create();
        if (!alert.IsShowing)
        {
          alert.Show();
        }
      }
    }

    /// <summary>
    /// Read-only when the job has no start time or is not actionable, when the lock flag is set and
    /// the customer signature is valid, or when the route group is read-only. For example, a
    /// started, actionable job becomes read-only as soon as a valid signature exists, provided the
    /// lock flag is set.
    /// </summary>
    private bool IsReadOnly()
    {
      //if job is completed turn off the picture capture mode.
      var mode =  !EditorActivity.RouteJob.StartTime.HasValue || !EditorActivity.RouteJob.IsActionable;
      if (LockPhotoCaptureAfterSignatureCapture)
        mode = EditorActivity.RouteJob.IsCustomerSignatureValid || mode;
      
      return mode || EditorActivity.RouteJob.IsRouteGroupReadonly;
    }

    public void SetReadOnlyMode()
    {
      // View is null before OnCreateView and after the view is destroyed; in that case nothing is
      // changed.
      if (View != null)
      {
        var layout = View.FindViewById<LinearLayout>(Resource.Id.imagePagerContainer);
        ReadOnlyModeHelper.EnableDisablePage(layout, IsReadOnly());
        Refresh();
      }
    }
    
    private void RefreshPhotos()
    {
      if (ImagePager != null && EditorActivity.RouteJob != null)
      {
        ImagePager.Adapter = new ImageGalleryPagerAdapter(Context, photos, Resources.GetString(Resource.String.noPictures), IsReadOnly());
        // The saved page is applied only while the pager is still on its first page, so it does
        // not override a page the user has already moved to.
        if (ImagePager.CurrentItem == 0)
        {
          ImagePager.SetCurrentItem(state.GetInt(CurrentItemKey, 0), false);
        }
      }
    }
  }
}
