/*
 * Base for the vehicle check wizard pages: each context property forwards to DataContext, which is
 * the hosting Activity cast to IVehicleCheckContext. A page can only read the check, route, user
 * or settings while it is attached to an activity that implements that interface. CancelCheck and
 * SubmitCheck are plain settable actions.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    public abstract class VehicleCheckFragmentPage : WizardPagerPage, IVehicleCheckContext
    {
        protected VehicleCheckFragmentPage() { }
        protected VehicleCheckFragmentPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Action CancelCheck { get; set; }
        public Action SubmitCheck { get; set; }
        public VehicleCheckEntity VehicleCheck { get { return DataContext.VehicleCheck; } }
        public RouteEntity Route { get { return DataContext.Route; } }
        public SysUserEntity LoggedInUser { get { return DataContext.LoggedInUser; } }
        public bool PassFailOptionsOnVehicleSafetyChecksEnabled { get { return DataContext.PassFailOptionsOnVehicleSafetyChecksEnabled; } }
        public bool AllowDriverTimeEdit { get { return DataContext.AllowDriverTimeEdit; } }
        
        /// <summary>
        /// The cast gives null when there is no Activity and throws when the Activity does not
        /// implement IVehicleCheckContext.
        /// </summary>
        protected IVehicleCheckContext DataContext { get { return (IVehicleCheckContext)(Activity); } }

        /// <summary>
        /// Wraps WizardPagerPage.NewInstance and casts the result back with as.
        /// </summary>
        protected static VehicleCheckFragmentPage NewInstance(VehicleCheckFragmentPage fragment)
        {
            return WizardPagerPage.NewInstance(fragment) as VehicleCheckFragmentPage;
        }
    }
}
