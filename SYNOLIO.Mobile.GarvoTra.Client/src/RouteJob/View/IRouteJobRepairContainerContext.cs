using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Repair container screen; it mirrors the drop and removal contracts and adds a warranty flag.
    /// </summary>
    public interface IRouteJobRepairContainerContext : IRouteJobContext
    {
        /// <summary>
        /// Called when the view has a new tag entered
        /// </summary>
        Action<string> RepairedTagChanged { get; set; }

        /// <summary>
        /// Called when the view has a new serial number entered
        /// </summary>
        Action<string> RepairedSerialNumberChanged { get; set; }

        /// <summary>
        /// Called when the view has a serial validation change
        /// </summary>
        Action RepairedSerialNumberValidationChanged { get; set; }

        /// <summary>
        /// Called when the view has new container notes entered
        /// </summary>
        Action<string> RepairedContainerNotesChanged { get; set; }

        /// <summary>
        /// Called when the view has changed a container's warrantability
        /// </summary>
        Action<bool> WarrantyChanged { get; set; }

        /// <summary>
        /// Sets the raw removed tag
        /// </summary>
        /// <param name="tag"></param>
        void SetRepairedTag(string tag);

        /// <summary>
        /// Sets the formatted hint for removed tag if the input field is visible
        /// </summary>
        /// <param name="formattedTag"></param>
        void SetRepairedTagHint(string formattedTag);

        /// <summary>
        /// Sets the removed serial number if the input field is visible
        /// </summary>
        /// <param name="serialNumber"></param>
        void SetRepairedSerialNumber(string serialNumber);

        /// <summary>
        /// Sets the warning text and visibility of it's wrapper based on if the serial number is valid
        /// </summary>
        /// <param name="isValid"></param>
        void SetRepairedSerialValidation(bool isValid);

        /// <summary>
        /// Gets the boolean indicator of warning text visibility of the serial number field wrapper
        /// </summary>
        /// <returns></returns>
        bool GetRepairedSerialValidation();
    }
}
