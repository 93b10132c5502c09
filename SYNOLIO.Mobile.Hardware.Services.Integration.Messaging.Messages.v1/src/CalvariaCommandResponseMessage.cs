/*
 * Server reply to a command request. It carries the command Name and the RequestId that ties it to
 * the request.
 */
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    using System;

    using SYNOLIO.Mobile.Hardware.Services.Interface;

    /// <summary>
    /// The Calvaria message.
    /// </summary>
    public class CalvariaCommandResponseMessage : ServerMessage, IResponseMessage
    {
        /// <summary>
        ///  The command.
        /// </summary>
        public string Name { get; set; }

        public Guid RequestId { get; set; }
    }
}
