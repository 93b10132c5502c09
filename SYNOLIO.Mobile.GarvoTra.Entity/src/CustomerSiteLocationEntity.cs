/*
 * Holds a customer site's location: customer and site names, address lines, postcode and
 * coordinates. Each plain value is JSON-ignored and paired with an Encrypted string that Encrypt
 * fills and Decrypt reads back. Coordinates are plain doubles here, so they are encrypted on every
 * call. Besides the stored data, it carries XML-ignored working values (a relevancy score and a
 * distance) and formats a one-line address. It also formats the site name with a distance, falling
 * back to "??" when CoordinateHelper rejects the coordinates. The MobileEntity overrides key it by
 * CustomerSiteId.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using System.Linq;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CustomerSiteLocationEntity : MobileEntity, IEncryptable
    {
        public int CustomerId { get; set; }
        /// <summary>
        /// [JsonIgnore] keeps each plain value out of JSON, leaving the Encrypted string beside it
        /// as the serialized form.
        /// </summary>
        [JsonIgnore]
        public string CustomerName { get; set; }
        public string CustomerNameEncrypted { get; set; }
        public int CustomerSiteId { get; set; }
        [JsonIgnore]
        public string SiteName { get; set; }
        public string SiteNameEncrypted { get; set; }
        public int LocationId { get; set; }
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
        /// <summary>
        /// Not nullable: an unset coordinate reads as 0 and is still encrypted.
        /// </summary>
        [JsonIgnore]
        public double Latitude { get; set; }
        public string LatitudeEncrypted { get; set; }
        [JsonIgnore]
        public double Longitude { get; set; }
        public string LongitudeEncrypted { get; set; }

        /// <summary>
        /// Delegates to CoordinateHelper.ValidateCoordinate; SiteNameDistance makes the same call
        /// to decide whether to print a distance.
        /// </summary>
        public bool HasValidCoordinates
        {
            get { return CoordinateHelper.ValidateCoordinate(Latitude, Longitude); }
        }

        /// <summary>
        /// XmlIgnore keeps these working values, and the derived strings below, out of
        /// XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public int RelevancyScore { get; set; }

        [XmlIgnore]
        public double DistanceFromSource { get; set; }

        [XmlIgnore]
        public string AddressAsOneLine
        {
            get
            {
                // Joins with a bare comma and no space: HouseNumber 7, Address1 Line1 and PostCode
                // P1, with the other lines blank, give "7,Line1,P1".
                var line = new string[] { HouseNumber, Address1, Address2, Address3, Address4, Address5, PostCode };
                return string.Join(",", line.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }

        [XmlIgnore]
        public string SiteNameDistance
        {
            get
            {
                // The distance is printed with one decimal only when the coordinates validate:
                // SiteName Yard with DistanceFromSource 3.46 gives "Yard, 3.5", otherwise "Yard,
                // ??".
                if (CoordinateHelper.ValidateCoordinate(Latitude, Longitude))
                    return string.Format("{0}, {1:0.0}", SiteName, DistanceFromSource);
                else
                    return string.Format("{0}, ??", SiteName);
            }
        }

        /// <summary>
        /// Keyed by CustomerSiteId, not LocationId.
        /// </summary>
        public override int GetId()
        {
            return CustomerSiteId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Receivable;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override void SetId(int id)
        {
            CustomerSiteId = id;
        }

        public override string GetDescription()
        {
            var line = new string[] { CustomerName, SiteName };

            return string.Join(" - ", line.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// Set the encrypted properties of the entity using the unencrypted values.
        /// </summary>
        /// <param name="encryptor">A sensitive data encryptor object.</param>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            // HouseNumber and PostCode are encrypted here and decrypted below with the address lines.
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            SiteNameEncrypted = encryptor.Encrypt(SiteName);
            Address1Encrypted = encryptor.Encrypt(Address1);
            Address2Encrypted = encryptor.Encrypt(Address2);
            Address3Encrypted = encryptor.Encrypt(Address3);
            Address4Encrypted = encryptor.Encrypt(Address4);
            Address5Encrypted = encryptor.Encrypt(Address5);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            PostCodeEncrypted = encryptor.Encrypt(PostCode);

            // Written on every call, since the doubles always have a value; the string form comes
            // from ToLanguageInvarientString.
            LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
            LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
        }

        /// <summary>
        /// Set the unecrypted properties of the entity using the encrypted values.
        /// </summary>
        /// <param name="encryptor">A sensitive data encryptor object.</param>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            SiteName = encryptor.Decrypt(SiteNameEncrypted);
            Address1 = encryptor.Decrypt(Address1Encrypted);
            Address2 = encryptor.Decrypt(Address2Encrypted);
            Address3 = encryptor.Decrypt(Address3Encrypted);
            Address4 = encryptor.Decrypt(Address4Encrypted);
            Address5 = encryptor.Decrypt(Address5Encrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            PostCode = encryptor.Decrypt(PostCodeEncrypted);

            // If either encrypted coordinate is blank, the block is skipped, and Latitude and
            // Longitude keep their existing values (0 on a new instance).
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }
        }
    }
}
