/*
 * Server reply listing the lift records for a request.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class GetLiftsResponseMessage : ServerMessage, IResponseMessage
    {
        private readonly List<ILiftRecord> _results = new List<ILiftRecord>();
        /// <summary>
        /// The getter returns a fresh copy of the array on each call. The setter replaces the
        /// contents, and a null value throws from AddRange.
        /// </summary>
        public ILiftRecord[] Results { get { return _results.ToArray(); } set { _results.Clear(); _results.AddRange(value); } }
        public Guid RequestId { get; set; }
    }
}
