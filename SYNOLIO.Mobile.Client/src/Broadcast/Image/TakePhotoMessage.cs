/*
 * Asks for a camera photo, delivered either as a PhotoFile tied to an owner type and id or as raw
 * bytes, with optional text overlays and capture quality. The handler picks the request by whether
 * OwnerType is set and fills a missing Quality with Normal.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class TakePhotoMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }

        public Type OwnerType { get; private set; }

        public int OwnerId { get; private set; }

        public Action<PhotoFile> PhotoFileTaken { get; private set; }
        public Action<byte[]> PhotoBytesTaken { get; set; }

        public IList<string> TextOverlays { get; set; }

        /// <summary>
        /// Null means no quality was chosen, and the handler replaces it with Normal before
        /// building the request.
        /// </summary>
        public SYNOLIO.Mobile.Client.Request.Image.TakePhotoRequest.CameraCaptureQuality? Quality { get; set; }

        /// <summary>
        /// The byte forms leave OwnerType null and OwnerId zero, which selects the byte request.
        /// </summary>
        public TakePhotoMessage(IController owner, Action<byte[]> photoTaken)
        {
            this.Owner = owner;
            this.PhotoBytesTaken = photoTaken;
        }

        public TakePhotoMessage(IController owner, Action<byte[]> photoTaken, SYNOLIO.Mobile.Client.Request.Image.TakePhotoRequest.CameraCaptureQuality? quality, IList<string> textOverlays = null)
        {
            this.Owner = owner;
            this.PhotoBytesTaken = photoTaken;
            this.TextOverlays = textOverlays;
            this.Quality = quality;
        }

        public TakePhotoMessage(IController owner, Type ownerType, int ownerId, Action<PhotoFile> photoTaken, IList<string> textOverlays = null)
        {
            this.Owner = owner;
            this.OwnerType = ownerType;
            this.OwnerId = ownerId;
            this.TextOverlays = textOverlays;
            this.PhotoFileTaken = photoTaken;
        }

        /// <summary>
        /// A quality argument in fifth place selects this form; without it the form above applies
        /// and leaves Quality null.
        /// </summary>
        public TakePhotoMessage(IController owner, Type ownerType, int ownerId, Action<PhotoFile> photoTaken, SYNOLIO.Mobile.Client.Request.Image.TakePhotoRequest.CameraCaptureQuality quality, IList<string> textOverlays = null)
        {
            this.Owner = owner;
            this.OwnerType = ownerType;
            this.OwnerId = ownerId;
            this.PhotoFileTaken = photoTaken;
            this.TextOverlays = textOverlays;
            this.Quality = quality;
        }
    }
}
