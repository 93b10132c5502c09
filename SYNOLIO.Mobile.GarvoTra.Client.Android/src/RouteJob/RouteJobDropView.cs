/*
 * Route-job view for drop jobs that pushes delivered-container values into the DropPage at pager
 * index 1 of the drop fragment, and keeps whether the delivered serial number is valid. Setters
 * move onto the UI thread before touching the page. Validity is stored locally and announced
 * through a parameterless callback, so a listener reads the new state with
 * GetDeliveredSerialValidation.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobDropView : RouteJobView, IRouteJobDropView, IRouteJobDropContext
    {
        /// <summary>
        /// The as cast gives null when the details fragment is some other type or not yet created,
        /// and the ?. in each setter then skips the update.
        /// </summary>
        protected RouteJobDropFragment RouteJobDropFragment => DetailsFragment as RouteJobDropFragment;

        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobDropFragment();
        }

        public Action<string> DeliveredTagChanged { get; set; }
        public Action<string> DeliveredSerialNumberChanged { get; set; }
        public Action DeliveredSerialNumberValidationChanged { get ; set; }
        public Action<string> DeliveredContainerNotesChanged { get; set; }
        public Action<ContainerTypeEntity> DeliveredContainerTypeChanged { get; set; }

        protected bool IsDeliveredSerialNumberValid { get; set; }

        public void SetDeliveredTag(string tag)
        {
            RunOnUiThread(() => { RouteJobDropFragment?.GetPagerPage<DropPage>(1).SetTag(tag); });
        }
        public void SetDeliveredTagHint(string formattedTag)
        {
            RunOnUiThread(() => { RouteJobDropFragment?.GetPagerPage<DropPage>(1)?.SetTagFormattedHint(formattedTag); });
        }
        public void SetDeliveredSerialNumber(string serialNumber)
        {
            RunOnUiThread(() => { RouteJobDropFragment?.GetPagerPage<DropPage>(1).SetSerialNo(serialNumber); });
        }
        public bool GetDeliveredSerialValidation()
        {
            return IsDeliveredSerialNumberValid;
        }
        public void SetDeliveredSerialValidation(bool isValid)
        {
            IsDeliveredSerialNumberValid = isValid;
            // The flag is written before the callback fires, so a handler that calls
            // GetDeliveredSerialValidation already sees isValid.
            DeliveredSerialNumberValidationChanged?.Invoke();
        }
    }
}
