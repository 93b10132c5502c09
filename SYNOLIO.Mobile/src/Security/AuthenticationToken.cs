using System.Runtime.Serialization;

namespace SYNOLIO.Security
{
    // The credentials sent with every service operation: the user name and the password as the
    // given encryptor encrypted it. The server reads the password back with the same encryptor.
    [DataContract]
    public class AuthenticationToken
    {
        public AuthenticationToken()
        {
        }

        public AuthenticationToken(string username, string password, IStringEncryptor encryptor)
        {
            Username = username;
            EncryptedPassword = encryptor.Encrypt(password);
        }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string EncryptedPassword { get; set; }
    }
}
