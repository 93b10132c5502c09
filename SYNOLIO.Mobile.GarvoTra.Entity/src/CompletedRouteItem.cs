using System;
using System.Collections.Generic;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// A route item which has been completed by the driver. This is used to sync back the completed information for each route item to the server.
    /// </summary>
    [Serializable]
    public class CompletedRouteItem : IEncryptable
    {
        /// <summary>
        /// The id of the route visit 
        /// </summary>
        public int MarkerId { get; set; }

        /// <summary>
        /// The Globally Unique Identifier of the route visit
        /// </summary>
        public string MarkerGuid { get; set; }

        /// <summary>
        /// The name of the contact at a route visit
        /// </summary>
        [JsonIgnore]
        public string ContactName { get; set; }

        /// <summary>
        /// The encrypted name of the contact at a route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string ContactNameEncrypted { get; set; }

        /// <summary>
        /// The name of the site at a route visit
        /// </summary>
        [JsonIgnore]
        public string CustomerSiteName { get; set; }

        /// <summary>
        /// The encrypted name of the site at a route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string CustomerSiteNameEncrypted { get; set; }

        /// <summary>
        /// The name of the customer at a route visit
        /// </summary>
        [JsonIgnore]
        public string CustomerName { get; set; }

        /// <summary>
        /// The encrypted name of the customer at a route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string CustomerNameEncrypted { get; set; }

        /// <summary>
        /// The name of the address at a route visit
        /// </summary>
        [JsonIgnore]
        public string Address { get; set; }

        /// <summary>
        /// The encrypted name of the address at a route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string AddressEncrypted { get; set; }

        /// <summary>
        /// The position of the route visit within the route
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// The name of the house number at a route visit
        /// </summary>
        [JsonIgnore]
        public string HouseNumber { get; set; }

        /// <summary>
        /// The encrypted name of the house number at a route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string HouseNumberEncrypted { get; set; }

        /// <summary>
        /// The latitude of the route visit 
        /// </summary>
        [JsonIgnore]
        public double Latitude { get; set; }

        /// <summary>
        /// The encrypted latitude of the route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string LatitudeEncrypted { get; set; }

        /// <summary>
        /// The longitude of the route visit 
        /// </summary>
        [JsonIgnore]
        public double Longitude { get; set; }

        /// <summary>
        /// The encrypted longitude of the route visit to be populated prior to sending to encrypted storage
        /// </summary>
        public string LongitudeEncrypted { get; set; }

        /// <summary>
        /// The work item type for the route visit
        /// </summary>
        public WorkItemType WorkItemType { get; set; }

        public bool IsServiceRouteStopType => WorkItemType == WorkItemType.RouteVisit || WorkItemType == WorkItemType.RouteJob;

        /// <summary>
        /// The Information flags which affect the completion of the route visit e.g. the driver must scan a signature, the driver must take a photo before completing.
        /// </summary>
        public List<RouteItemFlagEntity> InformationFlags { get; set; }

        /// <summary>
        /// Indicates the order of the route was determined based on the driver's proximity to the locations, rather than being manually sequenced by a user.
        /// </summary>
        public bool IsProximityOrderedItems { get; set; }

        /// <summary>
        /// Range used to evaluate the GPS Matching result
        /// </summary>
        public double GPSMatchingRange { get; set; }

        /// <summary>
        /// Status used to evaluate the GPS Matching result
        /// </summary>
        public GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }

        /// <summary>
        /// Restores the plain fields from their encrypted copies after loading. The plain fields
        /// are JsonIgnore, so after deserialisation they hold nothing until this runs.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactName = encryptor.Decrypt(ContactNameEncrypted);
            CustomerSiteName = encryptor.Decrypt(CustomerSiteNameEncrypted);
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            Address = encryptor.Decrypt(AddressEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            // Coordinates are stored as encrypted strings and are parsed back to double here.
            Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
            Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
        }

        /// <summary>
        /// Must run before serialising, because only the *Encrypted properties reach JSON. Any
        /// plain value changed after this call is lost on save.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            ContactNameEncrypted = encryptor.Encrypt(ContactName);
            CustomerSiteNameEncrypted = encryptor.Encrypt(CustomerSiteName);
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            AddressEncrypted = encryptor.Encrypt(Address);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            // Culture-invariant formatting keeps the decimal separator stable, so Decrypt can
            // parse it on a device with a different locale.
            LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
            LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
        }

        /// <summary>
        /// Always throws. Callers must not use GetId on this type.
        /// </summary>
        public int GetId()
        {
            throw new NotImplementedException();
        }
    }
}
