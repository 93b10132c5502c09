using SYNOLIO.Mobile.Client.Configuration;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Device configuration; the properties with setters can be changed at runtime.
    /// </summary>
    public interface IMobileConfiguration : IConfigurationCollection
    {
        bool IsSchedulesEnabled { get; }

        bool CollectionSchedulesByVehicle { get; }

        bool IsHighQualityImageCaptureEnabled { get; }

        bool ContainerTypeServiceTypeFiltersEnabled { get; }

        bool AutoReloadLastKnownRoute { get; }

        /// <summary>
        /// Camera selected first.
        /// </summary>
        GarvoTraConfigurationCollection.CameraEnum DefaultCamera { get; }

        /// <summary>
        /// Determines if the client navigation option is enabled
        /// </summary>
        bool EnableNavigation { get; }
        /// <summary>
        /// Same meaning as in ICollectionRouteConfiguration but writable here.
        /// </summary>
        bool CollectionRouteConstantlySyncronizeRouteVisits { get; set; }
        /// <summary>
        /// When true, FixedMountVehicle names the vehicle in use.
        /// </summary>
        bool IsFixedMountDevice { get; set; }
        /// <summary>
        /// The vehicle selected when the application host is a fixed mount vehicle
        /// </summary>
        string FixedMountVehicle { get; set; }

        /// <summary>
        /// Ratio used to throttle map updates.
        /// </summary>
        int MapUpdateRatio { get; set; }

        /// <summary>
        /// False means metric units are displayed.
        /// </summary>
        bool IsUnitsDisplayedAsImperial { get; set; }

        /// <summary>
        /// Displayed on the Flexible Pre Priced Dialog and Add Combination Dialog
        /// </summary>
        TimeSpan DisposalTripEventDefaultTimeSpan { get; set; }
    }
}
