using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Extensions;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class RouteJobEntity : StatusAwareMobileEntity, IRouteItemEntity, IChildMobileEntity, IMobileEntity, IGPSMatchableItem, IWorkItemEntity, IEncryptable
    {
        /// <summary>
        /// Starts at double.MaxValue, so a job that has not yet had a distance measured sorts as
        /// the furthest away.
        /// </summary>
        public double? ProximityMeters { get; set; } = double.MaxValue;

        public RouteJobEntity() : base()
        {
        }
        public Guid MarkerGuid { get; set; }

        public int RouteJobId { get; set; }

        public int RouteItemId => RouteJobId;
        public int Id => RouteJobId;
        public int VehicleId { get; set; }
        public int RouteId { get; set; }
        public int? RouteGroupId { get; set; }
        public int ServiceId { get; set; }

        [JsonIgnore]
        public RouteGroupEntity RouteGroup { get; set; }


        /// <summary>
        /// True only for a Schedule group that has been started. With no group, or a group of any
        /// other type, it is false.
        /// </summary>
        [JsonIgnore]
        public bool IsTripStarted
        {
            get
            {
                if (RouteGroup?.RouteGroupType == RouteGroupType.Schedule)
                {
                    return RouteGroup?.IsStarted ?? false;
                }
                return false;
            }
        }

        /// <summary>
        /// This is the opposite of IsTripStarted, but only for Schedule groups: an unstarted
        /// Schedule group makes the job read-only, while a missing group or a non-Schedule group
        /// never does.
        /// </summary>
        public bool IsRouteGroupReadonly => RouteGroup != null && RouteGroup.RouteGroupType == RouteGroupType.Schedule && !RouteGroup.IsStarted;
        public bool IsParentGroupComplete { get; set; }
        public bool ImmidiateSyncCustomerSignature { get; set; }
        public bool IsUnservicedOnComplete { get; set; }
        public bool ShouldAddRouteItemIdOverlay { get; set; }
        public bool RecordTyresNotCollected { get; set; }
        public int? NotCollectedQuantity { get; set; }
        public bool IsTagAndSerialValidationDisabled { get; set; }
        public bool IsRecordItemsLeftOnSiteEnabled { get; set; }

        /// <summary>
        /// The timestamp of when the job was actually performed, used for replaying jobs
        /// </summary>
        public DateTime? QueuedByDriverTimestamp { get; set; }
        public int SecondsUntilSentToServer { get; set; }

        /// <summary>
        /// Service frequency description is placed here to reduce information flow in messages sent to the device
        /// </summary>
        public string ServiceFrequencyDescription { get; set; }

        /// <summary>
        /// Information about actioning the job
        /// </summary>
        public ActionedInformation ActionedInformation { get; set; }

        /// <summary>
        /// RejectReasonId immediately available in ActionedInformation, flattened here for ease of reporting
        /// </summary>
        public int? RejectReasonId { get; set; }

        /// <summary>
        /// RejectReasonDescription immediately available in ActionedInformation, flattened here for ease of reporting
        /// </summary>
        public string RejectReasonDescription { get; set; }

        /// <summary>
        /// RejectReasonAdditionalNotes immediately available in ActionedInformation, flattened here for ease of reporting
        /// </summary>
        public string RejectReasonAdditionalNotes { get; set; }

        [JsonIgnore]
        public string CustomerSiteName { get; set; }

        public int? CustomerSiteId { get; set; }

        public Guid? CustomerSiteGUID { get; set; }

        public string CustomerSiteNameEncrypted { get; set; }

        [JsonIgnore]
        public string CustomerName { get; set; }
        public string CustomerNameEncrypted { get; set; }

        public bool IsQuantityEnabled { get; set; }

        public double PlannedQuantity { get; set; }

        public double ActualQuantity { get; set; }

        public int? CustomerId { get; set; }

        /// <summary>
        /// The get description of the driver if one has been added to the job card
        /// NB we are just sending the description rather than the whole employee
        /// as we don't actually need to know anything about the driver
        /// going forward
        /// </summary>
        [JsonIgnore]
        public string DriverName { get; set; }

        public string DriverNameEncrypted { get; set; }

        /// <summary>
        /// Service description associated with job
        /// </summary>
        public string ServiceDescription { get; set; }

        /// <summary>
        /// Whether or not the route has been modified by the driver themselves e.g. extra job added by capture mobile
        /// </summary>
        public bool IsModifiedByDriver { get; set; }

        public bool IsCreditHold { get; set; }

        /// <summary>
        /// Index of expected weighbridge paperwork template to print e.g. docket
        /// </summary>
        public int PageIndex { get; set; }

        public bool IsDocketPrinted { get; set; }

        /// <summary>
        /// Job was completed in the past and then resent, has edits to job
        /// </summary>
        public bool IsResentAfterCompletion { get; set; }

        public bool SendSignaturesInlineWithJob { get; set; }
        public PictureEntity DriverSignaturePicture { get; set; }
        public PictureEntity CustomerSignaturePicture { get; set; }

        public bool IsWasteTransferFormattedSignatureEnabled { get; set; }

        public bool IsManualBarcodeEntryEnabled { get; set; }

        /// <summary>
        /// List of extras (ids) which should always be added to this new routejob
        /// </summary>
        public List<int> AssociatedWorkItemExtrasIds { get; set; }

        public List<RouteItemFlagEntity> InformationFlags { get; set; }


        //-- Pricing specifics

        /// <summary>
        /// Data to link to cyberlog for invoices using additional flexible items per job
        /// </summary>
        public List<MaterialEntity> PricedMaterials { get; set; }

        public List<JobPriceEntity> JobPrices { get; set; }

        /// <summary>
        /// A single flag with IsActionPrevented blocks the job. A null or empty flag list leaves
        /// the job actionable.
        /// </summary>
        public bool IsActionable
        {
            get
            {
                if (InformationFlags?.Count > 0)
                {
                    if (InformationFlags.Any(f => f.IsActionPrevented))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Whether the job was deallocated from one or more drivers
        /// </summary>
        public bool IsDeallocated { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public List<UnitOfMeasurement> DisposalUOMs { get; set; }

        public bool IsProductivityDisabled { get; set; }

        public RequirementLevelEnum DisposalRequirementLevel { get; set; }

        public List<Disposal> Disposals { get; set; }

        /// <summary>
        /// Event in which has been captured on the route job
        /// </summary>
        public EventEntityTypeEnum Status { get; set; }

        /// <summary>
        /// This is the list of timed events associated with the current route job.
        /// 
        /// There are only 2 possible supported types which are the travelling and waiting time which is a timer action which can
        /// be started/stopped on the mobile and then when the job is synced back this is updated.
        /// </summary>
        public List<TimedEvent> TimedEvents { get; set; }


        public string TicketZone { get; set; }

        public PrinterTicketFormatLocale PrinterTicketFormatLocale { get; set; }

        public bool IsFillLevelEnabled { get; set; }

        public List<SafetyFormEntity> SafetyForms { get; set; }

        public bool IsDisposalMaterialChangeDisabled { get; set; }

        public bool IsWasteTransferEnabled { get; set; }

        public bool IsDisposalEnabled { get; set; }

        public bool IsScheduleDisposalEnabled { get; set; }
        public bool IsWeightTicketNumberMandatory { get; set; }
        public DocumentProcessorEntity WasteTransferNote { get; set; }
        public bool IsBulkMovementsEnabled { get; set; }
        public bool AllowZeroWeightsOnMobile { get; set; }

        public string CustomerSiteAreaDescription { get; set; }

        public int? SiteOrderItemsCount { get; set; }

        [JsonIgnore]
        public double? CustomerSiteAreaLatitude { get; set; }
        public string CustomerSiteAreaLatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? CustomerSiteAreaLongitude { get; set; }
        public string CustomerSiteAreaLongitudeEncrypted { get; set; }

        public bool DeliveryRecordingEnabled { get; set; }

        public bool IsRecordSummaryQuantityEnabled { get; set; }

        public bool AllowMultipleDisposals { get; set; }

        public bool WasCompletedByAnotherDevice { get; set; }

        public bool WasRejectedByAnotherDevice { get; set; }

        public string WasteFlowNumber { get; set; }

        public bool IsVolumeDisposal { get; set; }

        public Guid GUID { get; set; }

        public string BarcodeRegex { get; set; }

        public string PONumber { get; set; }

        public string ReleaseNumber { get; set; }

        public bool IsContainerJob { get; set; }

        public bool? AssetTrackingUsingSerialOrTag { get; set; }
        /// <summary>
        /// A null value counts as enabled, so asset tracking is on unless it is explicitly set to
        /// false.
        /// </summary>
        public bool IsAssetTrackingUsingSerialOrTagEnabled => AssetTrackingUsingSerialOrTag.GetValueOrDefault(true);

        public int? TrackingTipLocationId { get; set; }

        public bool IsContainerRemovedToAnotherCustomer { get; set; }
        public string CustomerEPAId { get; set; }
        public string CustomerSiteSICCode { get; set; }
        public string CustomerSiteSICDescription { get; set; }
        public string CustomerSiteWasteCarrierLicense { get; set; }
        public string SourceWasteCarrierLicenseNumber { get; set; }
        public string SourceWasteManagementLicenseNumber { get; set; }
        public string SourceSiteSICCode { get; set; }
        public string SourceSiteSICCodeDescription { get; set; }
        public string DestinationWasteCarrierLicenseNumber { get; set; }
        public string DestinationWasteManagementLicenseNumber { get; set; }
        public string DestinationSiteSICCode { get; set; }
        public string DestinationSiteSICCodeDescription { get; set; }
        public bool IsSourceSupplierSiteExternal { get; set; }
        public bool IsDestinationSupplierSiteExternal { get; set; }
        public string EWCCode { get; set; }
        public string SICCode { get; set; }
        public string SICCodeDescription { get; set; }
        public string AreaOfOrigin { get; set; }
        public string LocalAuthority { get; set; }
        public string Carrier { get; set; }
        public string CarrierPermit { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? StartTimeRequired { get; set; }
        public DateTime? EndTimeRequired { get; set; }
        public string Notes { get; set; }
        public string DriverNotes { get; set; }
        public string DriverInstructions { get; set; }
        public string DriverFeedback { get; set; }
        public bool UseSeparateDriverFeedbackNotes { get; set; }
        public string JobReference { get; set; }
        public JobType JobType { get; set; }
        public string JobTypeDescription { get; set; }
        public int? MaterialId { get; set; }
        public string MaterialDescription { get; set; }
        public int? JobReasonId { get; set; }
        public string JobReasonDescription { get; set; }
        public bool IsOdometerUpdated { get; set; }
        public int VehicleOdometerData { get; set; }
        public int LastStartOdometerData { get; set; }
        public int LastEndOdometerData { get; set; }
        public List<OdometerItem> OdometerItems { get; set; }
        public int OriginalStartOdometerData { get; set; } 
        public int OriginalEndOdometerData { get; set; } 

        /// <summary>
        /// Readings that go down or stay the same report "0" rather than a negative distance. For
        /// example, an end reading of 1200 and a start of 1250 gives "0", while 1250 to 1300 gives
        /// "50".
        /// </summary>
        public string CalculateTotalDistance()
        {
            var distance = LastEndOdometerData - LastStartOdometerData;
            if (distance <= 0)
            {
                return "0";
            }
            return distance.ToString();
        }
        /// <summary>
        /// Joins the non-empty parts with ", ". Because CustomerSiteName is plaintext only, it
        /// appears here only after Decrypt has run.
        /// </summary>
        public string Details
        {
            get
            {
                var details = new[] { CustomerSiteName, JobTypeDescription, MaterialDescription };

                return string.Join(", ", details.Where(x => !string.IsNullOrEmpty(x)));
            }
        }

        /// <summary>
        /// When ticking off is disabled and we have a default tip site, we use this to record the tip site description to tick off
        /// </summary>
        public int? DefaultDisposalSiteId { get; set; }

        public bool? IsDisposalSiteLockedDown { get; set; }

        public int? DefaultTipMaterialId { get; set; }

        public bool? IsDisposalMaterialLocked { get; set; }

        /// <summary>
        /// These are all the possible container types which can be used within this job.
        /// Previously there was a one to one relationship between the route job and service container type, which
        /// is still maintained. But now the same service could have multiple container types associated with it.
        /// 
        /// Schedule
        /// IMPORTANT NOTE: when starting a total schedule, all unfinished jobs will have it's ContainerTypeId
        /// set to the one defined for the route job. So any changes about valid container types for a job
        /// which is already synced to the mobile device will be overwritten.
        /// </summary>
        public List<ContainerTypeEntity> ContainerTypes { get; set; }

        public List<Entity.MaterialEntity> Materials { get; set; }

        /// <summary>
        /// Request job is enabled for driver to create a new job.
        /// </summary>
        public bool IsRequestJobEnabled { get; set; }

        /// <summary>
        /// Indicate if the job is created by driver.
        /// </summary>
        public bool IsNewCustomer { get; set; }

        public AssetTrackingType DefaultAssetTracking { get; set; }

        public List<ContainerWorkGroup> ServiceWorkGroups { get; set; }

        public List<ContainerWorkGroup> DisposalWorkGroups { get; set; }

        public List<ContainerWorkEntity> ContainerWorkItems { get; set; }

        public string DisposalSiteDescription { get; set; }

        public List<TrackedPage> TrackedPages { get; set; }

        /// <summary>
        /// Returns the first item of the given type, or null when there is none or the list is
        /// null.
        /// </summary>
        public ContainerWorkEntity GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType workType)
        {
            ContainerWorkEntity containerWorkItem = null;
            if (ContainerWorkItems?.Count > 0)
            {
                containerWorkItem = ContainerWorkItems.FirstOrDefault(x => x.WorkType == workType);
            }

            return containerWorkItem;
        }

        /// <summary>
        /// Never returns null. When the list is null or has no items of that type, it returns an
        /// empty list.
        /// </summary>
        public List<ContainerWorkEntity> GetContainerWorkItemsByType(ContainerWorkEntity.ContainerWorkType workType)
        {
            List<ContainerWorkEntity> containerWorkItem = new List<ContainerWorkEntity>();
            if (ContainerWorkItems?.Count > 0)
            {
                containerWorkItem.AddRange(ContainerWorkItems.Where(x => x.WorkType == workType));
            }

            return containerWorkItem;
        }

        public List<ContainerRepairPart> ContainerRepairParts { get; set; }

        /// <summary>
        /// This is the company outlet site ID, this will either be populated with the preferred outlet at a customer site, or if not,
        /// the system will automatically select the first instance of a company outlet site ID (this changes with each update)
        /// </summary>
        public int? CompanyOutletId { get; set; }

        /// <summary>
        /// Populated with the inventory store id from the asset held by the driver
        /// </summary>
        public int? InventoryStoreId { get; set; }

        public string InventoryStoreDescription { get; set; }

        /// <summary>
        /// More often than not populated with the store ID from the containertypes stored at the site 
        /// which are direct swap eligible 
        /// </summary>
        public string SiteScanCode { get; set; }

        public List<ScannedItem> ScannedItems { get; set; }

        public List<ExpectedScannedItem> ExpectedScannedItems { get; set; }

        public List<ExpectedScannedItem> ExpectedDeliveryScannedItems { get; set; }

        /// <summary>
        /// The comparison ignores case by lower-casing both sides. ScannedItems must not be null,
        /// and neither the barcode argument nor any stored Barcode may be null, or ToLower throws.
        /// </summary>
        public bool IsScanned(string barcode)
        {
            var found = false;
            if (ScannedItems.FirstOrDefault(x => x.Barcode.ToLower() == barcode.ToLower()) != null)
            {
                found = true;
            }

            return found;
        }

        public bool IsBarcodeScanningEnabled { get; set; }

        /// <summary>
        /// Follows IsBarcodeScanningEnabled except for FlexiblePrePriced jobs, which never generate
        /// barcodes.
        /// </summary>
        public bool IsBarcodeGenerationEnabled
        {
            get
            {
                return IsBarcodeScanningEnabled && JobType != JobType.FlexiblePrePriced;
            }
        }

        public List<ExpectedChargeEntity> ExpectedCharges { get; set; }

        public List<RouteJobCharge> ActualCharges { get; set; }

        public List<ExpectedConsumableEntity> ExpectedConsumables { get; set; }

        public List<RouteJobConsumable> ActualConsumables { get; set; }

        public bool AllowPaymentInput { get; set; }

        public string AdditionalInfo { get; set; }

        public decimal TotalChargeAmount { get; set; }

        public List<ChargeBreakdownEntity> ChargeBreakdowns { get; set; }
        public decimal TotalReceivedAmount { get; set; }
        public List<RouteJobPayment> Payments { get; set; }

        public string CrewMembers { get; set; }

        public string WorkPONumber { get; set; }

        public string OperatorPermitNumber { get; set; }

        public string GeneratorPermitNumber { get; set; }

        /// <summary>
        /// The defaulted asset holder specific site action e.g. full/empty swap etc.
        /// </summary>
        public int ActionId { get; set; }

        public string ActionDescription { get; set; }


        public List<ContainerTypeMaterialCombinationEntity> ContainerTypeMaterialCombinations { get; set; }


        public List<ContainerTypeMaterialCombinationEntity> ContainerTypeMaterialUncollectedCombinations { get; set; }

        public List<ContainerTypeMaterialCombinationEntity> ContainerTypeMaterialDeliveryCombinations { get; set; }
        public List<JobContainerTypeMaterialCombination> ActualContainerTypeMaterialCombinations { get; set; }
        public string DestinationSiteName { get; set; }

        [JsonIgnore]
        public AddressEntity DestinationLocation { get; set; }
        public string DestinationLocationEncrypted { get; set; }

        /// <summary>
        /// The signature strokes that user has temporary saved
        /// </summary>
        public string TemporarySavedSignatureStrokes { get; set; }

        public int? CurrentSelectedCustomerNoSignatureReasonId
        {
            get;
            set;
        }

        public int? CurrentSelectedDriverNoSignatureReasonId
        {
            get;
            set;
        }


        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true either when both the signature and the
        /// name are captured, or when a no-signature reason is given on its own.
        /// </summary>
        public bool IsCustomerSignatureValid
        {
            get
            {
                return this.IsCustomerSignatureCaptured && this.IsCustomerSignatureNameCaptured || this.IsCustomerNoSignatureReasonCaptured;
            }
        }

        public RequirementLevelEnum CustomerSignatureRequirement
        {
            get;
            set;
        }

        public bool IsCustomerSignatureRequired
        {
            get
            {
                return this.CustomerSignatureRequirement == RequirementLevelEnum.Mandatory;
            }
        }

        public string CustomerSignatureName
        {
            get;
            set;
        }

        public bool IsCustomerSignatureNameCaptured
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.CustomerSignatureName);
            }
        }

        public Byte[] CustomerSignature
        {
            get;
            set;
        }

        public bool IsCustomerSignatureCaptured
        {
            get
            {
                return this.CustomerSignature != null && this.CustomerSignature.Length > 0;
            }
        }

        public int? CustomerNoSignatureReasonId
        {
            get;
            set;
        }

        /// <summary>
        /// Only a positive reason id counts; a null or zero id means no reason was chosen.
        /// </summary>
        public bool IsCustomerNoSignatureReasonCaptured
        {
            get
            {
                if (this.CustomerNoSignatureReasonId.HasValue)
                {
                    return this.CustomerNoSignatureReasonId.Value > 0;
                }

                return false;
            }
        }

        public int? CustomerTermsAndConditionsId
        {
            get;
            set;
        }

        public bool CustomerTermsAndConditionsAgreedTo { get; set; }

        public bool DriverTermsAndConditionsAgreedTo { get; set; }

        /// <summary>
        /// The same rule as IsCustomerSignatureValid: signature and name together, or a positive
        /// no-signature reason.
        /// </summary>
        public bool IsDriverSignatureValid
        {
            get
            {
                return this.IsDriverSignatureCaptured && this.IsDriverSignatureNameCaptured || this.IsDriverNoSignatureReasonCaptured;
            }
        }

        public RequirementLevelEnum DriverSignatureRequirement
        {
            get;
            set;
        }

        public bool IsDriverSignatureRequired
        {
            get
            {
                return this.DriverSignatureRequirement == RequirementLevelEnum.Mandatory;
            }
        }

        public string DriverSignatureName
        {
            get;
            set;
        }

        public bool IsDriverSignatureNameCaptured
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.DriverSignatureName);
            }
        }

        public Byte[] DriverSignature
        {
            get;
            set;
        }

        public bool IsDriverSignatureCaptured
        {
            get
            {
                return this.DriverSignature != null && this.DriverSignature.Length > 0;
            }
        }

        public int? DriverNoSignatureReasonId
        {
            get;
            set;
        }

        public bool IsDriverNoSignatureReasonCaptured
        {
            get
            {
                if (this.DriverNoSignatureReasonId.HasValue)
                {
                    return this.DriverNoSignatureReasonId.Value > 0;
                }

                return false;
            }
        }

        public int? DriverTermsAndConditionsId
        {
            get;
            set;
        }

        /// <summary>
        /// The job is created on the fly as a callout job and needs to processed further after accepting the job.
        /// </summary>
        public bool IsCallout { get; set; }

        /// <summary>
        /// The job has been accepted by driver, needs to synchronize customer details after actioning.
        /// </summary>
        public bool IsCalloutAccepted { get; set; }

        /// <summary>
        /// Joins the address lines and postcode with ", ", skipping empty ones. AddressLine1 is not
        /// checked, so when it is empty the result can start with ", ", and it is null when every
        /// part is empty. TrimStart removes only leading whitespace, not a leading comma.
        /// HouseNumber is not included; GetDescription adds it separately.
        /// </summary>
        [JsonIgnore]
        public string Address
        {
            get
            {
                var concat = AddressLine1;
                if (!string.IsNullOrEmpty(AddressLine2))
                {
                    concat = concat + ", " + AddressLine2;
                }

                if (!string.IsNullOrEmpty(AddressLine3))
                {
                    concat = concat + ", " + AddressLine3;
                }

                if (!string.IsNullOrEmpty(AddressLine4))
                {
                    concat = concat + ", " + AddressLine4;
                }

                if (!string.IsNullOrEmpty(AddressLine5))
                {
                    concat = concat + ", " + AddressLine5;
                }

                if (!string.IsNullOrEmpty(PostCode))
                {
                    concat = concat + ", " + PostCode;
                }

                // The whitespace guard stops TrimStart from being called on a null string when
                // AddressLine1 and all the other parts are null.
                if (!string.IsNullOrWhiteSpace(concat))
                {
                    concat = concat.TrimStart();
                }

                return concat;
            }
        }

        [JsonIgnore]
        public string HouseNumber { get; set; }
        public string HouseNumberEncrypted { get; set; }

        [JsonIgnore]
        public string AddressLine1 { get; set; }
        public string AddressLine1Encrypted { get; set; }

        [JsonIgnore]
        public string AddressLine2 { get; set; }
        public string AddressLine2Encrypted { get; set; }

        [JsonIgnore]
        public string AddressLine3 { get; set; }
        public string AddressLine3Encrypted { get; set; }

        [JsonIgnore]
        public string AddressLine4 { get; set; }
        public string AddressLine4Encrypted { get; set; }

        [JsonIgnore]
        public string AddressLine5 { get; set; }
        public string AddressLine5Encrypted { get; set; }

        [JsonIgnore]
        public string PostCode { get; set; }
        public string PostCodeEncrypted { get; set; }

        [JsonIgnore]
        public string LongFormatAddress { get; set; }
        public string LongFormatAddressEncrypted { get; set; }

        [JsonIgnore]
        public string ShortFormatAddress { get; set; }
        public string ShortFormatAddressEncrypted { get; set; }

        [JsonIgnore]
        public string TelNo { get; set; }
        public string TelNoEncrypted { get; set; }

        public bool HasValidCoordinates
        {
            get
            {
                return CoordinateHelper.ValidateCoordinate(this.Latitude, this.Longitude);
            }
        }

        public bool HasValidCustomerSiteAreaCoordinates
        {
            get
            {
                return CoordinateHelper.ValidateCoordinate(this.CustomerSiteAreaLatitude, this.CustomerSiteAreaLongitude);
            }
        }

        /// <summary>
        /// Each flag chooses one part; the chosen empty or null parts are dropped, so no doubled
        /// separators appear. The output order is fixed whatever order the flags are passed in.
        /// </summary>
        public string CustomAddressBuilder(bool houseNumber, bool address1, bool address2, bool address3, bool address4, bool address5, bool postcode)
        {
            var parts = new List<string>();
            if (houseNumber) parts.Add(HouseNumber);
            if (address1) parts.Add(AddressLine1);
            if (address2) parts.Add(AddressLine2);
            if (address3) parts.Add(AddressLine3);
            if (address4) parts.Add(AddressLine4);
            if (address5) parts.Add(AddressLine5);
            if (postcode) parts.Add(PostCode);
            return string.Join(", ", parts.Where(x => !string.IsNullOrEmpty(x)));
        }

        public List<AccessTime> AccessTimes { get; set; }

        /// <summary>
        /// Used by the driver app layouts
        /// </summary>
        [JsonIgnore]
        public string AddressBlockOne
        {
            get
            {
                StringBuilder addressBuilder = new StringBuilder();

                // The separator is added only when something was already written, so the block
                // never starts with ", ".
                if (!string.IsNullOrEmpty(this.HouseNumber))
                {
                    addressBuilder.Append(this.HouseNumber);
                }

                if (!string.IsNullOrEmpty(this.AddressLine1))
                {
                    if (addressBuilder.Length > 0)
                    {
                        addressBuilder.Append(", ");
                    }

                    addressBuilder.Append(this.AddressLine1);
                }

                if (!string.IsNullOrEmpty(this.AddressLine2))
                {
                    if (addressBuilder.Length > 0)
                    {
                        addressBuilder.Append(", ");
                    }

                    addressBuilder.Append(this.AddressLine2);
                }

                return addressBuilder.ToString();
            }
        }

        /// <summary>
        /// Used by the driver app layouts
        /// </summary>
        [JsonIgnore]
        public string AddressBlockTwo
        {
            get
            {
                StringBuilder addressBuilder = new StringBuilder();

                if (!string.IsNullOrEmpty(this.AddressLine3))
                {
                    addressBuilder.Append(this.AddressLine3);
                }

                if (!string.IsNullOrEmpty(this.AddressLine4))
                {
                    if (addressBuilder.Length > 0)
                    {
                        addressBuilder.Append(", ");
                    }

                    addressBuilder.Append(this.AddressLine4);
                }

                if (!string.IsNullOrEmpty(this.AddressLine5))
                {
                    if (addressBuilder.Length > 0)
                    {
                        addressBuilder.Append(", ");
                    }

                    addressBuilder.Append(this.AddressLine5);
                }

                if (!string.IsNullOrEmpty(this.PostCode))
                {
                    if (addressBuilder.Length > 0)
                    {
                        addressBuilder.Append(", ");
                    }

                    addressBuilder.Append(this.PostCode);
                }

                return addressBuilder.ToString();
            }
        }

        public string ContactNameEncrypted { get; set; }
        public string ContactPhoneEncrypted { get; set; }
        public string ContactOtherPhoneEncrypted { get; set; }

        [JsonIgnore]
        public string ContactName { get; set; }

        [JsonIgnore]
        public string ContactPhone { get; set; }

        [JsonIgnore]
        public string ContactOtherPhone { get; set; }

        /// <summary>
        /// Writes every plaintext personal field into its Encrypted twin for storage. The plaintext
        /// properties are marked JsonIgnore, so only the Encrypted values survive serialization,
        /// and Decrypt must be run after loading to restore them. Any new personal field needs a
        /// line here and a matching line in Decrypt, or it is lost on the next save.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactNameEncrypted = encryptor.Encrypt(ContactName);
            ContactPhoneEncrypted = encryptor.Encrypt(ContactPhone);
            ContactOtherPhoneEncrypted = encryptor.Encrypt(ContactOtherPhone);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            AddressLine1Encrypted = encryptor.Encrypt(AddressLine1);
            AddressLine2Encrypted = encryptor.Encrypt(AddressLine2);
            AddressLine3Encrypted = encryptor.Encrypt(AddressLine3);
            AddressLine4Encrypted = encryptor.Encrypt(AddressLine4);
            AddressLine5Encrypted = encryptor.Encrypt(AddressLine5);
            PostCodeEncrypted = encryptor.Encrypt(PostCode);
            TelNoEncrypted = encryptor.Encrypt(TelNo);
            CustomerSiteNameEncrypted = encryptor.Encrypt(CustomerSiteName);
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            DriverNameEncrypted = encryptor.Encrypt(DriverName);
            LongFormatAddressEncrypted = encryptor.Encrypt(LongFormatAddress);
            ShortFormatAddressEncrypted = encryptor.Encrypt(ShortFormatAddress);

            // Coordinates are encrypted only as a pair. If either Latitude or Longitude is null,
            // both Encrypted values keep whatever they held before, so a cleared coordinate does
            // not overwrite an older stored one.
            if (Latitude != null && Longitude != null)
            {
                // Written through the invariant-culture helper so the text parses the same way in
                // Decrypt whatever the device locale; a comma decimal separator would otherwise
                // break ConvertToDouble.
                LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }

            // Same pairing rule as the job coordinates: the site-area pair is encrypted only when
            // both values are present.
            if (CustomerSiteAreaLatitude != null && CustomerSiteAreaLongitude != null)
            {
                CustomerSiteAreaLatitudeEncrypted = encryptor.Encrypt(CustomerSiteAreaLatitude.ToLanguageInvarientString());
                CustomerSiteAreaLongitudeEncrypted = encryptor.Encrypt(CustomerSiteAreaLongitude.ToLanguageInvarientString());
            }

            // The destination is stored as one JSON string rather than per field. A null
            // DestinationLocation serializes to the JSON literal null, which Decrypt turns back
            // into a null AddressEntity.
            DestinationLocationEncrypted = encryptor.Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(DestinationLocation));
        }

        /// <summary>
        /// Reverses Encrypt and must list the same fields. It runs on a freshly loaded record,
        /// whose plaintext properties are empty because they are JsonIgnore.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactName = encryptor.Decrypt(ContactNameEncrypted);
            ContactPhone = encryptor.Decrypt(ContactPhoneEncrypted);
            ContactOtherPhone = encryptor.Decrypt(ContactOtherPhoneEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            AddressLine1 = encryptor.Decrypt(AddressLine1Encrypted);
            AddressLine2 = encryptor.Decrypt(AddressLine2Encrypted);
            AddressLine3 = encryptor.Decrypt(AddressLine3Encrypted);
            AddressLine4 = encryptor.Decrypt(AddressLine4Encrypted);
            AddressLine5 = encryptor.Decrypt(AddressLine5Encrypted);
            PostCode = encryptor.Decrypt(PostCodeEncrypted);
            TelNo = encryptor.Decrypt(TelNoEncrypted);
            CustomerSiteName = encryptor.Decrypt(CustomerSiteNameEncrypted);
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            DriverName = encryptor.Decrypt(DriverNameEncrypted);
            LongFormatAddress = encryptor.Decrypt(LongFormatAddressEncrypted);
            ShortFormatAddress = encryptor.Decrypt(ShortFormatAddressEncrypted);

            // Coordinates are restored only when both encrypted strings are non-blank; otherwise
            // Latitude and Longitude keep their current values, which matches the paired write in
            // Encrypt.
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }

            if (!string.IsNullOrWhiteSpace(CustomerSiteAreaLatitudeEncrypted) && !string.IsNullOrWhiteSpace(CustomerSiteAreaLongitudeEncrypted))
            {
                CustomerSiteAreaLatitude = encryptor.Decrypt(CustomerSiteAreaLatitudeEncrypted).ConvertToDouble();
                CustomerSiteAreaLongitude = encryptor.Decrypt(CustomerSiteAreaLongitudeEncrypted).ConvertToDouble();
            }

            // Deserialized from the same JSON form that Encrypt wrote for DestinationLocation.
            var destinationLocation = encryptor.Decrypt(DestinationLocationEncrypted);
            DestinationLocation = Newtonsoft.Json.JsonConvert.DeserializeObject<AddressEntity>(destinationLocation);
        }

        /// <summary>
        /// For purposes of IWorkItemEntity implementation so it can be used as a RouteItem in BaseRoute.
        /// </summary>
        public int WorkItemId => this.RouteJobId;
        public int Position { get; set; }

        /// <summary>
        /// Joins the reference and site name with " : ". The site name is plaintext only, so it is
        /// missing until Decrypt has run.
        /// </summary>
        public string WorkItemName => new[] { this.JobReference, this.CustomerSiteName }.SafeJoin(" : ");

        /// <summary>
        /// Shows only the site name when it already contains the customer name, ignoring case and
        /// surrounding spaces; for site "Acme Depot" and customer "acme" the result is "Acme
        /// Depot". Otherwise, or when either name is empty, both names are joined with " + ".
        /// </summary>
        public string CustomerInfo
        {
            get
            {
                if (string.IsNullOrEmpty(CustomerSiteName) || string.IsNullOrEmpty(CustomerName) ||
                    !CustomerSiteName.Trim().ToLower().Contains(CustomerName.Trim().ToLower()))
                {
                    return new[] { this.CustomerSiteName, this.CustomerName }.SafeJoin(" + ");
                }
                return CustomerSiteName;
            }
        }


        public WorkItemType WorkItemType => WorkItemType.RouteJob;

        public bool IsComplete { get; set; }

        public int GPSMatchableItemId => RouteJobId;

        /// <summary>
        /// Plaintext only, and restored from LatitudeEncrypted by Decrypt. Because of this, GPS
        /// matching and HasValidCoordinates see null until Decrypt has run.
        /// </summary>
        [JsonIgnore]
        public double? Latitude { get; set; }
        public string LatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? Longitude { get; set; }
        public string LongitudeEncrypted { get; set; }

        /// <summary>
        /// Don't do any automatic GPS matching on this item if set to true
        /// </summary>
        public bool DisableAutoGPSMatching { get; set; }

        public double? DistanceToNeighbour { get; set; }

        public double? GPSMatchingRange { get; set; }

        public GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }

        public bool IsResequenceAllowed { get; set; }

        public int? PaymentTypeId { get; set; }

        public decimal? PriceIntendedIncVAT { get; set; }

        public bool ShowPaymentDetails { get; set; }

        public decimal? Balance { get; set; }

        public bool? IsPaid { get; set; }

        /// <summary>
        /// ParentId and RouteId share one value, so setting either one changes both.
        /// </summary>
        public int ParentId
        {
            get
            {
                return RouteId;
            }
            set
            {
                RouteId = value;
            }
        }

        public bool IsWasteTransferEventTriggered { get; set; }

        /// <summary>
        /// Lower-cased text used to filter jobs. Null parts are joined as empty strings, so a job
        /// with nothing set still yields a string of separating spaces, for example seven spaces
        /// plus the quantity "0". LongFormatAddress is preferred, with Address used only when it is
        /// blank. Any exception from a property getter returns an empty string, so the job matches
        /// nothing rather than breaking the list.
        /// </summary>
        public string SearchString
        {
            get
            {
                try
                {
                    var searchParts = new[]
                    {
                        CustomerInfo?.ToLower(),
                        HouseNumber?.ToLower(),
                        !String.IsNullOrWhiteSpace(LongFormatAddress) ? LongFormatAddress.ToLower() : Address?.ToLower(),
                        PlannedQuantity.ToString(),
                        DisposalSiteDescription?.ToLower(),
                        ServiceDescription?.ToLower(),
                        ActionDescription?.ToLower(),
                        JobReference?.ToLower()
                    };
                    return String.Join(" ", searchParts);
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// For route job specific cases, this is the means to apply or consume time associated with a job which may not belong to a
        /// job itself, but the route. Any time booked to a route (the route id) which belongs to a work item extra will be placed
        /// here. It is the drivers app which deals with adding time to an extras time slot, and then assigning it to the route
        /// job when it is added.
        ///
        /// This is the collection of all the time which has been added, it is also used to store all the extras which are addeds.
        /// </summary>
        public List<WorkItemAppliedExtraEntity> WorkItemAppliedExtras { get; set; }

        public override int GetId()
        {
            return RouteJobId;
        }

        public override void SetId(int id)
        {
            RouteJobId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Fixed;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        /// <summary>
        /// Produces "CustomerName - HouseNumber Address", leaving out empty parts. For example
        /// "Acme - 12 High St, AB1 2CD", or just "Acme" when there is no address at all.
        /// </summary>
        public override string GetDescription()
        {
            var parts = new[] { CustomerName, string.IsNullOrEmpty(HouseNumber) ? Address : HouseNumber + " " + Address };
            return string.Join(" - ", parts.Where(s => !string.IsNullOrEmpty(s)));
        }

        public Guid JobGroupGUID { get; set; }

        public JobGroupType? JobGroupType { get; set; }

        public List<RouteVisitAssociatedContainerTypeEntity> AssociatedContainers { get; set; }

        public bool IsShredded { get; set; }
    }
}
