/*
 * Sets whether a container row's serial number and tag id layouts are visible, based on the
 * identification type.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    /// <summary>
    /// Applies serial-number and tag-id field visibility for a container row, driven by
    /// the container type's identification type.
    /// </summary>
    static internal class ContainerIdentificationVisibilityHelper
    {
        public static void Apply(ItemViewHolder holder, ContainerTypeIdentificationType identificationType)
        {
            // A type turns on at most one of the two flags; any value other than the four listed
            // gives false for both, and ToVisibility maps each flag onto its layout.
            bool showSerial = identificationType == ContainerTypeIdentificationType.SerialNumber
                           || identificationType == ContainerTypeIdentificationType.SerialNumberMandatory;
            bool showTagId = identificationType == ContainerTypeIdentificationType.TagId
                          || identificationType == ContainerTypeIdentificationType.TagIdMandatory;
            holder.TagLayout.Visibility = showTagId.ToVisibility();
            holder.SerialLayout.Visibility = showSerial.ToVisibility();
        }
    }
}
