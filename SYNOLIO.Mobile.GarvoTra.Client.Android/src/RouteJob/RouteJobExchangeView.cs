/*
 * Route-job view for exchange jobs, where one container is delivered and another removed.
 * Delivered values go to the DropPage at pager index 1 and removed values to the RemovalPage at
 * index 2 of the exchange fragment, each through RunOnUiThread. Delivered and removed
 * serial-number validity are kept as two separate flags, each with its own parameterless change
 * callback, so the two sides never overwrite each other's state.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobExchangeView : RouteJobView, IRouteJobExchangeView, IRouteJobRemovalContext, IRouteJobDropContext
    {
        /// <summary>
        /// Null when the details fragment is not a RouteJobExchangeFragment, in which case every
        /// setter below does nothing.
        /// </summary>
        protected RouteJobExchangeFragment RouteJobExchangeFragment => DetailsFragment as RouteJobExchangeFragment;

        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobExchangeFragment();
        }

        /// <summary>
        /// Assignable callbacks required by the removal and drop contexts; of these, the shown code
        /// raises only the two serial-number validation callbacks, always with ?. so an unset one
        /// is skipped.
        /// </summary>
        public Action<string> RemovedTagChanged { get; set; }
        public Action<string> RemovedSerialNumberChanged { get; set; }
        public Action RemovedSerialNumberValidationChanged { get; set; }
        public Action<string> RemovedContainerNotesChanged { get; set; }
        public Action<string> DeliveredTagChanged { get; set; }
        public Action<string> DeliveredSerialNumberChanged { get; set; }
        public Action DeliveredSerialNumberValidationChanged { get; set; }
        public Action<string> DeliveredContainerNotesChanged { get; set; }
        public Action<ContainerTypeEntity> DeliveredContainerTypeChanged { get ; set; }
        public Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }
        public Action<TipLocationEntity> InventoryStoreSelected { get ; set; }

        /// <summary>
        /// Both flags start false and stay false until the matching Set…Validation call.
        /// </summary>
        protected bool IsRemovedSerialNumberValid { get; set; }
        protected bool IsDeliveredSerialNumberValid { get; set; }

        public void SetDeliveredTag(string tag)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<DropPage>(1).SetTag(tag); });
        }
        public void SetDeliveredTagHint(string formattedTag)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<DropPage>(1)?.SetTagFormattedHint(formattedTag); });
        }
        public void SetDeliveredSerialNumber(string serialNumber)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<DropPage>(1).SetSerialNo(serialNumber); });
        }
        /// <summary>
        /// Removal-side setters mirror the delivered ones but address pager page 2 and expect a
        /// RemovalPage there.
        /// </summary>
        public void SetRemovedTag(string tag)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<RemovalPage>(2).SetTag(tag); });
        }
        public void SetRemovedTagHint(string formattedTag)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<RemovalPage>(2)?.SetTagFormattedHint(formattedTag); });
        }
        public void SetRemovedSerialNumber(string serialNumber)
        {
            RunOnUiThread(() => { RouteJobExchangeFragment?.GetPagerPage<RemovalPage>(2).SetSerialNo(serialNumber); });
        }
        public bool GetRemovedSerialValidation()
        {
            return IsRemovedSerialNumberValid;
        }
        public void SetRemovedSerialValidation(bool isValid)
        {
            // Stored before notifying, so a handler's GetRemovedSerialValidation call returns the
            // new value.
            IsRemovedSerialNumberValid = isValid;
            RemovedSerialNumberValidationChanged?.Invoke();
        }
        public bool GetDeliveredSerialValidation()
        {
            return IsDeliveredSerialNumberValid;
        }
        public void SetDeliveredSerialValidation(bool isValid)
        {
            IsDeliveredSerialNumberValid = isValid;
            DeliveredSerialNumberValidationChanged?.Invoke();
        }
    }
}
