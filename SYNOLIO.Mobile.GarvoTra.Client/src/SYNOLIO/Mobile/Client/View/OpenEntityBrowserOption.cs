/*
 * Names the entity lists a browser can open, with three alias names for earlier values.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public enum OpenEntityBrowserOption
    {
        Inbound,
        OutboundPending,
        OutboundRetrying,
        Sent,
        OutboundError,
        /// <summary>
        /// Active equals Inbound, so a switch with case labels for both names does not compile.
        /// </summary>
        Active = Inbound,
        OutboundSent = Sent,
        OutboundBlocked = OutboundError
    }
}
