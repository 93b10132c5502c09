/*
 * Drives the repair route job screen and acts as the context for its part list and the consumable
 * edit dialog. SetParts stores the caller's list by reference, and GetParts returns it, or null
 * before the first SetParts. Selecting a part opens EditConsumableDialog with this view as its
 * context. Tag, hint and serial number updates are posted to the UI thread and written to the
 * repair fragment's container page, and they do nothing if that fragment or page is absent. The
 * serial validation flag is stored locally, and RepairedSerialNumberValidationChanged is raised
 * after each change.
 */
using AndroidX.AppCompat.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using GarvoTra.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobRepairView : RouteJobView, IRouteJobRepairView, IRouteJobRepairPartContext, IRouteJobRepairContainerContext, IEditConsumableContext
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy.
        /// </summary>
        private List<IConsumable> parts { get; set; }
        
        public void PartSelected(IConsumable part)
        {
            // This view is passed as the IEditConsumableContext of the new dialog.
            var dialog = EditConsumableDialog.NewInstance(this, part);
            dialog.Show(SupportFragmentManager, "EditConsumable");
        }

        /// <summary>
        /// Null when DetailsFragment is not a RouteJobRepairFragment.
        /// </summary>
        protected RouteJobRepairFragment RouteJobRepairFragment => DetailsFragment as RouteJobRepairFragment;

        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobRepairFragment();
        }

        public Action<string> RepairedTagChanged { get; set; }
        public Action<string> RepairedSerialNumberChanged { get; set; }
        public Action RepairedSerialNumberValidationChanged { get; set; }
        public Action<string> RepairedContainerNotesChanged { get; set; }

        public Action<bool> WarrantyChanged { get; set; }
        public Action<int, decimal?> UpdateConsumable { get; set; }

        protected bool IsRepairedSerialNumberValid { get; set; }

        public void SetParts(List<IConsumable> parts)
        {
            this.parts = parts;
        }

        public List<IConsumable> GetParts()
        {
            return this.parts;
        }

        public void SetRepairedTag(string tag)
        {
            // The container page is looked up again on each call, so the update lands on whatever
            // page exists when the UI thread runs it.
            this.RunOnUiThread(() => { RouteJobRepairFragment?.GetPagerPage<RepairPage>((int)RepairPage.IndexValue.CONTAINER)?.SetTag(tag); });
        }

        public void SetRepairedTagHint(string formattedTag)
        {
            this.RunOnUiThread(() => { RouteJobRepairFragment?.GetPagerPage<RepairPage>((int)RepairPage.IndexValue.CONTAINER)?.SetTagFormattedHint(formattedTag); });
        }

        public void SetRepairedSerialNumber(string serialNumber)
        {
            this.RunOnUiThread(() => { RouteJobRepairFragment?.GetPagerPage<RepairPage>((int)RepairPage.IndexValue.CONTAINER)?.SetSerialNo(serialNumber); });
        }

        public bool GetRepairedSerialValidation() => IsRepairedSerialNumberValid;

        public void SetRepairedSerialValidation(bool isValid)
        {
            // The flag is set before the callback, so listeners read the updated value.
            IsRepairedSerialNumberValid = isValid;
            RepairedSerialNumberValidationChanged?.Invoke();
        }
    }
}
