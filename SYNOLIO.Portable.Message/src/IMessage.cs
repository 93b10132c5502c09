/*
 * Base contract for every message: an optional transaction id, an acknowledgement flag, and
 * cloning.
 */
using System;

namespace SYNOLIO.Portable.Message
{
    public interface IMessage
    {
        Guid? TransactionId { get; set; }
        bool IsAckRequired { get; set; }

        IMessage Clone();
    }
}
