/*
 * Describes a supplier site with its address, contacts, coordinates, geofence radius, linked
 * outlets, and site-level signature and photo requirements. Personal and location data exist
 * twice: a plain property used in code, most of them marked JsonIgnore, and an Encrypted string.
 * Encrypt fills the Encrypted string from the plain property, and Decrypt restores the plain
 * property, so after loading from JSON the plain values exist only once Decrypt has run.
 * AddressAsOneLine and CustomAddressBuilder join the address parts for display. SupplierSiteId is
 * the entity id, and the overrides report driver sync, persistence and notification on arrival.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SupplierSiteEntity : SYNOLIO.Mobile.Entity.MobileEntity, IDeletableEntity, IEncryptable, ILocationEntity
    {
        public int SupplierSiteId { get; set; }

        public bool IsDeleted { get; set; }

        public string SiteName { get; set; }

        public string SiteNameEncrypted { get; set; }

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
        public string PostCode { get; set; }

        public string PostCodeEncrypted { get; set; }

        [JsonIgnore]
        public string TelNo { get; set; }

        public string TelNoEncrypted { get; set; }

        /// <summary>
        /// The coordinates are nullable. In JSON they travel only as LatitudeEncrypted and
        /// LongitudeEncrypted, turned into text by ToLanguageInvarientString before encryption.
        /// </summary>
        [JsonIgnore]
        public double? Latitude { get; set; }

        public string LatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? Longitude { get; set; }

        public string LongitudeEncrypted { get; set; }

        public double Distance { get; set; }

        public List<MaterialEntity> SiteMaterials { get; set; }

        public string ContactNameEncrypted { get; set; }

        [JsonIgnore]
        public string ContactName { get; set; }

        public string ContactPhoneNumberEncrypted { get; set; }

        [JsonIgnore]
        public string ContactPhoneNumber { get; set; }

        public string ContactOtherPhoneNumberEncrypted { get; set; }

        [JsonIgnore]
        public string ContactOtherPhoneNumber { get; set; }

        public string WasteCarrierLicenceNumber { get; set; }
        public bool IsExternal { get; set; }
        public SYNOLIO.Mobile.Entity.RequirementLevelEnum SiteSignatureRequirement { get; set; }
        public SYNOLIO.Mobile.Entity.RequirementLevelEnum SitePhotoRequirement { get; set; }
        public List<int> LinkedOutletIds { get; set; }

        public Guid GUID { get; set; }

        /// <summary>
        /// Reads the plain Latitude and Longitude, so for a site loaded from JSON it reflects real
        /// coordinates only after Decrypt has filled them.
        /// </summary>
        public bool HasValidCoordinates => CoordinateHelper.ValidateCoordinate(Latitude, Longitude);

        [XmlIgnore]
        [JsonIgnore]
        public string AddressAsOneLine
        {
            get
            {
                // Joins with a bare comma and drops parts that are null, empty or only whitespace.
                // House number 12, Address1 High St and post code AB1 give "12,High St,AB1".
                return string.Join(",", new[]
                {
                    HouseNumber,
                    Address1,
                    Address2,
                    Address3,
                    Address4,
                    Address5,
                    PostCode
                }.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }

        public double GeofenceRadius { get; set; }

        /// <summary>
        /// Each flag picks one part, in a fixed order from house number to post code. Null or empty
        /// parts among those chosen are dropped, but parts of only whitespace are kept, and the
        /// rest are joined with a comma and a space. With only address1 and postcode chosen and
        /// both filled, the result is "High St, AB1"; with all flags false it is an empty string.
        /// </summary>
        public string CustomAddressBuilder(bool houseNumber, bool address1, bool address2, bool address3, bool address4, bool address5, bool postcode)
        {
            var flatten = new List<string>();

            if (houseNumber)
                flatten.Add(HouseNumber);

            if (address1)
                flatten.Add(Address1);

            if (address2)
                flatten.Add(Address2);

            if (address3)
                flatten.Add(Address3);

            if (address4)
                flatten.Add(Address4);

            if (address5)
                flatten.Add(Address5);

            if (postcode)
                flatten.Add(PostCode);

            return string.Join(", ", flatten.Where(x => !string.IsNullOrEmpty(x)));
        }

        public override int GetId()
        {
            return SupplierSiteId;
        }

        public override void SetId(int id)
        {
            SupplierSiteId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
          return SyncTypeEnum.DriverSync;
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
            return SiteName;
        }

        #region IEncryptable

        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            // Each plain field, null included, goes straight to the encryptor, so what a null
            // becomes depends on the ISensitiveDataStringEncryptor implementation.
            ContactNameEncrypted = encryptor.Encrypt(ContactName);
            ContactPhoneNumberEncrypted = encryptor.Encrypt(ContactPhoneNumber);
            ContactOtherPhoneNumberEncrypted = encryptor.Encrypt(ContactOtherPhoneNumber);

            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            SiteNameEncrypted = encryptor.Encrypt(SiteName);
            Address1Encrypted = encryptor.Encrypt(Address1);
            Address2Encrypted = encryptor.Encrypt(Address2);
            Address3Encrypted = encryptor.Encrypt(Address3);
            Address4Encrypted = encryptor.Encrypt(Address4);
            Address5Encrypted = encryptor.Encrypt(Address5);
            PostCodeEncrypted = encryptor.Encrypt(PostCode);
            TelNoEncrypted = encryptor.Encrypt(TelNo);

            // The coordinates are encrypted only when both are present. Otherwise the earlier
            // encrypted values are left as they were, not cleared.
            if (Latitude != null && Longitude != null)
            {
                LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }
        }

        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactName = encryptor.Decrypt(ContactNameEncrypted);
            ContactPhoneNumber = encryptor.Decrypt(ContactPhoneNumberEncrypted);
            ContactOtherPhoneNumber = encryptor.Decrypt(ContactOtherPhoneNumberEncrypted);

            SiteName = encryptor.Decrypt(SiteNameEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            Address1 = encryptor.Decrypt(Address1Encrypted);
            Address2 = encryptor.Decrypt(Address2Encrypted);
            Address3 = encryptor.Decrypt(Address3Encrypted);
            Address4 = encryptor.Decrypt(Address4Encrypted);
            Address5 = encryptor.Decrypt(Address5Encrypted);
            PostCode = encryptor.Decrypt(PostCodeEncrypted);
            TelNo = encryptor.Decrypt(TelNoEncrypted);

            // Both encrypted strings must be non-blank; otherwise Latitude and Longitude keep
            // their current values.
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }
        }

        #endregion
    }
}
