using System;

namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller
{
    /// <summary>
    /// Parameters for GET request for client installer
    /// </summary>
    public class GetRequestParameters
    {
        /// <summary>
        /// Client platform.
        /// </summary>
        public ClientPlatform Platform { get; set; }

        /// <summary>
        /// Version value parsed from <see cref="Version"/>.
        /// </summary>
        public System.Version VersionValue
        {
            // Parsed on every read, so it returns null whenever Version is empty or does not
            // parse.
            get { return ParseVersionString(this.Version); }
            // Setting null here throws, because ToString is called on the value.
            set { this.Version = value.ToString(); }
        }

        /// <summary>
        /// Latest version currently installed on client
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Amount of the binary the client already has
        /// </summary>
        public long Offset { get; private set; }

        /// <summary>
        /// Offset has a private setter, so this method is the only way to set it; the value is not
        /// range-checked.
        /// </summary>
        public void SetOffset(long offset)
        {
            Offset = offset;
        }

        System.Version ParseVersionString(string versionString)
        {
            if (string.IsNullOrEmpty(versionString)) return null;

            // The version numbered can include build number so need to trim this off
            int index = versionString.IndexOf("-");
            // Keeps only the text before the first hyphen, so "2.1.0-45" parses as 2.1.0.
            if (index >= 0) versionString = versionString.Substring(0, index);

            System.Version version;
            bool isVersionValid = System.Version.TryParse(versionString, out version);
            if (isVersionValid) return version;
            else return null;
        }
    }
}
