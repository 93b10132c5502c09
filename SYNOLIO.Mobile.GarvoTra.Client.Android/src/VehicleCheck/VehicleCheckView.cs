/*
 * Vehicle check activity that acts as the passive view of a controller. The controller pushes
 * state in through the Set methods and assigns the Action and Func delegates, which the buttons,
 * pager, odometer dialog and safety check rows invoke. The same activity is the context of the
 * wizard pages, which read the check, route, user, crew and pick list through its getters and
 * properties. InitializeChildViews reads the flags and route once to choose the pages, so those
 * Set calls must come before it; later changes do not rebuild the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Vehicle check wizard: the pages are built by InitializeChildViews from the flags the
    /// controller sets, and read and write the check through this activity as their data context.
    /// </summary>
    public class VehicleCheckView : MobileActionBarActivity, IVehicleCheckView, IVehicleCheckContext, IVehicleCheckCrewContext,
        IVehicleCheckSignatureContext, OdometerDialog.IOdometerDialogContext, View.IOnClickListener
    {
        private VehicleCheckEntity vehicleCheck;
        private CollectionRouteEntity route;
        private SysUserEntity loggedInUser;
        /// <summary>
        /// Null until SetCrewAvailable is called, and GetCrewAvailable returns it as stored.
        /// </summary>
        private List<SysUserEntity> crewAvailable;
        /// <summary>
        /// Gates DoBack: while false, the back key and the up arrow do nothing.
        /// </summary>
        private bool isBackEnabled;
        private bool showCrewMembersOnVehicleCheck;
        private bool isShiftCaptureEnabled;
        private bool isRouteStartDialogEnabled;
        private bool isDigitalContainerPickListEnabled;
        private bool hasContainersToLoad;
        /// <summary>
        /// Never null, because SetPhotos replaces a null list with an empty one; only its count is
        /// shown here.
        /// </summary>
        private IList<ImageFile> photos = new List<ImageFile>();
        /// <summary>
        /// Never null for the same reason; passed to the pick list page when it exists and returned
        /// by GetContainerPickListItems.
        /// </summary>
        private IList<ContainerPickListItem> containerPickListItems = new List<ContainerPickListItem>();
        /// <summary>
        /// The pages in pager order; the same list is given to the pager adapter, so PageSelected
        /// positions index into it.
        /// </summary>
        private readonly List<VehicleCheckFragmentPage> pages = new List<VehicleCheckFragmentPage>();

        /// <summary>
        /// Assigned by the controller; wherever this class invokes one, an unassigned delegate is
        /// skipped, except that submit lets a missing ValidateSafetyCheckAndSignature through.
        /// </summary>
        public Action SubmitCheck { get; set; }
        public Action CancelCheck { get; set; }
        public Action CaptureSignature { get; set; }
        public Action TakePhoto { get; set; }
        public Action<ImageFile> DeletePhoto { get; set; }
        public Action<bool> DisplayPhotos { get; set; }
        public Action<int> ClickSafetyCheckPassButton { get; set; }
        public Action<int> ClickSafetyCheckFailButton { get; set; }
        public Action<int> OdometerValueChanged { get; set; }
        public Func<bool> ValidateSafetyCheck { get; set; }
        public Func<bool> ValidateSafetyCheckAndSignature { get; set; }
        public Func<bool> ValidateSignature { get; set; }

        public VehicleCheckEntity VehicleCheck => vehicleCheck;
        /// <summary>
        /// Returns the stored collection route typed as RouteEntity.
        /// </summary>
        public RouteEntity Route => route;
        public SysUserEntity LoggedInUser => loggedInUser;
        public bool PassFailOptionsOnVehicleSafetyChecksEnabled { get; private set; }
        public bool AllowDriverTimeEdit { get; private set; }

        /// <summary>
        /// Looked up on every use, so it is null before SetContentView, and each access searches
        /// the view tree again.
        /// </summary>
        private WizardPager Pager => FindViewById<WizardPager>(Resource.Id.vehicle_check_pager);

        protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.vehicle_check_view);

            FindViewById<Button>(Resource.Id.vehicle_check_back).Click += (s, e) => Pager.Back();
            FindViewById<Button>(Resource.Id.vehicle_check_next).Click += (s, e) => Pager.Next();
            FindViewById<Button>(Resource.Id.vehicle_check_take_photo).Click += (s, e) => TakePhoto?.Invoke();
            // The photo controls belong only to the safety checks page, so each page change
            // reports whether that page is the one now shown.
            Pager.PageSelected += (s, e) => DisplayPhotos?.Invoke(pages[e.Position] is VehicleCheckSafetyChecksAndSignatureFragment);
            FindViewById<Button>(Resource.Id.vehicle_check_submit).Click += (s, e) =>
            {
                // A missing validator counts as passing; when it returns false, nothing is
                // submitted.
                if (ValidateSafetyCheckAndSignature == null || ValidateSafetyCheckAndSignature())
                {
                    SubmitCheck?.Invoke();
                }
            };

            // The back key is routed to DoBack instead of closing the activity, so leaving depends
            // on isBackEnabled.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action bar's up arrow is handled the same way as the back key.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                DoBack();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void DoBack()
        {
            // Leaving the check cancels it, and only when the controller allows going back.
            if (isBackEnabled)
            {
                CancelCheck?.Invoke();
            }
        }

        public void OnClick(View v)
        {
            // The safety check rows tag both buttons with the check's id.
            int safetyCheckId = (int)v.GetTag(Resource.Id.tag_position);
            // Any view other than the pass button counts as a fail, so only the two row buttons
            // may use this listener.
            if (v.Id == Resource.Id.imgbtn_check_pass)
            {
                ClickSafetyCheckPassButton?.Invoke(safetyCheckId);
            }
            else
            {
                ClickSafetyCheckFailButton?.Invoke(safetyCheckId);
            }
        }

        public void ConfirmOdometerValue(int odometerValue)
        {
            // The mileage label is not changed here; SetOdometerValue does that when the
            // controller calls it.
            OdometerValueChanged?.Invoke(odometerValue);
        }

        public void SetVehicleCheck(VehicleCheckEntity newVehicleCheck)
        {
            vehicleCheck = newVehicleCheck;
        }

        public VehicleCheckEntity GetVehicleCheck()
        {
            return vehicleCheck;
        }

        public void SetRoute(CollectionRouteEntity route)
        {
            this.route = route;
        }

        public void SetLoggedInUser(SysUserEntity loggedInUser)
        {
            this.loggedInUser = loggedInUser;
        }

        public void SetBackEnabled(bool isBackEnabled)
        {
            this.isBackEnabled = isBackEnabled;
            // The flag changes at once, while the up arrow's visibility is posted to the UI
            // thread.
            RunOnUiThread(() => SupportActionBar?.SetDisplayHomeAsUpEnabled(isBackEnabled));
        }

        public void SetCrewAvailable(List<SysUserEntity> crewAvailable)
        {
            this.crewAvailable = crewAvailable;
        }

        public IList<SysUserEntity> GetCrewAvailable()
        {
            return crewAvailable;
        }

        public void SetShowCrewMembersOnVehicleCheck(bool showCrewMembersOnVehicleCheck)
        {
            this.showCrewMembersOnVehicleCheck = showCrewMembersOnVehicleCheck;
        }

        public bool ShowCrewMembersOnVehicleCheck()
        {
            return showCrewMembersOnVehicleCheck;
        }

        public void SetDisplayPhotos(bool displayPhotos)
        {
            RunOnUiThread(() =>
            {
                // The photo button and the photo count are shown and hidden together.
                var visibility = displayPhotos ? ViewStates.Visible : ViewStates.Gone;
                FindViewById<Button>(Resource.Id.vehicle_check_take_photo).Visibility = visibility;
                FindViewById<TextView>(Resource.Id.vehicle_check_photo_count).Visibility = visibility;
            });
        }

        public void SetPhotos(IList<ImageFile> images, SetPhotoRequestType setPhotoRequestType)
        {
            // A null list is stored as empty, so the count shows 0.
            photos = images ?? new List<ImageFile>();
            RunOnUiThread(() => FindViewById<TextView>(Resource.Id.vehicle_check_photo_count).Text = photos.Count.ToString());
        }

        public void SetIsShiftCaptureEnabled(bool isShiftCaptureEnabled)
        {
            this.isShiftCaptureEnabled = isShiftCaptureEnabled;
        }

        public void SetRouteStartDialogEnabled(bool isRouteStartDialogEnabled)
        {
            this.isRouteStartDialogEnabled = isRouteStartDialogEnabled;
        }

        public void SetPassFailOptionsOnVehicleSafetyChecksEnabled(bool enablePassFailOptionsOnVehicleSafetyChecks)
        {
            PassFailOptionsOnVehicleSafetyChecksEnabled = enablePassFailOptionsOnVehicleSafetyChecks;
        }

        public void SetAllowDriverTimeEdit(bool allowDriverTimeEdit)
        {
            AllowDriverTimeEdit = allowDriverTimeEdit;
        }

        public void SetIsDigitalContainerPickListEnabled(bool isDigitalContainerPickListEnabled)
        {
            this.isDigitalContainerPickListEnabled = isDigitalContainerPickListEnabled;
        }

        public void SetHasContainersToLoad(bool hasContainersToLoad)
        {
            this.hasContainersToLoad = hasContainersToLoad;
        }

        public void SetContainerPickListItems(IList<ContainerPickListItem> containerPickListItems)
        {
            this.containerPickListItems = containerPickListItems ?? new List<ContainerPickListItem>();
            // Only the first pick list page, if one was built, is told at once; the stored list
            // stays available through GetContainerPickListItems either way.
            pages.OfType<VehicleCheckContainerPickListFragment>().FirstOrDefault()?.SetItems(this.containerPickListItems);
        }

        public IList<ContainerPickListItem> GetContainerPickListItems()
        {
            return containerPickListItems;
        }

        public void SetOdometerValue(int odometerData)
        {
            RunOnUiThread(() =>
            {
                var mileageView = FindViewById<TextView>(Resource.Id.vehicle_vehicle_check_general_mileage);
                // The label may not be in the view tree yet, and then the value is not shown.
                if (mileageView != null)
                {
                    mileageView.Text = odometerData.ToString();
                }
            });
        }

        public void RefreshSignature()
        {
            // Both refreshes reach only the first safety checks page, and do nothing before
            // InitializeChildViews has built it.
            pages.OfType<VehicleCheckSafetyChecksAndSignatureFragment>().FirstOrDefault()?.RefreshSignature();
        }

        public void RefreshSafetyCheck()
        {
            pages.OfType<VehicleCheckSafetyChecksAndSignatureFragment>().FirstOrDefault()?.RefreshCheck();
        }

        /// <summary>
        /// Start checks show the start shift and start route pages, other checks the end pages;
        /// each only when the controller enabled it. The pick list page is added only when there
        /// are containers to load.
        /// </summary>
        public void InitializeChildViews()
        {
            RunOnUiThread(() =>
            {
                // The controller calls this on every activation; a new adapter would reopen the
                // first page with fresh fragments, losing the place and the pages' state.
                if (Pager.Adapter != null)
                {
                    return;
                }

                // A null check counts as not a start check, so the end pages are chosen.
                bool isStartCheck = vehicleCheck?.CheckType == VehicleCheckEntity.VehicleCheckType.StartOfShift;

                // Because of the early return above, this rebuild runs only until an adapter has
                // been set.
                pages.Clear();
                if (isShiftCaptureEnabled)
                {
                    pages.Add(isStartCheck ? VehicleCheckStartShiftFragment.NewInstance() : VehicleCheckEndShiftFragment.NewInstance());
                }

                // The route pages also need a route to be set.
                if (isRouteStartDialogEnabled && route != null)
                {
                    pages.Add(isStartCheck ? VehicleCheckStartRouteFragment.NewInstance() : VehicleCheckEndRouteFragment.NewInstance());
                }

                // These two pages are added on every build, so the wizard has at least two pages.
                pages.Add(VehicleCheckGeneralAndCrewFragment.NewInstance());
                pages.Add(VehicleCheckSafetyChecksAndSignatureFragment.NewInstance());

                if (isDigitalContainerPickListEnabled && hasContainersToLoad)
                {
                    pages.Add(VehicleCheckContainerPickListFragment.NewInstance());
                }

                // E.g. a start check with shift capture, the route dialog and a route, and the
                // pick list with containers to load, gives five pages: start shift, start route,
                // general, safety checks, pick list; with every flag off only the two fixed pages
                // remain.
                Pager.Adapter = new VehicleCheckPagerAdapter(this, pages, SupportFragmentManager);
            });
        }

        /// <summary>
        /// Left empty, so status messages sent through the base class show nothing on this screen.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }
    }
}
