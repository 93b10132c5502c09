/*
 * Holds the data for one driver job on the mobile client: job and schedule identity, customer and
 * site details, access times, signatures, coordinates and display strings built from them.
 * Sensitive values live in plain properties marked JsonIgnore, each paired with a serialized
 * *Encrypted string. Encrypt must run before the entity is written to JSON, and Decrypt must run
 * after it is read back, or the plain values are lost or left empty. Property setters raise
 * PropertyChanged for UI binding. Setting either customer-site time recalculates OnsiteTimespan,
 * which in turn refreshes its text description.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Concrete job types derive from this class. Identity, sync type, arrival notification and
    /// persistence are settled here, so every subclass reports itself as a Job unless it overrides
    /// these again.
    /// </summary>
    public abstract class JobEntity : StatusAwareMobileEntity, IChildMobileEntity, INotifyPropertyChanged, IEncryptable
    {

        public int JobId { get; set; }
        public int ScheduleId { get; set; }

        public int? CompanyOutletId { get; set; }

        /// <summary>
        /// This property is the IChildMobileEntity link to the parent schedule and is only another
        /// name for ScheduleId. Writing either property changes the same value.
        /// </summary>
        public int ParentId
        {
            get
            {
                return ScheduleId;
            }
            set
            {
                ScheduleId = value;
            }
        }

        public DateTime? QueuedByDriverTimestamp { get; set; }
        public int? RejectedReasonId { get; set; }
        public string RejectedReasonAdditionalNotes { get; set; }
        public int? RejectedScheduleReasonId { get; set; }
        /// <summary>
        /// Specifies the job ticket number.
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// Specifies the action id of the job.
        /// </summary>
        public int ActionId { get; set; }
        /// <summary>
        /// Specidies the container type id of the job.
        /// </summary>
        public int ContainerTypeId { get; set; }
        /// <summary>
        /// Specifies the material id of the job.
        /// </summary>
        public int? MaterialId { get; set; }
        public bool IsDisposalEnabled { get; set; }
        public RequirementLevelEnum DisposalRequirementLevel { get; set; }

        public string ActionDescription { get; set; }
        public string ContainerTypeDescription { get; set; }
        public string MaterialDescription { get; set; }
        /// <summary>
        /// Job Date. Also visualized as Schedule Date. If the job is not part of a schedule, this value can be null
        /// </summary>
        public DateTime? JobDate { get; set; }
        public DateTime? ScheduleDate { get; set; }
        public int? VehicleId { get; set; }
        /// <summary>
        /// Specifies if the job wizard has been printed.
        /// </summary>
        public bool IsDocketPrinted { get; set; }
        public ActionType ActionTypeEnum { get; set; }
        public int? Position { get; set; }
        public int? PaymentTypeId { get; set; }
        public decimal? PriceIntendedIncVAT { get; set; }

        public bool ShowPaymentDetails { get; set; }

        public bool CanViewQuantity { get; set; }

        public bool CanAmendQuantity { get; set; }

        public bool CanViewWeight { get; set; }

        public bool CanAmendWeight { get; set; }

        public bool CanViewContainerTag { get; set; }

        public bool CanAmendMaterial { get; set; }

        public int? DeviceMaterialId { get; set; }
        public decimal? DeviceWeight { get; set; }
        public string DeviceContainerTag { get; set; }
        public int? DeviceNoWeightReasonId { get; set; }

        public List<MaterialEntity> PricedMaterials { get; set; }

        /// <summary>
        /// Quantity is a double. Details leaves it out when it is exactly 0, so a job with no
        /// quantity shows no number rather than "0".
        /// </summary>
        public double Quantity { get; set; }

        public string Notes { get; set; }

        public string SLANotes { get; set; }

        public string AccessNotes { get; set; }

        public string AccessContact { get; set; }

        public bool HasAccessTimes { get; set; }

        public ObservableCollection<JobAccessTimeEntity> AccessTimes { get; set; }


        /// <summary>
        /// This is the backing field for AccessStartTime. The setter raises PropertyChanged only
        /// when the value really differs, so assigning the same time again does not refresh
        /// bindings.
        /// </summary>
        private DateTime? _AccessStartTime;

        public DateTime? AccessStartTime
        {
            get
            {
                return _AccessStartTime;
            }
            set
            {
                if (_AccessStartTime != value)
                {
                    _AccessStartTime = value;
                    NotifyChange("AccessStartTime");
                }
            }
        }

        private DateTime? _AccessEndTime;

        public DateTime? AccessEndTime
        {
            get
            {
                return _AccessEndTime;
            }
            set
            {
                if (_AccessEndTime != value)
                {
                    _AccessEndTime = value;
                    NotifyChange("AccessEndTime");
                }
            }
        }

        private TimeSpan? _OnsiteTimespan;

        /// <summary>
        /// The setter raises notifications for both OnsiteTimespan and OnsiteTimespanDescription.
        /// The description has no backing field and no setter of its own, so this is the only way
        /// bound views learn that its text changed.
        /// </summary>
        public TimeSpan? OnsiteTimespan
        {
            get
            {
                return _OnsiteTimespan;
            }
            set
            {
                if (_OnsiteTimespan != value)
                {
                    _OnsiteTimespan = value;
                    NotifyChange("OnsiteTimespan");
                    NotifyChange("OnsiteTimespanDescription");
                }
            }
        }

        /// <summary>
        /// Builds text such as "1 day 2 hr 5 min" from the Days, Hours and Minutes components,
        /// keeping only those greater than zero. Seconds are ignored. For example, 1 day, 0 hours,
        /// 7 minutes and 40 seconds gives "1 day 7 min". A null span gives an empty string.
        /// </summary>
        public string OnsiteTimespanDescription
        {
            get
            {
                string description = "";
                if (OnsiteTimespan != null)
                {
                    if (OnsiteTimespan.Value.Days > 0)
                    {
                        description += $"{OnsiteTimespan.Value.Days} day ";
                    }

                    if (OnsiteTimespan.Value.Hours > 0)
                    {
                        description += $"{OnsiteTimespan.Value.Hours} hr ";
                    }

                    if (OnsiteTimespan.Value.Minutes > 0)
                    {
                        description += $"{OnsiteTimespan.Value.Minutes} min ";
                    }

                    // After trimming, an empty string means no component was above zero. That
                    // covers spans under one minute, such as 45 seconds, and negative spans, whose
                    // components are all zero or below. In both cases the text becomes "0 min".
                    if (description.Trim() == "")
                    {
                        description = "0 min";
                    }
                }
                return description.Trim();
            }
        }

        private DateTime? _TimeInCustomerSite;

        /// <summary>
        /// Besides its own name, this setter notifies TimeInCustomerSiteDate and
        /// TimeInCustomerSiteTime so that bindings on those names refresh too. The recalculation
        /// below runs even when the value did not change. The equality check in the OnsiteTimespan
        /// setter stops repeat notifications in that case.
        /// </summary>
        public DateTime? TimeInCustomerSite
        {
            get
            {
                return _TimeInCustomerSite;
            }
            set
            {
                if (_TimeInCustomerSite != value)
                {
                    _TimeInCustomerSite = value;
                    NotifyChange("TimeInCustomerSite");
                    NotifyChange("TimeInCustomerSiteDate");
                    NotifyChange("TimeInCustomerSiteTime");
                }

                //Calculate the onsitetimespan
                if (TimeInCustomerSite != null && TimeOutCustomerSite != null)
                {
                    if (TimeOutCustomerSite != null)
                    {
                        // The span is out time minus in time. For example, in at 09:15 and out at
                        // 10:40 gives 1:25, which is described as "1 hr 25 min".
                        OnsiteTimespan = TimeOutCustomerSite.Value.Subtract(TimeInCustomerSite.Value);
                    }
                }
            }
        }

        private DateTime? _TimeOutCustomerSite;

        /// <summary>
        /// Unlike TimeInCustomerSite, this setter notifies only its own name. It then applies the
        /// same both-times-present rule to recalculate OnsiteTimespan.
        /// </summary>
        public DateTime? TimeOutCustomerSite
        {
            get
            {
                return _TimeOutCustomerSite;
            }
            set
            {
                if (_TimeOutCustomerSite != value)
                {
                    _TimeOutCustomerSite = value;
                    NotifyChange("TimeOutCustomerSite");
                }

                //Calculate the onsitetimespan
                if (TimeInCustomerSite != null && TimeOutCustomerSite != null)
                {
                    if (TimeOutCustomerSite != null)
                    {
                        OnsiteTimespan = TimeOutCustomerSite.Value.Subtract(TimeInCustomerSite.Value);
                    }
                }
            }
        }

        private string _DriverNotes;

        public string DriverNotes
        {
            get
            {
                return _DriverNotes;
            }
            set
            {
                if (_DriverNotes != value)
                {
                    _DriverNotes = value;
                    NotifyChange("DriverNotes");
                }
            }
        }

        /// <summary>
        /// This is the backing field for DeliveredTag. The setter notifies only on a real change of
        /// the string value.
        /// </summary>
        private string deliveredTag;

        /// <summary>
        /// Used when the driver scans/inputs a new container tag against a Delivery Site order.
        /// </summary>
        public string DeliveredTag
        {
            get { return deliveredTag; }
            set
            {
                if (deliveredTag != value)
                {
                    deliveredTag = value;
                    NotifyChange("DeliveredTag");
                }
            }
        }

        private string removedTag;

        /// <summary>
        /// Used when the driver scans/inputs a new container tag against a Collection Site order.
        /// </summary>
        public string RemovedTag
        {
            get { return removedTag; }
            set
            {
                if (removedTag != value)
                {
                    removedTag = value;
                    NotifyChange("RemovedTag");
                }
            }
        }

        public bool IsManifestRequired { get; set; }

        /// <summary>
        /// JsonIgnore keeps the plain customer name out of serialized JSON. Only
        /// CustomerNameEncrypted, which Encrypt fills, is written. The same plain-and-Encrypted
        /// pairing applies to the site, address, phone, contact and coordinate properties below.
        /// </summary>
        [JsonIgnore]
        public string CustomerName { get; set; }

        public string CustomerNameEncrypted { get; set; }

        public string ARAccountCode { get; set; }
        public string SICCode { get; set; }
        public string SICCodeDescription { get; set; }
        public string EWCCode { get; set; }

        public int CustomerSiteId { get; set; }

        [JsonIgnore]
        public string SiteName { get; set; }

        public string SiteNameEncrypted { get; set; }

        [JsonIgnore]
        public string SiteArea { get; set; }

        public string SiteAreaEncrypted { get; set; }

        [JsonIgnore]
        public string HouseNumber { get; set; }

        public string HouseNumberEncrypted { get; set; }

        [JsonIgnore]
        public string Address1 { get; set; }

        public string Address1Encrypted { get; set; }

        [JsonIgnore]
        public string Address2 { get; set; }

        public string Address2Encrypted { get; set; }

        [JsonIgnore]
        public string Address3 { get; set; }

        public string Address3Encrypted { get; set; }

        [JsonIgnore]
        public string Address4 { get; set; }

        public string Address4Encrypted { get; set; }

        [JsonIgnore]
        public string Address5 { get; set; }

        public string Address5Encrypted { get; set; }

        [JsonIgnore]
        public string Postcode { get; set; }

        public string PostcodeEncrypted { get; set; }

        [JsonIgnore]
        public string TelNo { get; set; }

        public string TelNoEncrypted { get; set; }

        /// <summary>
        /// Latitude is a nullable double, but its stored form is the string LatitudeEncrypted.
        /// Encrypt converts the number to text before encrypting it, and Decrypt parses it back.
        /// </summary>
        [JsonIgnore]
        public double? Latitude { get; set; }

        public string LatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? Longitude { get; set; }

        /// <summary>
        /// These signature flags and pictures are JsonIgnore and have no encrypted counterpart.
        /// Their values are therefore not kept when the entity goes through JSON and back.
        /// </summary>
        [JsonIgnore]
        public bool SendSignaturesInlineWithJob { get; set; }

        [JsonIgnore]
        public PictureEntity DriverSignaturePicture { get; set; }

        [JsonIgnore]
        public PictureEntity CustomerSignaturePicture { get; set; }

        [JsonIgnore]
        public bool IsDisposalMaterialChangeDisabled { get; set; }

        public string LongitudeEncrypted { get; set; }

        [JsonIgnore]
        public string DestinationSiteName { get; set; }

        /// <summary>
        /// Validation is delegated to CoordinateHelper.ValidateCoordinate with the nullable pair.
        /// For an entity read back from JSON, Latitude and Longitude are only filled once Decrypt
        /// has run.
        /// </summary>
        public bool HasValidCoordinates
        {
            get
            {
                return CoordinateHelper.ValidateCoordinate(Latitude, Longitude);
            }
        }

        public double? ProximityMeters { get; set; }

        public string ContactNameEncrypted { get; set; }

        [JsonIgnore]
        public string ContactName { get; set; }

        public string ContactPhoneNumberEncrypted { get; set; }

        [JsonIgnore]
        public string ContactPhoneNumber { get; set; }
        
        public string ContactOtherPhoneNumberEncrypted { get; set; }

        [JsonIgnore]
        public string ContactOtherPhoneNumber { get; set; }

        public RequirementLevelEnum CustomerSignatureRequirement { get; set; }

        public string CustomerSignatureName { get; set; }

        /// <summary>
        /// Any name containing a non-whitespace character counts as captured. Null, empty or blank
        /// names do not.
        /// </summary>
        public bool IsCustomerSignatureNameCaptured
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CustomerSignatureName))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The setter compares arrays by reference. Assigning a new array with identical bytes
        /// still raises PropertyChanged, while changing the bytes inside the current array raises
        /// nothing.
        /// </summary>
        private byte[] _CustomerSignature;

        public byte[] CustomerSignature
        {
            get
            {
                return _CustomerSignature;
            }
            set
            {
                if (_CustomerSignature != value)
                {
                    _CustomerSignature = value;
                    NotifyChange("CustomerSignature");
                }
            }
        }

        /// <summary>
        /// A null array and a zero-length array are both treated as no signature captured.
        /// </summary>
        public bool IsCustomerSignatureCaptured
        {
            get
            {

                if (CustomerSignature == null || CustomerSignature.Length == 0)
                {
                    return false;
                }

                return true;

            }
        }

        /// <summary>
        /// Only the Required level makes a customer signature mandatory. Every other
        /// RequirementLevelEnum value yields false.
        /// </summary>
        public bool IsCustomerSignatureRequired
        {
            get
            {
                if (CustomerSignatureRequirement == RequirementLevelEnum.Required)
                {
                    return true;
                }
                return false;
            }
        }

        public int? CustomerSignatureNotCapturedReasonId { get; set; }

        /// <summary>
        /// A reason is counted only when the id is present and positive. Null, 0 and negative ids
        /// all give false.
        /// </summary>
        public bool IsCustomerNoSignatureReasonCaptured
        {
            get
            {
                if (CustomerSignatureNotCapturedReasonId != null)
                {
                    if (CustomerSignatureNotCapturedReasonId.Value > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The driver signature members below follow the same rules as the customer ones above.
        /// They apply the same whitespace check on the name, reference comparison on the bytes,
        /// null-or-empty capture test, Required-only requirement and positive reason id.
        /// </summary>
        public RequirementLevelEnum DriverSignatureRequirement { get; set; }

        public string DriverSignatureName { get; set; }

        public bool IsDriverSignatureNameCaptured
        {
            get
            {
                if (string.IsNullOrWhiteSpace(DriverSignatureName))
                {
                    return false;
                }

                return true;
            }
        }

        private byte[] _DriverSignature;

        public byte[] DriverSignature
        {
            get
            {
                return _DriverSignature;
            }
            set
            {
                if (_DriverSignature != value)
                {
                    _DriverSignature = value;
                    NotifyChange("DriverSignature");
                }
            }
        }

        public bool IsDriverSignatureCaptured
        {
            get
            {

                if (DriverSignature == null || DriverSignature.Length == 0)
                {
                    return false;
                }

                return true;

            }
        }

        public bool IsDriverSignatureRequired
        {
            get
            {
                if (DriverSignatureRequirement == RequirementLevelEnum.Required)
                {
                    return true;
                }
                return false;
            }
        }

        public int? DriverSignatureNotCapturedReasonId { get; set; }

        public bool IsDriverNoSignatureReasonCaptured
        {
            get
            {
                if (DriverSignatureNotCapturedReasonId != null)
                {
                    if (DriverSignatureNotCapturedReasonId.Value > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [JsonIgnore]
        public string Address
        {
            get
            {
                // Parts are joined in a fixed order from house number through postcode, and null
                // or empty parts are dropped. For example, "1", "X", null, "Y" becomes "1, X, Y".
                // Whitespace-only parts are not empty, so they are kept.
                string[] addressParts = [HouseNumber, Address1, Address2, Address3, Address4, Address5, Postcode];
                return string.Join(", ", addressParts.Where(x => !string.IsNullOrEmpty(x)));
            }
        }

        [JsonIgnore]
        public string DestinationAddress
        {
            get
            {
                string addressString = string.Empty;
                if (DestinationLocation != null)
                {
                    // The postcode is not part of this list, unlike in Address. When
                    // DestinationLocation is null, the result stays an empty string.
                    string[] addressParts = [DestinationLocation.HouseNumber, DestinationLocation.Address1, DestinationLocation.Address2, DestinationLocation.Address3, DestinationLocation.Address4, DestinationLocation.Address5];
                    addressString = string.Join(", ", addressParts.Where(x => !string.IsNullOrEmpty(x)));
                }

                return addressString;
            }
        }

        [JsonIgnore]
        public string Details
        {
            get
            {
                // A zero Quantity becomes an empty string and is then filtered out with the other
                // empty parts. Other quantities use double.ToString() with the current culture, so
                // 2.5 may print as "2.5" or "2,5" depending on the device.
                string[] detailsParts = [SiteName, ActionDescription, ContainerTypeDescription, Quantity == 0 ? "" : Quantity.ToString(), MaterialDescription];
                return string.Join(", ", detailsParts.Where(x => !string.IsNullOrEmpty(x)));
            }
        }

        /// <summary>
        /// Four- and five-character codes become "NN.NN", with a fifth character appended after "/"
        /// unless it is "0". For example, "1234" gives "12.34", "12340" gives "12.34", and "12345"
        /// gives "12.34/5". Codes of any other length are returned unchanged, and null or empty
        /// gives an empty string.
        /// </summary>
        public string FormattedSICCode
        {
            get
            {
                string formattedSICCode = string.Empty;

                if (!string.IsNullOrEmpty(SICCode))
                {
                    if (SICCode.Length == 4 || SICCode.Length == 5)
                    {
                        formattedSICCode = $"{SICCode.Substring(0, 2)}.{SICCode.Substring(2, 2)}";

                        if (SICCode.Length == 5 && SICCode.Substring(4, 1) != "0")
                        {
                            formattedSICCode += "/" + SICCode.Substring(4);
                        }
                    }
                    else
                    {
                        formattedSICCode = SICCode;
                    }
                }

                return formattedSICCode;
            }
        }

        /// <summary>
        /// Works like Address, but each flag chooses whether that part is included. The output
        /// order stays house number, address lines, then postcode whatever flags are set. Selected
        /// parts that are null or empty are still dropped when joining.
        /// </summary>
        public string CustomAddressBuilder(bool houseNumber, bool address1, bool address2, bool address3, bool address4, bool address5, bool postcode)
        {
            List<string> addresses = new List<string>();

            if (houseNumber)
            {
                addresses.Add(HouseNumber);
            }

            if (address1)
            {
                addresses.Add(Address1);
            }

            if (address2)
            {
                addresses.Add(Address2);
            }

            if (address3)
            {
                addresses.Add(Address3);
            }

            if (address4)
            {
                addresses.Add(Address4);
            }

            if (address5)
            {
                addresses.Add(Address5);
            }

            if (postcode)
            {
                addresses.Add(Postcode);
            }

            return string.Join(", ", addresses.Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// AuditAddress follows the same plain-and-Encrypted pattern. Encrypt and Decrypt carry it
        /// alongside the site address.
        /// </summary>
        [JsonIgnore]
        public string AuditAddress { get; set; }

        public string AuditAddressEncrypted { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        private bool _IsSelected;

        /// <summary>
        /// IsSelected has no JsonIgnore, so it is serialized through this public property. The
        /// setter notifies only on a real change.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    NotifyChange("IsSelected");
                }
            }
        }

        public int? SiteOrderId { get; set; }

        public int[] ServiceAgreementPriceIds { get; set; }
        public Guid SiteOrderGuid { get; set; }

        public Guid? GUID { get; set; }

        public bool IsWarranty { get; set; }

        public int? MaterialClassId { get; set; }

        public bool AllowQuantityBasedBreakdown { get; set; }

        public int? SupplierSiteId { get; set; }

        public int? CustomerTermsAndConditionsId { get; set; }

        public int? DriverTermsAndConditionsId { get; set; }

        public List<UnitOfMeasurement> DisposalUOMs { get; set; }

        /// <summary>
        /// The constructor is protected, so only derived job types can create instances. It adds
        /// nothing beyond the base constructor.
        /// </summary>
        protected JobEntity() : base()
        {

        }

        /// <summary>
        /// Method that returns the entity id.
        /// </summary>
        /// <returns>The entity id.</returns>
        public override int GetId()
        {
            // The entity id is JobId. It is separate from ParentId, which maps to ScheduleId.
            return JobId;
        }

        /// <summary>
        /// Method that sets the entity id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        public override void SetId(int id)
        {
            JobId = id;
        }

        /// <summary>
        /// Returns the synctype enum: this allows the entity to be differentiated from other entity types when synchronizing, i.e. to the Web services. This must be provided by all subclasses.
        /// </summary>
        /// <returns>Synchronization enum.</returns>
        public override SyncTypeEnum GetSyncType()
        {
            // Every job reports SyncTypeEnum.Job here, which separates it from other entity types
            // during synchronization.
            return SyncTypeEnum.Job;
        }

        /// <summary>
        /// Provides the functionality to configure if a job should produce an arrival notification.
        /// </summary>
        /// <returns>Job should provide autonotification.</returns>
        public override bool NotifyOnArrival()
        {
            // All jobs request an arrival notification unless a subclass overrides this again.
            return true;
        }

        /// <summary>
        /// Determines if the entity should be persisted.
        /// </summary>
        /// <returns>True if the entity should be persisted.</returns>
        public override bool Persist()
        {
            // Jobs always ask to be persisted.
            return true;
        }

        /// <summary>
        /// When no handler is attached, nothing happens. The name passed in is a plain string and
        /// must match the property name exactly, or bound views will not refresh that property.
        /// </summary>
        protected void NotifyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets a string representation of both the schedule i.e. one line description of all the jobs within the schedule.
        /// </summary>
        /// <returns>Returns a string.</returns>
        public override string GetDescription()
        {
            // Produces "TicketNo | CustomerName ( SiteName ) ". Null parts become empty text in
            // the concatenation. For an entity read from JSON, CustomerName and SiteName are only
            // populated after Decrypt.
            return TicketNo + " | " + CustomerName + " ( " + SiteName + " ) ";
        }

        /// <summary>
        /// Fills every *Encrypted property from its plain counterpart. This must run before JSON
        /// serialization, because the plain properties are JsonIgnore and would otherwise not be
        /// saved. Each coordinate pair is encrypted only when both values are present. If either is
        /// missing, the existing encrypted strings for that pair are left unchanged.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {

            ContactNameEncrypted = encryptor.Encrypt(ContactName);
            ContactPhoneNumberEncrypted = encryptor.Encrypt(ContactPhoneNumber);
            ContactOtherPhoneNumberEncrypted = encryptor.Encrypt(ContactOtherPhoneNumber);
            SiteNameEncrypted = encryptor.Encrypt(SiteName);
            SiteAreaEncrypted = encryptor.Encrypt(SiteArea);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            Address1Encrypted = encryptor.Encrypt(Address1);
            Address2Encrypted = encryptor.Encrypt(Address2);
            Address3Encrypted = encryptor.Encrypt(Address3);
            Address4Encrypted = encryptor.Encrypt(Address4);
            Address5Encrypted = encryptor.Encrypt(Address5);
            PostcodeEncrypted = encryptor.Encrypt(Postcode);
            TelNoEncrypted = encryptor.Encrypt(TelNo);
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            AuditAddressEncrypted = encryptor.Encrypt(AuditAddress);
            
            if (Latitude != null && Longitude != null)
            {
                // Coordinates are turned into strings with ToLanguageInvarientString before
                // encryption. Decrypt turns them back with ConvertToDouble, so these two
                // conversions must stay matched for the values to round-trip.
                LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }

            // The actioned coordinates use the same both-present rule and conversion as the site
            // coordinates.
            if (ActionedLatitude != null && ActionedLongitude != null)
            {
                ActionedLatitudeEncrypted = encryptor.Encrypt(ActionedLatitude.ToLanguageInvarientString());
                ActionedLongitudeEncrypted = encryptor.Encrypt(ActionedLongitude.ToLanguageInvarientString());
            }

            // The whole DestinationLocation is serialized to JSON and encrypted as one string. A
            // null location serializes to the JSON text "null", which Decrypt turns back into
            // null.
            DestinationLocationEncrypted = encryptor.Encrypt(JsonConvert.SerializeObject(DestinationLocation));

        }

        /// <summary>
        /// Reverses Encrypt and must be called after the entity is read from JSON. The plain string
        /// properties are overwritten with whatever the encryptor returns for each stored value.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {

            ContactName = encryptor.Decrypt(ContactNameEncrypted);
            ContactPhoneNumber = encryptor.Decrypt(ContactPhoneNumberEncrypted);
            ContactOtherPhoneNumber = encryptor.Decrypt(ContactOtherPhoneNumberEncrypted);
            SiteName = encryptor.Decrypt(SiteNameEncrypted);
            SiteArea = encryptor.Decrypt(SiteAreaEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            Address1 = encryptor.Decrypt(Address1Encrypted);
            Address2 = encryptor.Decrypt(Address2Encrypted);
            Address3 = encryptor.Decrypt(Address3Encrypted);
            Address4 = encryptor.Decrypt(Address4Encrypted);
            Address5 = encryptor.Decrypt(Address5Encrypted);
            Postcode = encryptor.Decrypt(PostcodeEncrypted);
            TelNo = encryptor.Decrypt(TelNoEncrypted);
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            AuditAddress = encryptor.Decrypt(AuditAddressEncrypted);


            // Coordinates are restored only when both encrypted strings are non-blank. Otherwise
            // Latitude and Longitude keep whatever values they already had.
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }

            // The actioned coordinates follow the same rule: both strings must be non-blank before
            // either value is replaced.
            if (!string.IsNullOrWhiteSpace(ActionedLatitudeEncrypted) && !string.IsNullOrWhiteSpace(ActionedLongitudeEncrypted))
            {
                ActionedLatitude = encryptor.Decrypt(ActionedLatitudeEncrypted).ConvertToDouble();
                ActionedLongitude = encryptor.Decrypt(ActionedLongitudeEncrypted).ConvertToDouble();
            }

            // The decrypted text is JSON written by Encrypt. It is deserialized back into an
            // AddressEntity, or into null when the stored text was "null".
            var destinationLocation = encryptor.Decrypt(DestinationLocationEncrypted);
            DestinationLocation = JsonConvert.DeserializeObject<AddressEntity>(destinationLocation);

        }

        public List<PrinterLine> CustomJobTicket { get; set; }

        /// <summary>
        /// ActionedLatitude and ActionedLongitude are JsonIgnore like the site coordinates. They
        /// reach storage only through their Encrypted strings.
        /// </summary>
        [JsonIgnore]
        public double? ActionedLatitude { get; set; }

        public string ActionedLatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? ActionedLongitude { get; set; }

        public string ActionedLongitudeEncrypted { get; set; }

        /// <summary>
        /// Applies the same coordinate validation as HasValidCoordinates, but to the actioned pair.
        /// </summary>
        public bool HasValidActionedLocation
        {
            get
            {
                return CoordinateHelper.ValidateCoordinate(ActionedLatitude, ActionedLongitude);
            }
        }

        public List<ContainerTypeMaterialCombinationEntity> ContainerTypeMaterialCombinations { get; set; }

        public int PageIndex { get; set; }

        [JsonIgnore]
        public AddressEntity DestinationLocation { get; set; }

        public string DestinationLocationEncrypted { get; set; }

        /// <summary>
        /// A missing destination returns false without calling the coordinate helper. Otherwise the
        /// destination's own latitude and longitude are validated.
        /// </summary>
        public bool HasValidDestinationLocation
        {
            get
            {
                if (DestinationLocation == null)
                {
                    return false;
                }

                return CoordinateHelper.ValidateCoordinate(DestinationLocation.Latitude, DestinationLocation.Longitude);
            }
        }

        /// <summary>
        /// Determines if the job has been paid for. 
        /// This is used to restrct batch creation for a job.
        /// </summary>
        public bool IsPaid { get; set; }

        /// <summary>
        /// The balance due for a specific job.
        /// </summary>
        public decimal? Balance { get; set; }

        /// <summary>
        /// Indicates if a job can only be actioned on the basis volume if disposal (y/N).
        /// </summary>
        public bool IsVolumeDisposal { get; set; }
    }
}
