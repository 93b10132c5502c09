/*
 * Lets the driver grade the load's material composition and attach photos, then posts the result
 * as a load-inspection event. The caller must assign InspectionMaterials, RouteItem and Cancel
 * before the activity is created, because OnCreateActivity and the menu handler use them without
 * null checks. OnCreateActivity turns each inspection material into a MaterialComposition row for
 * the list adapter and creates the photo pager adapter. SetPhotos later fills that pager and
 * resizes the panels. Saving collects the non-zero gradings and the photos into an EventEntity,
 * broadcasts it through ApplicationManager and closes through Cancel(false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Records;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Color = Android.Graphics.Color;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
  public class RouteJobLoadInspectionView : MobileActionBarActivity, IRouteJobLoadInspectionView
  {
    const string StateKey = "RouteJobLoadInspectionView_State";
    const string CurrentItemKey = "CurrentItem";

    /// <summary>
    /// Holds the current page, ButtonId and DisableButtons. It is saved whole under StateKey and
    /// replaced on recreation, so all three values survive a configuration change.
    /// </summary>
    Bundle stateBundle = new Bundle();

    public IRouteItemEntity RouteItem { get; set; }
    public Action<bool> Cancel { get; set; }
    public Func<ImageFile, System.Threading.Tasks.Task> TakePhoto { get; set; }
    public Func<ImageFile, System.Threading.Tasks.Task> DeletePhoto { get; set; }
    public List<InspectionMaterial> InspectionMaterials { get; set; }
    public IList<ImageFile> photos { get; set; }

    RouteJobLoadInspectionAdapter routeJobLoadInspectionAdapter;
    
    /// <summary>
    /// Looks the pager up on each access, so it is null until SetContentView has run.
    /// </summary>
    ViewPager ImagePager => FindViewById<ViewPager>(Resource.Id.photoPager);

    public int PhotoLimit { get; set; }

    public int ButtonId
    {
      get => stateBundle.GetInt("ButtonId");
      set => stateBundle.PutInt("ButtonId", value);
    }

    public bool DisableButtons
    {
      get => stateBundle.GetBoolean("IsCustomerSignatureValid");
      // DisableButtons is stored under the key "IsCustomerSignatureValid" in the state bundle.
      set => stateBundle.PutBoolean("IsCustomerSignatureValid", value);
    }

    protected override void OnCreateActivity(Bundle bundle)
    {
      base.OnCreateActivity(bundle);

      if (bundle != null)
      {
        stateBundle = bundle.GetBundle(StateKey);
      }

      SetContentView(Resource.Layout.routejobloadinspection);
      Title = Resources.GetString(Resource.String.vehicleCheck);
      var routeJobLoadInspectlistView = FindViewById<ListView>(Resource.Id.routeJobLoadInspectListView);
      var tvLoadState = FindViewById<TextView>(Resource.Id.tvLoadState);
      //initialize the materialComposistions for backend to capture
      var materialCompositions = InspectionMaterials.Select(im => new MaterialComposition()
      {       
        Id   = im.Id,
        Name = im.Name                
      }).ToList();

      routeJobLoadInspectionAdapter = new RouteJobLoadInspectionAdapter(this, materialCompositions, tvLoadState);
      routeJobLoadInspectlistView.Adapter = routeJobLoadInspectionAdapter;
      SetPagerAdapter();
    }

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
      MenuInflater.Inflate(Resource.Menu.routejobloadinspectit_menu, menu);
      return base.OnCreateOptionsMenu(menu);
    }
    
    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      switch (item.ItemId)
      {
        // The Up arrow enabled in SetPagerAdapter arrives here and leaves without saving;
        // Cancel(true) is passed, unlike the save path.
        case global::Android.Resource.Id.Home:
          Cancel(true);
          break;
        case Resource.Id.saveBtn:
          // Saving must come before Cancel(false), because SaveInspection reads RouteItem, photos
          // and the adapter's rows.
          SaveInspection();
          Cancel(false);
          break;
        default:
          return base.OnOptionsItemSelected(item);
      }
      // Reached only for the two handled items; other menu items return before the overlay flag is
      // cleared.
      RouteItem.ShouldAddRouteItemIdOverlay = false;
      return true;
    }

    public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
    {
      this.photos = photos;

      var photoPanel = FindViewById<LinearLayout>(Resource.Id.photoPanel);
      var detailsListView = FindViewById<ListView>(Resource.Id.routeJobLoadInspectListView);
      var displayMetrics = Resources.DisplayMetrics;
      var widthPixels = displayMetrics.WidthPixels;
      var orientation = Resources.Configuration.Orientation;
      // With photos in landscape, the photo panel takes 70% of the screen width and the list 70%
      // of that. On a 1000 px wide screen this gives 700 and 490. In portrait, or with no photos,
      // both take the full width.
      photoPanel.LayoutParameters.Width = photos.Any() && global::Android.Content.Res.Orientation.Portrait != orientation ? (int)(widthPixels * 0.7) : widthPixels;
      detailsListView.LayoutParameters.Width = photos.Any() && global::Android.Content.Res.Orientation.Portrait != orientation ? (int)(photoPanel.LayoutParameters.Width * 0.7) : photoPanel.LayoutParameters.Width;

      if (photos.Count != 0)
      {
        ImagePager.Visibility = ViewStates.Visible;
      }      

      RefreshImagePager();
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
      stateBundle.PutInt(CurrentItemKey, ImagePager.CurrentItem);
      outState.PutBundle(StateKey, stateBundle);
      base.OnSaveInstanceState(outState);
    }

    protected override void UpdateStatus(string message)
    {
    }

    protected override void OnResume()
    {
      base.OnResume();
    }

    void SetPagerAdapter()
    {
      // The adapter is created only once and is not read-only. photos may still be null at this
      // point; SetPhotos supplies the list later.
      if (ImagePager != null && ImagePager.Adapter == null)
      {
        var adapter = new ImageGalleryPagerAdapter(this, photos, Resources.GetString(Resource.String.noPictures), false);
        ImagePager.Adapter = adapter;
      }

      SupportActionBar.SetDisplayHomeAsUpEnabled(true);
    }

    void RefreshImagePager()
    {
      // Skips the refresh when no list has been set yet. Otherwise it updates the adapter on the
      // UI thread and restores the saved page only while the pager is on its first page.
      if (photos != null)
      {
        RunOnUiThread(() =>
        {
          ((ImageGalleryPagerAdapter)ImagePager.Adapter).SetPhotos(photos);
          if (ImagePager.CurrentItem == 0)
          {
            ImagePager.SetCurrentItem(stateBundle.GetInt(CurrentItemKey, 0), false);
          }
        });
      }
    }

    void SaveInspection()
    {
      var materialGradings = routeJobLoadInspectionAdapter
      .MaterialCompositions
      .Where(t => t.Compostition != 0)
      .Select(t => new MaterialGrading(t.Name, t.Compostition)).ToList();

      var eventEntity = new EventEntity
      {
        Timestamp = DateTime.Now,
        OwnerId = RouteItem.WorkItemId,
        OwnerType = EntityOwnerType.RouteJob,
        OwnerGUID = (RouteItem is RouteJobEntity routeJobEntity) ? (Guid?)routeJobEntity.GUID : null,
        EventType = EventEntityTypeEnum.LoadInspection,
        VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
        Pictures = photos.Select(CreatePictureEntity).ToList(),
        AdditionalInfo = new VehicleInspectionData(materialGradings).ToJsonString(),
        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
        DriverId = ApplicationManager.Instance.LoggedInUserId,
        DriverName = ApplicationManager.Instance.LoggedInUsername
      };

      ApplicationManager.Instance.Broadcast(new PostEntityMessage<EventEntity>(eventEntity));
    }

    private PictureEntity CreatePictureEntity(ImageFile imageFile)
    {
      var pictureEntity = new PictureEntity
      {
        Filename = $"{RouteItem.CustomerSiteName}{DateTime.Now.Ticks}",
        ImageContent = imageFile.Content,
        PictureType = PictureTypeEnum.EventPicture,
        OwnerId = RouteItem.WorkItemId,
        OwnerTypeName = RouteItem.GetType().Name
      };

      return pictureEntity;
    }

  }
}
