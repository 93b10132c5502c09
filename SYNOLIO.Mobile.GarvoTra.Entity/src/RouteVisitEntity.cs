/*
 * Models one visit on a route for the driver app: customer and address details, quantities,
 * lift-event counts, flags, signature and photo state, and GPS matching settings. Personal fields
 * are kept twice. The plain properties are marked JsonIgnore, and their string copies ending in
 * Encrypted or Encryted are what JSON carries. Encrypt fills the copies from the plain values and
 * Decrypt restores the plain values from them, so Encrypt belongs before writing and Decrypt after
 * reading. Address, AddressBlockOne, AddressBlockTwo, CustomerInfo, SearchString and
 * GetDescription are all built on each read from the plain fields, so they lack those values until
 * Decrypt has run. RouteVisitId also serves as Id, RouteItemId, WorkItemId, GPSMatchableItemId and
 * the MobileEntity id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using System.Text;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.GarvoTra.Entity.Extensions;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class RouteVisitEntity : StatusAwareMobileEntity, IRouteItemEntity, IGPSMatchableItem, IEncryptable
    {
        #region Constructors

        public RouteVisitEntity()
        {
        }
        #endregion
        
        /// <summary>
        /// Starts at double.MaxValue rather than null, so until a real distance is assigned the
        /// visit reads as being as far away as possible.
        /// </summary>
        public double? ProximityMeters { get; set; } = double.MaxValue;
        public Guid MarkerGuid { get; set; }
        public Guid? GUID { get; set; }

        #region Collection Entity Properties

        #region IRouteItemEntity Implementation
        /// <summary>
        /// The single key behind Id, RouteItemId, WorkItemId, GPSMatchableItemId, GetId and SetId;
        /// changing it changes all of them.
        /// </summary>
        public int RouteVisitId { get; set; }       
        public int Id => RouteVisitId;
        public int RouteItemId
        {
            get { return RouteVisitId;}
        }
        public int RouteId { get; set; }
        public int? RouteGroupId { get; set; }
        [JsonIgnore]
        public RouteGroupEntity RouteGroup { get; set; }
        public Boolean IsParentGroupComplete { get; set; }
        public DateTime? QueuedByDriverTimestamp { get; set; }
        public int SecondsUntilSentToServer { get; set; }
        public ActionedInformation ActionedInformation { get; set; }

        public string Notes { get; set; }
        public string DriverInstructions { get; set; }
        public string DriverNotes { get; set; }
        public string DriverFeedback { get; set; }

        public bool UseSeparateDriverFeedbackNotes { get; set; }


        // Vehicle
        public int VehicleId { get; set; }

        #region Co-ords

        /// <summary>
        /// Checks the plain Latitude and Longitude. After JSON loading these are filled only by
        /// Decrypt, so the result before then depends on those being set.
        /// </summary>
        public bool HasValidCoordinates
        {
            get { return CoordinateHelper.ValidateCoordinate(Latitude, Longitude); }
        }

        /// <summary>
        /// The site-area coordinates have no encrypted copy and travel as plain values, so this
        /// check works without decrypting.
        /// </summary>
        public bool HasValidCustomerSiteAreaCoordinates
        {
            get { return CoordinateHelper.ValidateCoordinate(CustomerSiteAreaLatitude, CustomerSiteAreaLongitude); }
        }

        #endregion


        // Reject Information
        public int? RejectReasonId { get; set; }
        public string RejectReasonDescription { get; set; }
        public string RejectReasonAdditionalNotes { get; set; }

        // Container Type Information
        public int ContainerTypeId { get; set; }
        public string ContainerTypeDescription { get; set; }

        // Material Information
        public string MaterialDescription { get; set; }

        // Quantity Information
        public double PlannedQuantity { get; set; }

        /// <summary>
        /// Not stored anywhere: it returns the MatchedLiftEvents count as a double. Setting
        /// MatchedLiftEvents is the only way to change the actual quantity.
        /// </summary>
        public double ActualQuantity
        {
            get { return MatchedLiftEvents; }
        }
        public bool RequiresQuantity { get; set; }


        // Customer Information
        public int? CustomerSiteId { get; set; }

        /// <summary>
        /// Sensitive text below comes in pairs. The plain property is skipped by JSON, and the
        /// Encrypted one next to it is what gets sent and stored.
        /// </summary>
        [JsonIgnore]
        public string CustomerName { get; set; }

        public string CustomerNameEncrypted { get; set; }

        [JsonIgnore]
        public string CustomerSiteName { get; set; }

        public string CustomerSiteNameEncrypted { get; set; }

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

        /// <summary>
        /// AddressLine5Encryted and AddressLine6Encryted are the exact names Encrypt, Decrypt and
        /// the JSON keys use. Renaming one changes the serialised field and breaks reading data
        /// that already exists.
        /// </summary>
        public string AddressLine5Encryted { get; set; }

        [JsonIgnore]
        public string AddressLine6 { get; set; }

        public string AddressLine6Encryted { get; set; }

        [JsonIgnore]
        public string PostCode { get; set; }

        public string PostCodeEncrypted { get; set; }

        [JsonIgnore]
        public string LongFormatAddress { get; set; }

        public string LongFormatAddressEncrypted { get; set; }

        [JsonIgnore]
        public string ShortFormatAddress { get; set; }

        public string ShortFormatAddressEncrypted { get; set; }

        /// <summary>
        /// Coordinates travel as encrypted strings in LatitudeEncrypted and LongitudeEncrypted.
        /// This double is filled by Decrypt only when both strings are present.
        /// </summary>
        [JsonIgnore]
        public double? Latitude { get ; set; }

        public string LatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? Longitude { get; set; }

        public string LongitudeEncrypted { get ; set ; }

      

        public string CustomerSiteAreaDescription { get; set; }

        public double? CustomerSiteAreaLatitude { get; set; }
        public double? CustomerSiteAreaLongitude { get; set; }

        [JsonIgnore]
        public string Address
        {
            get
            {
                // Each non-empty part from AddressLine1 to AddressLine6 is followed by ", ", then
                // PostCode is added with no separator. HouseNumber is not included. Example:
                // AddressLine1 "1 High St", AddressLine3 "Town", no PostCode gives "1 High St,
                // Town, ", which the final trim turns into "1 High St, Town".
                string str = (AddressLine1);
                if (!string.IsNullOrEmpty(str))
                {
                    str = str + ", ";
                }
                if (!string.IsNullOrEmpty(AddressLine2))
                {
                    str = str + $"{AddressLine2}, ";
                }

                if (!string.IsNullOrEmpty(AddressLine3))
                {
                    str = str + $"{AddressLine3}, ";
                }

                if (!string.IsNullOrEmpty(AddressLine4))
                {
                    str = str + $"{AddressLine4}, ";
                }

                if (!string.IsNullOrEmpty(AddressLine5))
                {
                    str = str + $"{AddressLine5}, ";
                }

                if (!string.IsNullOrEmpty(AddressLine6))
                {
                    str = str + $"{AddressLine6}, ";
                }

                if (!string.IsNullOrEmpty(PostCode))
                {
                    str = str + $"{PostCode}";
                }

                // With every part empty, str is still whatever AddressLine1 held, so the result
                // can be null or empty. The trim only runs when there is real text.
                if(!string.IsNullOrWhiteSpace(str))
                {
                    str = str.Trim().TrimEnd(',');
                }

                return str;
            }
        }

        [JsonIgnore]
        public string ContactName { get; set; }
        [JsonIgnore]
        public string ContactPhone { get; set; }
        [JsonIgnore]
        public string ContactOtherPhone { get; set; }
        public string ContactNameEncrypted { get; set; }
        public string ContactPhoneEncrypted { get; set; }
        public string ContactOtherPhoneEncrypted { get; set; }

        [JsonIgnore]
        public string AddressBlockOne
        {
            get
            {
                // Joins HouseNumber, AddressLine1 and AddressLine2 with ", ", skipping empty
                // parts. Example: HouseNumber "12", empty AddressLine1, AddressLine2 "Hill" gives
                // "12, Hill". If all three are empty the result is "", never null.
                StringBuilder addressLine = new StringBuilder();

                if (!string.IsNullOrEmpty(HouseNumber))
                {
                    addressLine.Append(HouseNumber);
                }

                if (!string.IsNullOrEmpty(AddressLine1))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(AddressLine1);
                }

                if (!string.IsNullOrEmpty(AddressLine2))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(AddressLine2);
                }

               
                return addressLine.ToString();
            }
        }

        [JsonIgnore]
        public string AddressBlockTwo
        {
            get
            {
                // Covers the rest of the address, AddressLine3 to AddressLine6 and then PostCode,
                // with the same skip-empty joining as AddressBlockOne. Shown together, the two
                // blocks include every address part.
                StringBuilder addressLine = new StringBuilder();

                if (!string.IsNullOrEmpty(AddressLine3))
                {
                    addressLine.Append(AddressLine3);
                }

                if (!string.IsNullOrEmpty(AddressLine4))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(AddressLine4);
                }

                if (!string.IsNullOrEmpty(AddressLine5))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(AddressLine5);
                }

                if (!string.IsNullOrEmpty(AddressLine6))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(AddressLine6);
                }

                if (!string.IsNullOrEmpty(PostCode))
                {
                    if (addressLine.Length > 0)
                    {
                        addressLine.Append(", ");
                    }

                    addressLine.Append(PostCode);
                }

                return addressLine.ToString();
            }
        }

        // Site Access Hours
        public List<AccessTime> AccessTimes { get; set; }


        public bool IsCallout { get; set; }
        public bool IsCalloutAccepted { get; set; }
        public bool IsDeallocated { get; set; }


        /// <summary>
        /// If true, when the visit is completed in the driver app, don't service the site.
        /// </summary>
        public bool IsUnservicedOnComplete { get; set; }

        /// <summary>
        /// If true, when the visit is completed in the driver app, the visits RouteItemId will be overlayed back onto the item app.
        /// </summary>
        public bool ShouldAddRouteItemIdOverlay { get; set; }

        /// <summary>
        /// If true, the visit has been modified at the driver app end and the item app only needs to accept changes.  Changes won't be
        /// overwritten by the item app's data.
        /// </summary>
        /// If a visit is not IsModifiedByDriver, and another visit with the same SiteOrderId was completed on a different route,
        /// this visit will become NON-Actionable.
        public bool IsModifiedByDriver { get; set; }

        #region Site Order Items

        public List<SiteOrderItemEntity> SiteOrderItems { get; set; }

        #endregion

        #region Information Flags

        // -- List of RouteItemFlagEntity objects to maintain backward compatability.
        public List<RouteItemFlagEntity> InformationFlags { get; set; }

        public bool IsActionable 
        { 
            get
            {
                // A null or empty flag list counts as actionable. A single flag with
                // IsActionPrevented set makes the whole visit non-actionable.
                if(InformationFlags?.Count > 0)
                {
                    if (InformationFlags.Any(f => f.IsActionPrevented))
                    {
                        return false;
                    }
                }
              
                return true;
            } 
        }

        #endregion

        /// <summary>
        /// If not null, the location note for driving directions.
        /// </summary>
        public string LocationNote { get; set; }

        /// <summary>
        /// If true, the visit has been selectively reset and resent as an invalid entity. -- currently only done for quantity changes.
        /// </summary>
        public bool IsResentAfterCompletion { get; set; }

        public bool IsContainerBased { get; set; }

        public List<int> AssociatedContainerIds { get; set; }

        public List<RouteVisitAssociatedContainerTypeEntity> AssociatedContainers { get; set; }

        public List<int> AssociatedWorkItemExtrasIds { get; set; }

        #endregion

        public int SiteOrderId { get; set; }
        
        public int ServiceId { get; set; }
        public int ServiceAgreementId { get; set; }

        // -- Indicates that the visit has LiftEvents matched to it.  Used for a speed optimisation 
        public bool HasLiftEventsMatched { get; set; }

        // -- Indicates the number of lies events the employee has matched against this visit.
        public int MatchedLiftEvents { get; set; }

        public int NonBillableLiftEvents { get; set; }


        public bool IsSignatureRequired { get; set; }
        public byte[] Signature { get; set; }
        /// <summary>
        /// True if the flag was set or if Signature holds any bytes. Setting this to false while
        /// Signature holds data still reads back true.
        /// </summary>
        public bool IsSignatureCaptured { get { return isSignatureCaptured || (Signature != null && Signature.Length > 0); } set { isSignatureCaptured = value; } }
        private bool isSignatureCaptured;
        public bool IsPhotoCaptureRequired { get; set; }
        public bool IsPhotoCaptured { get; set; }
        public int? AttachmentId { get; set; }

        #region CompleteAction



        public int ActionId { get; set; }
        public string ActionDescription { get; set; }


        #endregion

        #endregion

        #region IWorkItemEntity Implementation

        public int WorkItemId
        {
            get { return RouteVisitId; }
        }
        
        public int Position { get; set; }
        public string WorkItemName
        {
            get { return CustomerSiteName; }
        }
        public string CustomerInfo
        {
            get
            {
                // There are 2 different types of "info" that can come through on the site, depending on the customer, so we need to be able to show both.
                // If the 2 strings are the same, or one is null, there is no reason to show both on a single row, so just show one
                if (string.IsNullOrEmpty(CustomerSiteName) 
                    || string.IsNullOrEmpty(CustomerName) 
                    || !CustomerSiteName.Trim().ToLower().Contains(CustomerName.Trim().ToLower()))
                {
                    // Reached when either name is empty, or when the site name, trimmed and
                    // lower-cased, does not contain the customer name. Example: site "North Yard"
                    // with customer "Acme" gives both names joined by " + ". Site "Acme Depot"
                    // with customer "acme" skips this branch and returns just the site name.
                    return new[] {CustomerSiteName, CustomerName}.SafeJoin(" + ");
                }

                return  CustomerSiteName;
            }
        }
        public WorkItemType WorkItemType
        {
            get { return WorkItemType.RouteVisit; }
        }
        
        public bool IsComplete { get; set; }

        public bool WasCompletedByAnotherDevice { get; set; }

        public bool WasRejectedByAnotherDevice { get; set; }



        #endregion

        #region IGPSMatchableItem Implementation

        public int GPSMatchableItemId
        {
            get { return RouteVisitId; }
        }
        public bool DisableAutoGPSMatching { get; set; }
        public double? DistanceToNeighbour { get; set; }
        public double? GPSMatchingRange { get; set; }
        public GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }

       





        #endregion

        #region IChildMobileEntity Implementation

        /// <summary>
        /// The parent of a visit is its route; reading or writing ParentId goes straight to
        /// RouteId.
        /// </summary>
        public int ParentId
        {
            get { return RouteId; }
            set { RouteId = value; }
        }

        #endregion

        #region MobileEntity Implementation

        public override int GetId()
        {
            return RouteVisitId;
        }

        public override void SetId(int id)
        {
            RouteVisitId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.WorkItemManager;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            // Builds the text from the customer name, then the house number and Address joined by
            // a space. Empty parts are left out of the " - " join. Example: no CustomerName,
            // HouseNumber "12", Address "High St" gives "12 High St". With HouseNumber "12" and an
            // empty Address the second part is "12 ".
            string[] descriptionFields = new string[] { CustomerName, (string.IsNullOrEmpty(HouseNumber)) ? Address : HouseNumber + " " + Address };

            return string.Join(" - ", descriptionFields.Where(s => !string.IsNullOrEmpty(s)));
        }

        #endregion

        /// <summary>
        /// Copies every plain sensitive field into its encrypted counterpart. Each text field is
        /// always overwritten with whatever the encryptor returns for it, null input included.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            //This will be null when initially sending the Mobile App a list of visits; set the encrypted values so we have something to send back.
            ContactNameEncrypted = encryptor.Encrypt(ContactName);
            ContactPhoneEncrypted = encryptor.Encrypt(ContactPhone);
            ContactOtherPhoneEncrypted = encryptor.Encrypt(ContactOtherPhone);
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            CustomerSiteNameEncrypted = encryptor.Encrypt(CustomerSiteName);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            AddressLine1Encrypted = encryptor.Encrypt(AddressLine1);
            AddressLine2Encrypted = encryptor.Encrypt(AddressLine2);
            AddressLine3Encrypted = encryptor.Encrypt(AddressLine3);
            AddressLine4Encrypted = encryptor.Encrypt(AddressLine4);
            AddressLine5Encryted = encryptor.Encrypt(AddressLine5);
            AddressLine6Encryted = encryptor.Encrypt(AddressLine6);
            PostCodeEncrypted = encryptor.Encrypt(PostCode);
            LongFormatAddressEncrypted = encryptor.Encrypt(LongFormatAddress);
            ShortFormatAddressEncrypted = encryptor.Encrypt(ShortFormatAddress);


            // Coordinates are converted with ToLanguageInvarientString and then encrypted, but
            // only when both are present. If either is missing, the existing LatitudeEncrypted and
            // LongitudeEncrypted values are left as they were.
            if (Latitude != null && Longitude != null)
            {
                LatitudeEncrypted = encryptor.Encrypt((Latitude.ToLanguageInvarientString()));
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }

        }

        /// <summary>
        /// Does the reverse of Encrypt: it overwrites each plain sensitive field with whatever the
        /// encryptor returns for its stored counterpart.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactName = encryptor.Decrypt(ContactNameEncrypted);
            ContactPhone = encryptor.Decrypt(ContactPhoneEncrypted);
            ContactOtherPhone = encryptor.Decrypt(ContactOtherPhoneEncrypted);
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            CustomerSiteName = encryptor.Decrypt(CustomerSiteNameEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            AddressLine1 = encryptor.Decrypt(AddressLine1Encrypted);
            AddressLine2 = encryptor.Decrypt(AddressLine2Encrypted);
            AddressLine3 = encryptor.Decrypt(AddressLine3Encrypted);
            AddressLine4 = encryptor.Decrypt(AddressLine4Encrypted);
            AddressLine5 = encryptor.Decrypt(AddressLine5Encryted);
            AddressLine6 = encryptor.Decrypt(AddressLine6Encryted);
            PostCode = encryptor.Decrypt(PostCodeEncrypted);
            LongFormatAddress = encryptor.Decrypt(LongFormatAddressEncrypted);
            ShortFormatAddress = encryptor.Decrypt(ShortFormatAddressEncrypted);

            // Both encrypted strings must be non-blank before the coordinates are decrypted and
            // converted with ConvertToDouble. Otherwise Latitude and Longitude keep their current
            // values.
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }
        }
        public bool PromptForWeightOnManualLifts { get; set; }
        
        // -- Indicates the time that the item was set as completed.  Used for outbound hub messages
        public DateTime CompletedTimestamp { get; set; }

        public List<SafetyFormEntity> SafetyForms { get; set; }
        public RouteVisitActionSource RouteVisitActionSource { get; set; }
        public string SearchString          
        {
            get 
            {
                // Builds one space-separated string for text search from CustomerInfo, HouseNumber
                // and the address, then PlannedQuantity, container type and material, all
                // lower-cased except the quantity. It uses LongFormatAddress, or Address when that
                // is blank. Null parts add nothing but keep their separating space. Any exception
                // while building it gives "".
                try
                {
                    return string.Join(" ",
                    CustomerInfo?.ToLower(),
                    HouseNumber?.ToLower(),
                    !string.IsNullOrWhiteSpace(LongFormatAddress) ? LongFormatAddress.ToLower() : Address?.ToLower(),
                    PlannedQuantity.ToString(),
                    ContainerTypeDescription?.ToLower(),
                    MaterialDescription?.ToLower());
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        public List<WorkItemAppliedExtraEntity> WorkItemAppliedExtras { get; set; }

        public bool IsNewCustomer { get; set; }

        public List<JobPriceEntity> RouteVisitPrices { get; set; }

        public bool IsShredded { get; set; }

      

      
    }
}
