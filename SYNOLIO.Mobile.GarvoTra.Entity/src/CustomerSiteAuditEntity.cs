/*
 * Holds one customer site's identity, address, phone, coordinates and contact details together
 * with its list of site orders, and derives display strings from them. Most personal fields come
 * in pairs: the plain property is marked [JsonIgnore], so JSON carries only its Encrypted twin.
 * Encrypt copies plain values into the Encrypted fields, and Decrypt copies them back. Encrypt
 * must therefore run before serializing, and Decrypt after deserializing, for those values to
 * survive the trip. The order helpers and the comma-joined Containers, Tags and SerialNumbers all
 * read SiteOrders, flattening its items through GetSiteOrderItems. The MobileEntity overrides key
 * the entity by CustomerSiteId.
 */
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CustomerSiteAuditEntity : MobileEntity, IEncryptable
    {
        public int CustomerId { get; set; }
        public string AlternativeSearchReference { get; set; }
        public int CustomerSiteId { get; set; }
        /// <summary>
        /// Newtonsoft skips every [JsonIgnore] plain value, so after deserializing, this and its
        /// siblings stay null until Decrypt fills them from the Encrypted strings.
        /// </summary>
        [JsonIgnore]
        public string CustomerName { get; set; }
        public string CustomerNameEncrypted { get; set; }
        [JsonIgnore]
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
        public string PostcodeEncrypted { get; set; }
        [JsonIgnore]
        public string TelNo { get; set; }
        public string TelNoEncrypted { get; set; }
        [JsonIgnore]
        public double? Latitude { get; set; }
        public string LatitudeEncrypted { get; set; }
        [JsonIgnore]
        public double? Longitude { get; set; }
        public string LongitudeEncrypted { get; set; }
        /// <summary>
        /// Neither ignored nor encrypted, so it travels in JSON as a plain number.
        /// </summary>
        public double DistanceInKM { get; set; }
        [JsonIgnore]
        public string ContactName { get; set; }
        [JsonIgnore]
        public string ContactPhone { get; set; }
        [JsonIgnore]
        public string ContactOtherPhone { get; set; }
        public string ContactNameEncrypted { get; set; }
        public string ContactPhoneEncrypted { get; set; }
        public string ContactOtherPhoneEncrypted { get; set; }
        /// <summary>
        /// Every helper below reads this list directly, so it must be non-null before they are
        /// called; LINQ and foreach throw on a null source.
        /// </summary>
        public List<SiteOrderAuditEntity> SiteOrders { get; set; }

        public SiteOrderAuditEntity GetSiteOrderById(int siteOrderId)
        {
            // Returns null when no order has the id; with duplicate ids, the first in list order
            // wins.
            return SiteOrders.FirstOrDefault(s => s.SiteOrderId == siteOrderId);
        }

        public SiteOrderAuditEntity GetFirstCollectionOrder()
        {
            // Sorts by SiteOrderId first, so the result is the valid collection with the lowest id
            // regardless of list order: ids 5 (valid), 3 (not valid) and 4 (valid) give 4. Returns
            // null if none is valid.
            return SiteOrders.OrderBy(s => s.SiteOrderId).FirstOrDefault(s => s.IsValidCollection);
        }

        public List<SiteOrderItemAuditEntity> GetSiteOrderItems()
        {
            // Builds a new flat list on each call, so Containers, Tags and SerialNumbers each walk
            // all orders again; each order's SiteOrderItems must be non-null for AddRange.
            var items = new List<SiteOrderItemAuditEntity>();

            foreach (var item in SiteOrders)
                items.AddRange(item.SiteOrderItems);

            return items;
        }

        /// <summary>
        /// Lists distinct non-blank container types in first-seen order, compared case-sensitively:
        /// items Bin, blank, Skip and Bin give "Bin, Skip", and no items give an empty string. Tags
        /// and SerialNumbers below follow the same pattern.
        /// </summary>
        public string Containers
        {
            get
            {
                var list = new List<string>();
                foreach (var item in GetSiteOrderItems())
                {
                    if (!string.IsNullOrWhiteSpace(item.ContainerType) && !list.Contains(item.ContainerType))
                    {
                        list.Add(item.ContainerType);
                    }
                }
                return string.Join(", ", list);
            }
        }

        public string Tags
        {
            get
            {
                var list = new List<string>();
                foreach (var item in GetSiteOrderItems())
                {
                    if (!string.IsNullOrWhiteSpace(item.Tag) && !list.Contains(item.Tag))
                    {
                        list.Add(item.Tag);
                    }
                }
                return string.Join(", ", list);
            }
        }

        public string SerialNumbers
        {
            get
            {
                var list = new List<string>();
                foreach (var item in GetSiteOrderItems())
                {
                    if (!string.IsNullOrWhiteSpace(item.SerialNo) && !list.Contains(item.SerialNo))
                    {
                        list.Add(item.SerialNo);
                    }
                }
                return string.Join(", ", list);
            }
        }

        public string AddressLine
        {
            get
            {
                // Blank parts are dropped before joining, so HouseNumber 7, Address1 Line1,
                // Address2 null and PostCode P1 give "7, Line1, P1".
                var line = new string[] { HouseNumber, Address1, Address2, Address3, Address4, Address5, PostCode };

                return string.Join(", ", line.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }

        /// <summary>
        /// C# treats a null operand of + as empty, so with only Address2 set, Trim removes the
        /// leading space; both null give an empty string.
        /// </summary>
        public string StreetName => (Address1 + " " + Address2).Trim();

        public string HeaderLine
        {
            get
            {
                // Whitespace-only names are skipped, so with SiteName blank the result is just the
                // customer name, with no dash.
                var line = new string[] { CustomerName, SiteName };

                return string.Join(" - ", line.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }

        /// <summary>
        /// The site id doubles as the entity id, and SetId writes back into CustomerSiteId.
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
            // Unlike HeaderLine, this filter uses IsNullOrEmpty, so a whitespace-only name is
            // still joined with a " - " separator.
            var line = new string[] { CustomerName, SiteName };

            return string.Join(" - ", line.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// Set the encrypted properties of the entity using the unencrypted values.
        /// </summary>
        /// <param name="encryptor">A sensitive data encryptor object.</param>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            // Each plain value is passed to the encryptor as is, including null; what comes back
            // for null depends on the encryptor.
            CustomerNameEncrypted = encryptor.Encrypt(CustomerName);
            SiteNameEncrypted = encryptor.Encrypt(SiteName);
            HouseNumberEncrypted = encryptor.Encrypt(HouseNumber);
            Address1Encrypted = encryptor.Encrypt(Address1);
            Address2Encrypted = encryptor.Encrypt(Address2);
            Address3Encrypted = encryptor.Encrypt(Address3);
            Address4Encrypted = encryptor.Encrypt(Address4);
            Address5Encrypted = encryptor.Encrypt(Address5);
            PostcodeEncrypted = encryptor.Encrypt(PostCode);
            TelNoEncrypted = encryptor.Encrypt(TelNo);

            // Coordinates are encrypted only as a pair; if either is null, both Encrypted fields
            // keep whatever they held before.
            if (Latitude != null && Longitude != null)
            {
                LatitudeEncrypted = encryptor.Encrypt(Latitude.ToLanguageInvarientString());
                LongitudeEncrypted = encryptor.Encrypt(Longitude.ToLanguageInvarientString());
            }
        }

        /// <summary>
        /// Set the unecrypted properties of the entity using the encrypted values.
        /// </summary>
        /// <param name="encryptor">A sensitive data encryptor object.</param>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            CustomerName = encryptor.Decrypt(CustomerNameEncrypted);
            SiteName = encryptor.Decrypt(SiteNameEncrypted);
            HouseNumber = encryptor.Decrypt(HouseNumberEncrypted);
            Address1 = encryptor.Decrypt(Address1Encrypted);
            Address2 = encryptor.Decrypt(Address2Encrypted);
            Address3 = encryptor.Decrypt(Address3Encrypted);
            Address4 = encryptor.Decrypt(Address4Encrypted);
            Address5 = encryptor.Decrypt(Address5Encrypted);
            PostCode = encryptor.Decrypt(PostcodeEncrypted);
            TelNo = encryptor.Decrypt(TelNoEncrypted);

            // Both encrypted strings must be non-blank; otherwise Latitude and Longitude keep
            // their current values rather than being cleared.
            if (!string.IsNullOrWhiteSpace(LatitudeEncrypted) && !string.IsNullOrWhiteSpace(LongitudeEncrypted))
            {
                Latitude = encryptor.Decrypt(LatitudeEncrypted).ConvertToDouble();
                Longitude = encryptor.Decrypt(LongitudeEncrypted).ConvertToDouble();
            }
        }
    }
}
