using SYNOLIO.Mobile.Client.Persistance.Encryption;
using Newtonsoft.Json;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Site contact whose personal details are persisted only in encrypted form.
    /// </summary>
    public class ContactEntity : IEncryptable
    {
        /// <summary>
        /// The contacts name
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; }

        /// <summary>
        /// The encrypted contacts name to be populated prior to sending to encrypted storage
        /// </summary>
        public string NameEncrypted { get; set; }

        /// <summary>
        /// The contacts phone number
        /// </summary>
        [JsonIgnore]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The encrypted contacts phone number to be populated prior to sending to encrypted storage
        /// </summary>
        public string PhoneNumberEncrypted { get; set; }

        /// <summary>
        /// The contacts other phone number
        /// </summary>
        [JsonIgnore]
        public string OtherPhoneNumber { get; set; }

        /// <summary>
        /// The encrypted contacts other phone number to be populated prior to sending to encrypted storage
        /// </summary>
        public string OtherPhoneNumberEncrypted { get; set; }

        /// <summary>
        /// Call this before serialising. The plain properties are JsonIgnore, so unencrypted values
        /// never reach JSON.
        /// </summary>
        public void Encrypt(ISensitiveDataStringEncryptor encryptor)
        {
            NameEncrypted = encryptor.Encrypt(Name);
            PhoneNumberEncrypted = encryptor.Encrypt(PhoneNumber);
            OtherPhoneNumberEncrypted = encryptor.Encrypt(OtherPhoneNumber);
        }

        /// <summary>
        /// Call this after deserialising to fill the plain properties, which are empty until then.
        /// </summary>
        public void Decrypt(ISensitiveDataStringEncryptor encryptor)
        {
            Name = encryptor.Decrypt(NameEncrypted);
            PhoneNumber = encryptor.Decrypt(PhoneNumberEncrypted);
            OtherPhoneNumber = encryptor.Decrypt(OtherPhoneNumberEncrypted);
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
