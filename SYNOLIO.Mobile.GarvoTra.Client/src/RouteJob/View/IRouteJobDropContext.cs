using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Drop job screen; the delivered container is identified by tag or by serial number.
    /// </summary>
    public interface IRouteJobDropContext : IRouteJobContext
    {
        /// <summary>
        /// Called when the view has a new tag entered
        /// </summary>
        Action<string> DeliveredTagChanged { get; set; }

        /// <summary>
        /// Called when the view has a new serial number entered
        /// </summary>
        Action<string> DeliveredSerialNumberChanged { get; set; }

        /// <summary>
        /// Called when the view has a serial validation change
        /// </summary>
        Action DeliveredSerialNumberValidationChanged { get; set; }

        /// <summary>
        /// Called when the view has new container notes entered
        /// </summary>
        Action<string> DeliveredContainerNotesChanged { get; set; }

        /// <summary>
        /// Called when the view has a new container type selected
        /// </summary>
        Action<ContainerTypeEntity> DeliveredContainerTypeChanged { get; set; }

        /// <summary>
        /// Sets the raw delivered tag
        /// </summary>
        /// <param name="tag"></param>
        void SetDeliveredTag(string tag);

        /// <summary>
        /// Sets the formatted hint for delivered tag if the input field is visible
        /// </summary>
        /// <param name="formattedTag"></param>
        void SetDeliveredTagHint(string formattedTag);

        /// <summary>
        /// Sets the delivered serial number if the input field is visible
        /// </summary>
        /// <param name="serialNumber"></param>
        void SetDeliveredSerialNumber(string serialNumber);

        /// <summary>
        /// Sets the warning text and visibility of it's wrapper based on if the serial number is valid
        /// </summary>
        /// <param name="isValid"></param>
        void SetDeliveredSerialValidation(bool isValid);

        /// <summary>
        /// Gets the boolean indicator of warning text visibility of the serial number field wrapper
        /// </summary>
        /// <returns></returns>
        bool GetDeliveredSerialValidation();
    }
}
