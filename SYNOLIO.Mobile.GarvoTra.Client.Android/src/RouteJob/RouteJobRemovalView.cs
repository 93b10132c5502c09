/*
 * Drives the removal route job screen. Tag, tag hint and serial number updates are posted to the
 * UI thread and written to the container page of the removal fragment's pager. If the fragment is
 * not a RouteJobRemovalFragment, or the page is missing, the ?. chain makes the update do nothing.
 * The serial validation result is kept in a local flag that is readable through
 * GetRemovedSerialValidation, and each change raises RemovedSerialNumberValidationChanged.
 */
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using GarvoTra.Client;
using Android.App;
using Android.Graphics;
using ZXing;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobRemovalView : RouteJobView, IRouteJobRemovalView, IRouteJobRemovalContext
    {
        /// <summary>
        /// The as cast yields null when DetailsFragment is unset or of another type.
        /// </summary>
        protected RouteJobRemovalFragment RouteJobRemovalFragment => DetailsFragment as RouteJobRemovalFragment;

        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobRemovalFragment();
        }

        public System.Action<string> RemovedTagChanged { get; set; }
        public System.Action<string> RemovedSerialNumberChanged { get; set; }
        public System.Action RemovedSerialNumberValidationChanged { get; set; }
        public System.Action<string> RemovedContainerNotesChanged { get; set; }
        public System.Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }

        protected bool IsRemovedSerialNumberValid { get; set; }

        public void SetRemovedTag(string tag)
        {
            // RunOnUiThread lets callers on any thread update the view, and the page is looked up
            // again on each call.
            RunOnUiThread(() => { RouteJobRemovalFragment?.GetPagerPage<RemovalPage>((int)RemovalPage.IndexValue.CONTAINER)?.SetTag(tag); });
        }

        public void SetRemovedTagHint(string formattedTag)
        {
            RunOnUiThread(() => { RouteJobRemovalFragment?.GetPagerPage<RemovalPage>((int)RemovalPage.IndexValue.CONTAINER)?.SetTagFormattedHint(formattedTag); });
        }

        public void SetRemovedSerialNumber(string serialNumber)
        {
            RunOnUiThread(() => { RouteJobRemovalFragment?.GetPagerPage<RemovalPage>((int)RemovalPage.IndexValue.CONTAINER)?.SetSerialNo(serialNumber); });
        }

        public bool GetRemovedSerialValidation() => IsRemovedSerialNumberValid;

        /// <summary>
        /// The flag is stored before the callback, so a listener reading GetRemovedSerialValidation
        /// sees the new value.
        /// </summary>
        public void SetRemovedSerialValidation(bool isValid)
        {
            IsRemovedSerialNumberValid = isValid;
            RemovedSerialNumberValidationChanged?.Invoke();
        }
    }
}
