/*
 * Holds a site order raised on the device, with its customer site, outlet, destination, service,
 * material, priority and agreement ids, plus free-text order details. It reports the DriverSend
 * sync type, is persisted, and gives no notification on arrival. The access contact travels in
 * JSON only as AccessContactEncrypted, and Encrypt and Decrypt fill each field from the other.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using System;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SiteOrderEntity : SYNOLIO.Mobile.Entity.MobileEntity, IEncryptable
    {
        public int SiteOrderId { get; set; }

        public int CustomerSiteId { get; set; }
        
        public int CompanyOutletId { get; set; }

        public int DestinationLocationId { get; set; }

        public int ServiceId { get; set; }

        public int MaterialId { get; set; }

        public DateTime ItemTimeStamp { get; set; }

        public int PriorityId { get; set; }

        public DateTime ProcessFrom { get; set; }

        public string CustomerOrderNo { get; set; }

        public string OrderBy { get; set; }

        /// <summary>
        /// Left out of JSON, so after deserialising it stays empty until Decrypt runs. Encrypt must
        /// run before serialising, or the contact is not carried at all.
        /// </summary>
        [JsonIgnore]
        public string AccessContact { get; set; }

        public string AccessContactEncrypted { get; set; }

        public int ServiceAgreementId { get; set; }

        public int MaterialClassId { get; set; }

        public int SysUserId { get; set; }

        public string Notes { get; set; }

        public Guid GUID { get; set; }

        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            AccessContactEncrypted = encryptor.Encrypt(AccessContact);
        }

        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            AccessContact = encryptor.Decrypt(AccessContactEncrypted);
        }

        public override int GetId()
        {
            return SiteOrderId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.DriverSend;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        public override void SetId(int id)
        {
            SiteOrderId = id;
        }
    }
}
