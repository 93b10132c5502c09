/*
 * Broadcast messages with a settable callback that takes either no argument or a T; the generic
 * form does not extend the non-generic one.
 */
using System;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast
{
    public interface IAsyncMessage : IBroadcastMessage
    {
        Action Callback { get; set; }
    }

    public interface IAsyncMessage<T> : IBroadcastMessage
    {
        Action<T> Callback { get; set; }
    }
}
