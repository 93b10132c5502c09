/*
 * Models a point of interest whose address lines, postcode and coordinates are kept in two forms.
 * The plain properties are marked JsonIgnore, so only their encrypted string twins are written to
 * JSON. Encrypt fills the twins from the plain values and Decrypt fills the plain values back, so
 * after reading from JSON, Decrypt must run before Address, Latitude, Longitude or
 * HasValidCoordinates give real values. Encrypt must also run after any edit and before the entity
 * is serialized. The overrides give PointOfInterestId as the id, the Global sync type, and true
 * for arrival notification and persistence.
 */
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using System;
using SYNOLIO.GPSMatching;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class PointOfInterestEntity : StatusAwareMobileEntity, IEncryptable
    {
        public int PointOfInterestId { get; set; }
        public string Description { get; set; }

        /*
         * Used for encryption/decryption only.
         * Address1 and other Unencrypted address properties should be used throughout the app
         */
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

        public Guid GUID { get; set; }

        /// <summary>
        /// Address1 is always the start, with null treated as empty. Each later line and the
        /// postcode is added after ", " only when it is not blank or whitespace. For example, "1
        /// Main St", a blank Address2, "Town" and "AB1" give "1 Main St, Town, AB1". TrimStart then
        /// removes any leading whitespace.
        /// </summary>
        [JsonIgnore]
        public string Address
        {
            get
            {
                var address = Address1 ?? string.Empty;

                if (!string.IsNullOrWhiteSpace(Address2))
                {
                    address += ", " + Address2;
                }

                if (!string.IsNullOrWhiteSpace(Address3))
                {
                    address += ", " + Address3;
                }

                if (!string.IsNullOrWhiteSpace(Address4))
                {
                    address += ", " + Address4;
                }

                if (!string.IsNullOrWhiteSpace(Address5))
                {
                    address += ", " + Address5;
                }

                if (!string.IsNullOrWhiteSpace(PostCode))
                {
                    address += ", " + PostCode;
                }

                return address.TrimStart();
            }
        }

        [JsonIgnore]
        public double? Latitude { get; set; }
        public string LatitudeEncrypted { get; set; }

        [JsonIgnore]
        public double? Longitude { get; set; }
        public string LongitudeEncrypted { get; set; }
        
        public PointOfInterestType Type { get; set; }

        /// <summary>
        /// All six text fields are overwritten on every call, whatever the encrypted values hold.
        /// The coordinates are decrypted only when both encrypted strings are non-blank. If either
        /// is blank, Latitude and Longitude keep their current values, so a half-stored pair is
        /// never turned into a single coordinate.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            Address1 = encryptor.Decrypt(Address1Encrypted);
            Address2 = encryptor.Decrypt(Address2Encrypted);
            Address3 = encryptor.Decrypt(Address3Encrypted);
            Address4 = encryptor.Decrypt(Address4Encrypted);
            Address5 = encryptor.Decrypt(Address5Encrypted);
            PostCode = encryptor.Decrypt(PostCodeEncrypted);

            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted)
                && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }
        }

        /// <summary>
        /// The text fields are always re-encrypted. The coordinates are written only as a pair: if
        /// either Latitude or Longitude is null, neither encrypted field changes, and both keep
        /// whatever ciphertext they held before.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            Address1Encrypted = encryptor.Encrypt(Address1);
            Address2Encrypted = encryptor.Encrypt(Address2);
            Address3Encrypted = encryptor.Encrypt(Address3);
            Address4Encrypted = encryptor.Encrypt(Address4);
            Address5Encrypted = encryptor.Encrypt(Address5);
            PostCodeEncrypted = encryptor.Encrypt(PostCode);

            if (Latitude.HasValue
                && Longitude.HasValue)
            {
                LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }
        }

        public override int GetId()
        {
            return PointOfInterestId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Global;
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
            this.PointOfInterestId = id;
        }
        
        /// <summary>
        /// The result depends on the plain Latitude and Longitude, so it reflects the stored
        /// coordinates only after Decrypt has run.
        /// </summary>
        public bool HasValidCoordinates => CoordinateHelper.ValidateCoordinate(Latitude, Longitude);

        /// <summary>
        /// This is marked JsonIgnore, so it is never serialized and starts at 0 on every
        /// deserialized instance.
        /// </summary>
        [JsonIgnore]
        public double DistanceFromPosition { get; set; }
    }
}
