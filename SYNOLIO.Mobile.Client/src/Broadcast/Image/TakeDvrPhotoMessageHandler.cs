/*
 * Takes a snapshot from the application's RTSP manager, first waiting LiftPhotoCaptureDelay
 * seconds when that value is positive. It stamps a timestamp onto non-null data and passes the
 * result to the callback.
 */
using System;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using Autofac;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class TakeDvrPhotoMessageHandler : BroadcastMessageHandler<TakeDvrPhotoMessage>
    {
        /// <summary>
        /// As async void, this returns to the broadcaster at the first await that does not complete
        /// at once, and the caller cannot catch exceptions thrown after that.
        /// </summary>
        public override async void HandleBroadcastMessage(TakeDvrPhotoMessage message)
        {
            // DVR Delay
            if (ApplicationManager.Instance.RtspManager.LiftPhotoCaptureDelay > 0)
                await Task.Delay(TimeSpan.FromSeconds((double)ApplicationManager.Instance.RtspManager.LiftPhotoCaptureDelay));

            byte[] photoData = await ApplicationManager.Instance.RtspManager.TakeSnapshot();

            if (photoData != null)
                photoData = ApplicationManager.Instance.ImageService.SetPhotoTimestamp(photoData);

            message.Callback?.Invoke(photoData);
        }
    }
}
