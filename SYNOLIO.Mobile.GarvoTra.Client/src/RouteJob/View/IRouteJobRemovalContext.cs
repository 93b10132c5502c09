using System;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Removal job screen; it mirrors the drop contract but for the removed container.
    /// </summary>
    public interface IRouteJobRemovalContext : IRouteJobContext
    {
        /// <summary>
        /// Called when the view has a new tag entered
        /// </summary>
        Action<string> RemovedTagChanged { get; set; }

        /// <summary>
        /// Called when the view has a new serial number entered
        /// </summary>
        Action<string> RemovedSerialNumberChanged { get; set; }

        /// <summary>
        /// Called when the view has a serial validation change
        /// </summary>
        Action RemovedSerialNumberValidationChanged { get; set; }

        /// <summary>
        /// Called when the view has new container notes entered
        /// </summary>
        Action<string> RemovedContainerNotesChanged { get; set; }

        /// <summary>
        /// Called when the view has a new container type selected
        /// </summary>
        Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }

        /// <summary>
        /// Sets the raw removed tag
        /// </summary>
        /// <param name="tag"></param>
        void SetRemovedTag(string tag);

        /// <summary>
        /// Sets the formatted hint for removed tag if the input field is visible
        /// </summary>
        /// <param name="formattedTag"></param>
        void SetRemovedTagHint(string formattedTag);

        /// <summary>
        /// Sets the removed serial number if the input field is visible
        /// </summary>
        /// <param name="serialNumber"></param>
        void SetRemovedSerialNumber(string serialNumber);

        /// <summary>
        /// Sets the warning text and visibility of it's wrapper based on if the serial number is valid
        /// </summary>
        /// <param name="isValid"></param>
        void SetRemovedSerialValidation(bool isValid);

        /// <summary>
        /// Gets the boolean indicator of warning text visibility of the serial number field wrapper
        /// </summary>
        /// <returns></returns>
        bool GetRemovedSerialValidation();
    }
}
