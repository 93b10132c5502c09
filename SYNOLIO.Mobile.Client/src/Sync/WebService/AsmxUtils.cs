/*
 * Builds an encrypted credential header value. Username, password, a hash field and the machine's
 * host name are joined with ":", encrypted with StringEncryptor, and returned as UTF-8 bytes of
 * the encrypted string.
 */
using System.Text;
using System.Net;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client.Sync.WebService
{
    public class AsmxUtils
    {
        private const string CredentialDelimiter = ":";

        public static byte[] GetUsernamePasswordHashHeaderValue(string username, string password, object[] toHash)
        {
            var hostName = Dns.GetHostName();
            var hash = string.Empty;

            // A null toHash leaves the hash field empty, giving "username:password::hostname"
            // before encryption.
            if (toHash != null)
            {
                hash = GetHash(toHash);
            }

            //---append username to the password, append HASH (if required) and then encrypt
            var credentials = username + CredentialDelimiter + password +
                              CredentialDelimiter + hash + CredentialDelimiter + hostName;

            var enc = new StringEncryptor();
            var credentialsEncrypted = enc.Encrypt(credentials);

            //---return as a byte[]
            return Encoding.UTF8.GetBytes(credentialsEncrypted);
        }

        public static string GetHash(object[] objs)
        {
            var hash = string.Empty;

            return hash;
        }
    }
}
