/*
 * Queue identifiers for synced entities; the names after OutboundComplete are aliases, not extra
 * queues.
 */
namespace SYNOLIO.Mobile.Client.Sync
{
    public enum EntityQueue
    {
        Inbound,
        Outbound,
        Sent,
        InboundAndOutbound,
        OutboundError,
        OutboundComplete,
        /// <summary>
        /// Aliases: 0 (Inbound) covers SubmitAndReturn, MainQueue and RouteJob; 1 (Outbound) covers
        /// OutboundPending and Active; 2 (Sent) covers Forwarded and Completed; 4 (OutboundError)
        /// covers OutboundBlocked and Error. Completed is 2, not OutboundComplete's 5.
        /// </summary>
        OutboundPending = Outbound,
        Forwarded = Sent,
        OutboundBlocked = OutboundError,
        Error = OutboundError, Active = Outbound, Completed = Sent,
        SubmitAndReturn = Inbound, MainQueue = Inbound, RouteJob = Inbound
    }
}
