/*
 * Message wrapper that carries an inner message, Basic-style credentials and version stamps.
 * SetAuthorization base64-encodes "username:password" into Authorization, and
 * GetAuthorizationValues decodes it back. SetVersions stamps three-part versions of this assembly
 * and of the record-interface assembly.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.Hardware.Services.Interface;
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public abstract class BasicAuthMessage : Message, IMessage, IBasicAuthMessage
    {
        /// <summary>
        /// Both are read once, when the type is loaded, and SetVersions uses them when no override
        /// is passed.
        /// </summary>
        public static readonly Version MessageAssemblyVersion = typeof(BasicAuthMessage).GetTypeInfo().Assembly.GetName().Version;
        public static readonly Version InterfaceAssemblyVersion = typeof(IRecord).GetTypeInfo().Assembly.GetName().Version;

        private static readonly Regex usernameValidation = new Regex(@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");

        public string Authorization { get; set; }

        public IMessage Message { get; set; }

        public string Version { get; set; }
        public string IVersion { get; set; }

        public BasicAuthMessage(IMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// Returns false, with both outputs null, when Authorization is null or empty, and invalid
        /// base64 throws FormatException from Convert. It splits at the first colon, so "a:b:c"
        /// gives username "a" and password "b:c", and a trailing colon gives an empty password.
        /// </summary>
        public bool GetAuthorizationValues(out string username, out string password)
        {
            username = null;
            password = null;

            if (string.IsNullOrEmpty(Authorization))
            {
                return false;
            }

            var bytes = Convert.FromBase64String(Authorization);
            var credentials = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            var indexOfseperator = credentials.IndexOf(':');
            if (indexOfseperator < 0)
            {
                throw new FormatException("Authorization property is not valid format for Basic Authorization");
            }

            username = credentials.Substring(0, indexOfseperator);
            password = indexOfseperator == credentials.Length - 1 ? "" : credentials.Substring(indexOfseperator + 1);

            return true;
        }

        public void SetAuthorization(string username, string password)
        {
            if (!usernameValidation.IsMatch(username))
            {
                throw new ArgumentException("Username must be in format [User]@[ApplicationId]");
            }

            var bytes = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username, password));
            Authorization = Convert.ToBase64String(bytes);
        }

        public void SetVersions(Version messageAssembly = null, Version interfaceAssembly = null)
        {
            Version = messageAssembly == null ? MessageAssemblyVersion.ToString(3) : messageAssembly.ToString(3);
            IVersion = interfaceAssembly == null ? InterfaceAssemblyVersion.ToString(3) : interfaceAssembly.ToString(3);
        }
    }
}
