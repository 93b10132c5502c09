using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Client.WebApi;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Configuration settings for the SYNOLIO test bed.
    /// </summary>
    public class GarvoTraConfigurationCollection : IWindowsConfigurationCollection, IConfigurationCollection, WebApiClientUpdateManager.IConfigurationCollection, IMobileConfiguration, IBluetoothConfiguration, ICollectionRouteConfiguration
    {
        /// <summary>
        /// the minimum polling period we will allow
        /// </summary>
        private const int MINIMUM_POLLING_PERIOD = 30000;
        /// <summary>
        /// The static instance of configuration collection.
        /// </summary>
        private static GarvoTraConfigurationCollection _instance;
        /// <summary>
        /// The application name.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the Log file path.
        /// </summary>
        /// <value>
        /// The Log file path.
        /// </value>
        public string LogFilePath { get; set; }

        #region SYNOLIO.Mobile.Client.Configuration.IConfigurationCollection implementation

        /// <inheritdoc cref="IConfigurationCollection"/>.
        public string ServerAddress { get; set; }

        /// <summary>
        /// The maximum number of login attempts.
        /// </summary>
        public int MaxLoginAttempts { get; set; }
        /// <summary>
        /// Default number of hours before search result expires and removed from the cached
        /// </summary>
        /// <remarks>
        /// If the user doesn't use the result, it can hang around for a long time.
        /// </remarks>
        public int AdhocSearchResultTimeoutHours { get; set; }

        /// <summary>
        /// Default number of results per valid cached result
        /// </summary>
        /// <remarks>
        /// IF the number of results is larger eg. 1000, the higher the memory.
        /// </remarks>
        public int AdhocSearchResultMaxResults { get; set; }
        
        /// <summary>
        /// Default number of seconds before timed out
        /// </summary>
        /// <remarks>
        /// This is the max wait time for the return results from mobile after 
        /// a search request is performed prior to a timeout exception.
        /// </remarks>
        public int AdhocSearchResponseTimoutSeconds { get; set; }

        /// <summary>
        /// Gets or sets the current authentication token for the user logged in.
        /// </summary>
        /// <value>
        /// The authentication token.
        /// </value>
        public AuthenticationToken AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the login timeout.
        /// </summary>
        /// <value>
        /// The login timeout.
        /// </value>
        public int LoginTimeout { get; set; }


        /// <summary>
        /// Gets or sets the register device timeout.
        /// </summary>
        /// <value>
        /// The register device timeout.
        /// </value>
        public int RegisterDeviceTimeout { get; set; }

        /// <summary>
        /// Gets or sets the entity download timeout.
        /// </summary>
        /// <value>
        /// The entity download timeout.
        /// </value>
        public int EntityDownloadTimeout { get; set; }

        /// <summary>
        /// Gets or sets the entity upload timeout.
        /// </summary>
        /// <value>
        /// The entity upload timeout.
        /// </value>
        public int EntityUploadTimeout { get; set; }

        /// <summary>
        /// Gets or sets the route entity download timeout.
        /// </summary>
        /// <value>
        /// The route entity download timeout.
        /// </value>
        public int RouteEntityDownloadTimeout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [send outbound items individually].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [send outbound items individually]; otherwise, <c>false</c>.
        /// </value>
        public bool SendOutboundItemsIndividually { get; set; }

        /// <summary>
        /// Gets or sets the polling period.
        /// </summary>
        /// <value>
        /// The polling period.
        /// </value>
        public int PollingPeriod
        {
            get {
                // The clamp runs only on assignment. Until the setter is first called, the backing
                // field holds its default, so this getter returns 0 rather than 30000.
                return pollingPeriod;
            }
            // The setter clamps rather than rejects. A value below MINIMUM_POLLING_PERIOD is
            // raised to it, so 10000 is stored as 30000, while 45000 is stored unchanged.
            set {
                if (value < MINIMUM_POLLING_PERIOD)
                {
                    // Zero, negative and every value up to 29999 also end up here. Callers that
                    // read the period back may get a larger value than they assigned.
                    pollingPeriod = MINIMUM_POLLING_PERIOD;
                }
                else {
                    pollingPeriod = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the snooze period.
        /// </summary>
        /// <value>
        /// The snooze period.
        /// </value>
        public int SnoozePeriod { get; set; }

        /// <summary>
        /// Gets or sets the entity send fail resend interval.
        /// </summary>
        /// <value>
        /// The entity send fail resend interval.
        /// </value>
        public int EntitySendFailResendInterval { get; set; }

        /// <summary>
        /// Gets or sets the entity max send fail resend limit.
        /// </summary>
        /// <value>
        /// The entity max send fail resend limit.
        /// </value>
        public int EntitySendFailMaxResendLimit { get; set; }

        #endregion
        /// <summary>
        /// This backing field is written only through the PollingPeriod setter, so any value it
        /// holds after a set is at least MINIMUM_POLLING_PERIOD.
        /// </summary>
        private int pollingPeriod;

        /// <summary>
        /// Map api key / crendentials for routing driving directions - "GoogleMapDirectionsService"
        /// </summary>
        public string MapDirectionsKey { get; set; }

        /// <summary>
        /// Map port for api for routing driving directions - "GoogleMapDirectionsService"
        /// </summary>
        public int MapDebuggingPort { get; set; }
        /// <summary>
        /// Map url - "GoogleMapDirectionsService"
        /// </summary>
        public string MapHostUrl { get; set; }
        public int InitialZoom { get; set; }
        public string DefaultCentre { get; set; }
        public TimeSpan NightModeStart { get; set; }
        public TimeSpan NightModeEnd { get; set; }

        /// <summary>
        /// These event durations default to TimeSpan.Zero until assigned, because the constructor
        /// leaves them untouched.
        /// </summary>
        public TimeSpan DisposalTripEventDefaultTimeSpan { get; set; }

        public TimeSpan MiscEventDefaultTimeSpan { get; set; }

        public TimeSpan RefuelEventDefaultTimeSpan { get; set; }

        public TimeSpan RoadBlockageEventDefaultTimeSpan { get; set; }

        public TimeSpan WaitingTimeEventDefaultTimeSpan { get; set; }

        public TimeSpan TravelTimeEventDefaultTimeSpan { get; set; }
        
        /// <summary>
        /// Gets or sets the GPS com port.
        /// </summary>
        /// <value>
        /// The GPS com port.
        /// </value>
        public string GPSComPort { get; set; }

        /// <summary>
        /// Gets or sets the GPS com baud rate.
        /// </summary>
        /// <value>
        /// The GPS com baud rate.
        /// </value>
        public int GPSComBaudRate { get; set; }

        /// <summary>
        /// Gets or sets Type of the GPS com handshake.
        /// </summary>
        /// <value>
        /// The type of the GPS com handshake.
        /// </value>
        /// <remarks>
        /// Cannot store System.IO.Ports.Handshake it using only
        /// properties that can be serialised.
        /// </remarks>
        public int GPSComHandshakeType { get; set; }

        /// <summary>
        /// Gets or sets GPS com type of parity
        /// </summary>
        /// <value>
        /// The GPS com parity.
        /// </value>
        /// <remarks>
        /// Cannot store System.IO.Ports.Parity it using only
        /// properties that can be serialised.
        /// </remarks>
        public int GPSComParity { get; set; }
        /// <summary>
        /// Gets or sets GPS Com stop bits
        /// </summary>
        /// <value>
        /// The GPS com stop bits.
        /// </value>
        /// <remarks>
        /// Cannot store System.IO.Ports.StopBits it using only
        /// properties that can be serialised.
        /// 
        /// Likewise, GPSComNewLine is also not serialisable as a string
        /// </remarks>
        public int GPSComStopBits { get; set; }
        /// <summary>
        /// Gets or sets the GPS COM data bits.
        /// </summary>
        /// <value>
        /// The GPS COM data bits.
        /// </value>
        public int GPSComDataBits { get; set; }

        /// <summary>
        /// Gets or sets whether units are displayed as imperial, otherwise they are metric
        /// </summary>
        public bool IsUnitsDisplayedAsImperial { get; set; }

        /// <summary>
        /// Gets or sets the name of the device the barcode scanner is using
        /// then it uses a Bluetooth connection and requires a selection by the
        /// user.
        /// </summary>
        /// <value>
        /// The name of the bluetooth barcode device.
        /// </value>
        public string BluetoothBarcodeDevice { get; set; }

        /// <summary>
        /// Gets or sets whether the barcode scanning is enabled or not.
        /// </summary>
        /// <value>
        /// When enabled, any value scanned is considered to be a request to
        /// locate a bale that has been scanned. It will find the bale and provide
        /// choices to the user in either editing the detail on the item or printing
        /// the bale's details.
        /// When disabled, barcodes are not url encoding and are treated as regular
        /// text and inserted into text boxes as if typed directly by the user.
        ///
        /// If the device is connected, only the disconnect button on the settings
        /// screen is functional until this box is checked.
        /// </value>
        public bool BluetoothBarcodeDeviceEnabled { get; set; }

        /// <summary>
        /// Gets or sets the name of the bluetooth printer device.
        /// </summary>
        /// <value>
        /// The name of the bluetooth printer device.
        /// </value>
        public string BluetoothPrinterDevice { get; set; }

        /// <summary>
        /// A cache of printer device address mappings.
        /// </summary>
        /// <value>
        /// As printers can be removed/connected v fast, it helps disconnection devices by
        /// retaining a named mapping.
        /// </value>
        public string BluetoothPrinterDeviceAddress { get; set; }

        /// <summary>
        /// Gets or sets whether the bale scanner view is visible after connection
        /// </summary>
        /// <value>
        /// When enabled, bale scanner view will open after connection
        /// if bluetooth scanning is enabled, otherwise no bale scanner
        /// will appear after connection.
        /// </value>
        public bool IsBaleScannerVisible { get; set; }

        /// <summary>
        /// Gets or sets whether the flashlight is on /off after connection
        /// </summary>
        /// <value>
        /// When enabled, bale scanner flashlight will be switch to ON 
        /// after connection
        /// when disabled, flashlight will be off
        /// </value>
        public bool IsBaleScannerFlashLightOn { get; set; }


       // when is true, if user passed a bale, it will automatically trigger waste transfer event
       // when is false, user needs to manually added in routes screen
        public bool IsRouteWasteTransferEventTriggered
        { get; set; }

       

        public string UserName { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// Default number of days before sent queue items will be archived or 0 if not applicable
        /// </summary>
        public int DefaultSentQueueArchiveInDays { get; set; }

        /// <summary>
        /// Supported kinds of RFID bluetooth scanner units
        /// </summary>
        public enum BluetoothRFIDDeviceTypes
        {
            /// <summary>
            /// Members take values from 0 in declaration order (SerialOver6000 = 0 through HID =
            /// 3), so inserting or reordering members changes the number behind each name.
            /// </summary>
            SerialOver6000,
            SerialUpTo6000,
            /// <summary>
            /// TSL Rfid units.
            /// </summary>
            TSL,
            HID,
            None,
            Bluetooth,
            ArmRFID
        }
        /// <summary>
        /// Until assigned, this holds 0, which is SerialOver6000, the first member.
        /// </summary>
        public BluetoothRFIDDeviceTypes BluetoothRFIDDeviceType { get; set; }

        /// <summary>
        /// The name of the device the RFID scanner is connected to.
        /// </summary>
        public string BluetoothRFIDDevice { get; set; }

        /// <summary>
        /// track if fixed format to bde standard for rfid/barcode
        /// </summary>
        public bool ChangeFdxToBdeStandard { get; set;  }
        /// <summary>
        /// controller to strip leading 00 when received by barcode/rfid reader
        /// </summary>
        public bool StripLeading00 { get; set; }
        /// <summary>
        /// controller to reverse when received by barcode/rfid reader
        /// </summary>
        public bool ReverseNibbleOrder { get; set; }
        /// <summary>
        /// value to truncate value received by barcode/rfid reader
        /// </summary>
        /// <remarks>
        /// because some data the reader may send a lot of 0s so have to trim the value
        /// </remarks>
        public int TruncateTagToLength { get; set; }
        /// <summary>
        /// track if values received should be convert to decimal before being used as search term
        /// </summary>                
        public bool ConvertTagToDecimal { get; set; }
        public bool ChangeNibbleBitOrder { get; set; }

        /// <summary>
        /// controller to if to activate demo features
        /// </summary>
        public bool IsDemoFeaturesActive { get; set; }

        public bool IsQuickCompleteJobEnabled { get; set; }
        public bool ShowPaymentInfoOnMobile { get; set; }

        public bool IsYardLocationMandatory { get; set; }

        public bool IsMobileDisposalTicketNumberMandatory { get; set; }
        /// <summary>
        /// controller for the location of local stoplist
        /// </summary>
        public string StopListStorageLocation { get; set; }

        /// <summary>
        /// controller to check if application has been fully configured
        /// by user
        /// </summary>
        public bool IsApplicationConfigured { get; set; }
        /// <summary>
        /// Maximum amount of lifts to associate with a given vehicle/geofence
        /// </summary>
        public int MaxGeofenceAllowed { get; set; }
        /// <summary>
        /// Are we logged in as helper also known as process or delegate login?
        /// </summary>
        public bool IsHelperLoginMode { get { return !String.IsNullOrEmpty(HelperLogin_Username); } }

        /// <summary>
        /// The username we used to login with in that case
        /// </summary>
        public string HelperLogin_Username { get; set; }
        /// <summary>
        /// What route did the helper nominate?
        /// </summary>
        public int HelperLogin_RouteId { get; set; }
        /// <summary>
        /// What vehicle did the helper nominate
        /// </summary>
        public int HelperLogin_VehicleId { get; set; }

        /// <summary>
        /// Configuration: InsightGpsMatchingService see GarvoTra.Services.Core\
        /// GpsMatchingService\Interface\InsightGpsMatchingService.cs
        /// </summary>
        public int MaxQuantityGpsMatch { get; set; }
        public int WarnMaxQuantityGpsMatch { get; set; }


        /// <summary>
        /// NotSet is member 0, so DefaultSelectedTab reads NotSet until a value is assigned. Keep
        /// it first so an unassigned setting stays distinguishable from Routes or Schedules.
        /// </summary>
        public enum TabEnum
        {
            NotSet,
            Routes,
            Schedules
        }
        /// <summary>
        /// Controller for the initial tab to select when loading 
        /// the bottom bar
        /// </summary>
        public TabEnum DefaultSelectedTab { get; set; }

        /// <summary>
        ///     Can the user perform the navigation action for active route?
        /// </summary>
        public bool EnableNavigation { get; set; }

        /// <summary>
        ///     Which directions to enable for driving directions from the schedule tile
        /// </summary>
        public bool EnableScheduleDrivingDirections { get; set; }

        /// <summary>
        ///     Which directions to enable for driving directions from the Navigate button
        /// </summary>
        public bool EnableNavigateDrivingDirections { get; set; }

        /// <summary>
        ///     Which directions to enable for driving directions from the Route button
        /// </summary>
        public bool EnableRouteDrivingDirections { get; set; }

        /// <summary>
        ///     The location of the Parcels File to read from
        /// </summary>
        public string ParcelsFile { get; set; }

        /// <summary>
        ///     Can the user see which parcel they are going to?
        /// </summary>
        /// <remarks>
        ///     This is used from either the schedules row or route row to obtain
        ///     what parcel matches that row and then the parcel details are displayed
        ///     This specific setting is controlling the schedule row action.
        /// </remarks>
        public bool EnableScheduleParcels { get; set; }

        /// <summary>
        ///     Can the user see which parcel they are going to?
        /// </summary>
        /// <remarks>
        ///     This is used from either the schedules row or route row to obtain
        ///     what parcel matches that row and then the parcel details are displayed
        ///     This specific setting is controlling the route button.
        /// </remarks>
        public bool EnableNavigateParcels { get; set; }

        /// <summary>
        ///     Can the user see which parcel they are going to?
        /// </summary>
        /// <remarks>
        ///     This is used from either the schedules row or route row to obtain
        ///     what parcel matches that row and then the parcel details are displayed
        ///     This specific setting is controlling the route action from the navigation button.
        /// </remarks>
        public bool EnableRouteParcels { get; set; }

        /// <summary>
        /// Delta coverage
        /// </summary>
        public int ParcelCoverageDistanceMeters { get; set; }
        

        /// <summary>
        /// How often to get the location from the device
        /// </summary>
        public int DeviceLocation_General_UpdateFrequencyInMilliseconds { get; set; }
        

        /// <summary>
        /// Whether to track the speed of the vehicle
        /// </summary>
        public bool DeviceLocation_SpeedTracking_Enabled { get; set; }

        public int DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI { get; set; }

        /// <summary>
        /// How recent does the location need to be before we trust it
        /// </summary>
        public int DeviceLocation_ValidLocationAgeInMilliseconds { get; set; }
      
        
        /// <summary>
        /// Whether to track the vehicle trail
        /// </summary>
        public bool DeviceLocation_VehicleTrail_Enabled { get; set; }

        /// <summary>
        /// How often to save a location as part of the vehicle trail
        /// </summary>
        public int DeviceLocation_VehicleTrail_FrequencyInMilliseconds { get; set; }
        
        
        /// <summary>
        /// How often to process points to see if we need to calculation a route
        /// </summary>
        public int RouteCalculationUpdateFrequency { get; set; }

        /// <summary>
        /// Whether the route segments are stored in 1 file or multiple
        /// </summary>
        /// <remarks>
        /// Single option is beneficial to easily  handle searching through the route segments.
        /// </remarks>
        public bool StoreRouteSegmentsInSingleFile { get; set; }

        /// <summary>
        /// Whether the route's route segments are stored in 1 file or multiple
        /// </summary>
        /// <remarks>
        /// Single option is beneficial to easily  handle searching through the route segments.
        /// </remarks>
        public bool StoreRouteRouteSegmentsInSingleFile { get; set; }

        /// <summary>
        /// Whether the customer site location's segments are stored in 1 file or multiple
        /// </summary>
        /// <remarks>
        /// Single option is beneficial to easily  handle searching through the route segments.
        /// </remarks>
        public bool StoreCustomerSiteLocationsInSingleFile { get; set; }

        /// <summary>
        /// Whether the route visits are stored in 1 file or multiple
        /// </summary>
        /// <remarks>
        /// Single option is beneficial to easily  handle searching through the route segments.
        /// </remarks>
        public bool StoreRouteVisitsInSingleFile { get; set; }

        /// <summary>
        /// The default company outlet id to be used for requests
        /// </summary>
        public int CompanyOutletId { get; set; }
        /// <summary>
        /// The default destination id to be used for geofence requests
        /// </summary>
        public int DestinationId { get; set; }

        /// <summary>
        /// The default MaterialClassId to be used for new requests
        /// </summary>
        public int MaterialClassId { get; set; }

        /// <summary>
        /// The default MaterialId to be used for new requests
        /// </summary>
        public int MaterialId { get; set; }

        /// <summary>
        /// The proximity radius used when searching the address book of customer sites.
        /// </summary>
        public int DefaultAddressBookSearchProximityRadius { get; set; }

        /// <summary>
        /// Controller for whether to enable new orders on Mobile
        /// </summary>
        public bool NewOrderEnabled { get; set; }

        /// <summary>
        /// Controller for whether to enable showing streetsweeping on maps and lists of route visits
        /// </summary>
        public bool StreetSweeepingRouteSegmentsEnabled { get; set; }

        public bool AdditionalJobEnabled { get; set; }
        public bool CollectionRouteVisitAutoCaptureOnReject { get; set; }

        /// <summary>
        /// Configure which camera to display as the default camera used when
        /// the camera screen opens
        /// </summary>
        public CameraEnum DefaultCamera { get; set; }

        /// <summary>
        /// Front is member 0 and is therefore what DefaultCamera holds before any assignment.
        /// Reordering the members changes that default.
        /// </summary>
        public enum CameraEnum
        {
            Front, Back, USB, UsbUvc = USB, Usb = USB
        }

        /// <summary>
        /// Controls whether container type and service type filters are considered when checking if route can start
        /// </summary>
        public bool ContainerTypeServiceTypeFiltersEnabled { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsUnScheduledMaterialServiceContainerTypes (serviceTypes = 46) 
        /// </summary>
        public bool DownloadIsUnScheduledMaterialServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsMaterialOutServiceContainerTypes (serviceTypes = 45)
        /// </summary>
        public bool DownloadIsMaterialOutServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsCollectionServiceContainerTypes (	serviceTypes = 35) 
        /// </summary>
        public bool DownloadIsCollectionServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsScheduledServiceContainerTypes (serviceTypes = 37) 
        /// </summary>
        public bool DownloadIsScheduledServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsWorkOrderServiceContainerTypes (serviceTypes = 15)
        /// </summary>
        public bool DownloadIsWorkOrderServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsRouteWeighingServiceContainerTypes (serviceTypes = 29)
        /// </summary>
        public bool DownloadIsRouteWeighingServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsTransferOutServiceContainerTypes (serviceTypes = 40)
        /// </summary>
        public bool DownloadIsTransferOutServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsBrokerageOnlyServiceContainerTypes (serviceTypes = 48)
        /// </summary>
        public bool DownloadIsBrokerageOnlyServiceContainerTypes { get; set; }

        /// <summary>
        /// Controls whether the configuration will return the IsManagementServiceContainerTypes (serviceTypes = 0)
        /// </summary>
        public bool DownloadIsManagementServiceContainerTypes { get; set; }

        /// <summary>
        /// When true, enable route.
        /// </summary>
        public bool IsSchedulesEnabled { get; set; }

        /// <summary>
        /// When false, route needs to be activated manually, not automatically when login.
        /// </summary>
        public bool IsRouteStartBeforeDownload { get; set; }

        /// <summary>
        /// Interval  between proximity checks in seconds.
        /// </summary>
        public int CollectionRouteProximityFrequency { get; set; }

        /// <summary>
        /// Interval when synchronization occur every seconds
        /// </summary>
        public int CollectionRouteProximityFullSortIntervals { get; set; }

        /// <summary>
        /// How close to make route visits highlight when "near"
        /// </summary>
        public int CollectionRouteProximityHighlightDistanceMeters { get; set; }

        /// <summary>
        /// Whether to synchronize route visits to customer site locations and remove ones that
        /// no longer exist.
        /// </summary>
        public bool CollectionRouteConstantlySyncronizeRouteVisits { get; set; }

        /// <summary>
        /// Disables route segments between map pins at disposal centres for route creation
        /// </summary>
        public bool CollectionRoutePathBetweenMapsPointsEnabled { get; set; }

        /// <summary>
        /// Disables route segments between map pins at disposal centres for schedules
        /// </summary>
        public bool ScheduleRoutePathBetweenMapsPointsEnabled { get; set; }

        /// <summary>
        /// How to limit the closest visits counter when no vehicle trail and just jobs
        /// </summary>
        public int CollectionRouteToggleClosestVisitsCount { get; set; }

        /// <summary>
        /// Setting that controls the display of lifts on the map.
        /// </summary>
        public bool ShowLiftsOnMap { get; set; }

        /// <summary>
        /// Configure the radius to show a disposal site on the route map for collection routes.
        /// </summary>
        public int CollectionRouteDisposalSiteMarkersRadius { get; set; }

        /// <summary>
        /// Number of photos that can be captured against a individual route visit job
        /// </summary>
        public int PerJobPhotoLimit { get; set; }

        /// <summary>
        /// Number of photos that can be captured against a route visit 
        /// based on total order quantity of the visit, multiply by this amount.
        /// </summary>
        public int VisitPhotoLimitPerQuantity { get; set; }

        /// <summary>
        /// If we abort the user can resume the next time the app runs. control if the user
        /// is offered this
        /// </summary>
        public bool CompleteLastActiveRoute { get; set; }

        /// <summary>
        /// Prefilled text for Refuel event tile:
        ///
        /// Amount of litres
        /// </summary>
        public string RefuelEventsUnitOfMeasureHint { get; set; }
        public bool CollectionSchedulesByVehicle { get; set; }

        /// <summary>
        /// How much to extend onsite status subtracted by the 2x polling period
        /// </summary>
        public int DeviceWorkStatusOnSiteProximityInMeters { get; set; }

        /// <summary>
        /// Device OnSite status proximity check rate, in seconds, to determine when the device position is within
        /// a site that has not job.
        /// </summary>
        public int DeviceWorkStatusProximityPolling { get; set; }

        /// <summary>
        /// The barcode scanner counts through its enabled flag, not its device name, while the
        /// printer and RFID unit count through a non-empty name. A named but disabled barcode
        /// device with no printer or RFID name therefore gives false.
        /// </summary>
        public bool AnyBluetoothDeviceConfigured { get { return !String.IsNullOrEmpty(BluetoothPrinterDevice) || BluetoothBarcodeDeviceEnabled || !String.IsNullOrEmpty(BluetoothRFIDDevice); } }
        public int PersistentVehicleChecks { get; set; }

        /// <summary>
        /// Default distance in metres to trigger the idle indicator as consecutive points are under this distance.
        /// </summary>
        public int VehicleIdleDistanceInMetres { get; set; }
        /// <summary>
        /// Whether to the high quality camera processing on device
        /// </summary>
        /// <remarks>
        ///  It consumes a lot of memory.
        /// </remarks>
        public bool IsHighQualityImageCaptureEnabled { get; set; }
        /// <summary>
        /// Hardware Services Integration configuration
        /// </summary>
        public bool IsHardwareIntegrationEnabled { get; set; }
        public bool EnforceStopListSync { get; set; }
        public HardwareServicesLocationEnum HardwareServicesLocation { get; set; }

        public string HardwareIntegrationServerDomainName { get; set; }
        public string HardwareIntegrationServerUserPassword { get; set; }
        public string SettingsPassword { get; set; }
        /// <summary>
        /// Frequency to fetch integration data from server data to pile, in seconds
        /// </summary>
        public int HardwareIntegrationProcessingFrequencyInSeconds { get; set; }
        public int HardwareIntegrationAutoAcceptTimeoutInSeconds { get; set; }
        public int HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes { get; set; }
        public string ERPServiceURL { get; set; }
        /// <summary>
        /// Whether map functionality is enabled on routes.
        /// </summary>
        public bool IsMapFunctionalityEnabledOnRoutes { get; set; }
        public int NoMatchedLiftCount { get; set; }
        /// <summary>
        /// Supported kinds of Printer bluetooth scanner units
        /// </summary>
        public enum BluetoothPrinterDeviceTypes
        {
            /// <summary>
            /// Unknown is member 0, so BluetoothPrinterDeviceType reads Unknown until assigned.
            /// Keep it first so an unassigned printer type is not mistaken for a real model.
            /// </summary>
            Unknown,
            Able,
            Zebra,
            Both,
            BluetoothPrinter = Both
        }
        /// <summary>
        /// Defaults to Unknown, the 0 member, until a value is assigned.
        /// </summary>
        public BluetoothPrinterDeviceTypes BluetoothPrinterDeviceType { get; set; }
        public bool IsAutoLogonEnabled { get; set; }
        public int AutoLogonExpiryPeriodInHours { get; set; }
        public bool AutoReloadLastKnownRoute { get; set; }
        public int LastKnownRouteExpiryTimeInHours { get; set; }
        public bool AutoStartupEnabled { get; set; }
        public int AutoStartupTimeoutInSeconds { get; set; }
        public int DaysBeforeExpiry { get; set; }
        public bool EnablePassFailOptionsOnVehicleSafetyChecks { get; set; }
        public bool RoutePreviewModeEnabled { get; set; }
        public bool IsCollectionViewCameraEnabled { get; set; }
        public bool AutoOpenRoute { get; set; }

        public bool IsFixedMountDevice { get; set; }
        public string FixedMountVehicle { get; set; }

        public bool IsDataCompressionEnabled { get; set; }
        /// <summary>
        /// Controller for the automatic crash reporting
        /// </summary>
        public bool IsAutomaticCrashReportingEnabled { get; set; }
        public bool NoManualLift { get; set; }
        public int MapUpdateRatio { get; set; }
        public string ClientUpdateServiceUrl { get; set; }
        public bool ClientUpdateCheckOverMobileNetworkPermitted { get; set; }
        public bool ClientUpdateDownloadOverMobileNetworkPremitted { get; set; }

        /// <summary>
        /// Explicit interface members are reachable only through a
        /// WebApiClientUpdateManager.IConfigurationCollection reference, and each forwards a public
        /// setting of this class.
        /// </summary>
        string WebApiClientUpdateManager.IConfigurationCollection.WebServiceUrl
        {
            // String.IsNullOrEmpty treats null and "" alike, so either falls back to the base URL
            // built from ServerAddress. A whitespace-only value is not empty and is returned as it
            // stands.
            get { return String.IsNullOrEmpty(ClientUpdateServiceUrl)  ? ServiceClient.GetBaseUrl(ServerAddress) : ClientUpdateServiceUrl; }
        }

        /// <summary>
        /// This returns ClientUpdateCheckOverMobileNetworkPermitted directly, so changing the
        /// public setting changes what the update manager sees on its next read.
        /// </summary>
        bool WebApiClientUpdateManager.IConfigurationCollection.UpdatesCheckOverMobileNetworkPermitted
        {
            get { return ClientUpdateCheckOverMobileNetworkPermitted; }
        }

        /// <summary>
        /// This maps the interface member onto ClientUpdateDownloadOverMobileNetworkPremitted, so
        /// both names must stay in step if either is renamed.
        /// </summary>
        bool WebApiClientUpdateManager.IConfigurationCollection.DownloadOverMobileNetworkPremitted
        {
            get { return ClientUpdateDownloadOverMobileNetworkPremitted; }
        }



        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static GarvoTraConfigurationCollection Instance
        {
            get
            {
                // The instance is created on first access and the same object is returned
                // afterwards. With the constructor private, this getter is the only way to obtain
                // one.
                if (_instance == null)
                {
                    // The constructor sets nothing, so every setting starts at its language
                    // default (null strings, 0, false, first enum member) until something assigns
                    // it. DvrRtspAddress is the one exception, because of its initializer.
                    _instance = new GarvoTraConfigurationCollection();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GarvoTraConfigurationCollection"/> class.
        /// </summary>
        private GarvoTraConfigurationCollection()
        {
        }
        /// <summary>
        /// ability to display the dvr API url in collection view screen
        /// </summary>
        public string DvrApiUrl { get; set; }
        /// <summary>
        /// RTSP address for the DVR camera displayed in CollectionViewScreen.
        /// </summary>
        public string DvrRtspAddress { get; set; } = @"rtsp://192.168.100.140:554/mainstream";
        public bool ShowPointsOfInterestOnMap { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from every real timestamp until a value is assigned.
        /// </summary>
        public DateTime? StopListSyncedTime { get; set; }

        /// <summary>
        /// Open Telemetry endpoint url for sending traces
        /// </summary>
        public string OpenTelemetryEndpoint { get; set; }

        /// <summary>
        /// Open Telemetry token for authentication
        /// </summary>
        public string OpenTelemetryToken { get; set; }

        /// <summary>
        /// Should we reorder near disposal site?
        /// </summary>
        public bool ReorderNearDisposalSites { get; set; }
    }
}
