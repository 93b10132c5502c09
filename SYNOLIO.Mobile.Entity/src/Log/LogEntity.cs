using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Entity.Log
{
    /// <summary>
    /// A log record that is only sent out, never persisted or notified, and that has no id of its
    /// own.
    /// </summary>
    public class LogEntity : MobileEntity
    {
        /// <summary>
        /// Is Error
        /// </summary>
        public bool IsError { get; set; }
        /// <summary>
        /// Application Name
        /// </summary>
        public string ApplicationName { get; set; }
        /// <summary>
        /// Application Version
        /// </summary>
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// Webservice Hostname
        /// </summary>
        public string WebserviceHostName { get; set; }
        /// <summary>
        /// Webservice Name
        /// </summary>
        public string WebserviceName { get; set; }
        /// <summary>
        /// Webservice Version
        /// </summary>
        public string WebserviceVersion { get; set; }
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Device
        /// </summary>
        public string Device { get; set; }
        /// <summary>
        /// Message / Exception
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Stacktrace
        /// </summary>
        public string Stacktrace { get; set; }

        public override int GetId()
        {
            // Every log entry reports the id 0, and SetId discards any assigned id.
            return 0;
        }

        public override void SetId(int id)
        {
            // NOP
        }

        public override SyncTypeEnum GetSyncType()
        {
            // Out means the log entry goes to the office only.
            return SyncTypeEnum.Out;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        /// <summary>
        /// The message is used as the list description and may be null.
        /// </summary>
        public override string GetDescription()
        {
            return Message;
        }
    }
}
