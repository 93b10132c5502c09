/*
 * Requests a snapshot; the handler passes its bytes, possibly null, to Callback.
 */
using System;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class TakeDvrPhotoMessage : BroadcastMessage
    {
        public Action<byte[]> Callback { get; set; }

        public TakeDvrPhotoMessage()
        {
        }
    }
}
