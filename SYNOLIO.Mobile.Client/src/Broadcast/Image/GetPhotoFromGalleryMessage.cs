/*
 * Asks for a photo from the gallery, delivered either as a PhotoFile tied to an owner type and id
 * or as raw bytes. The handler chooses between them by whether OwnerType is set.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Broadcast.Image
{
    public class GetPhotoFromGalleryMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }

        public Type OwnerType { get; private set; }

        public int OwnerId { get; private set; }

        public Action<PhotoFile> PhotoFileTaken { get; private set; } = null;
        public Action<byte[]> PhotoBytesTaken { get; set; }

        public GetPhotoFromGalleryMessage(IController owner, Type ownerType, int ownerId, Action<PhotoFile> photoTaken)
        {
            this.Owner = owner;
            this.OwnerType = ownerType;
            this.OwnerId = ownerId;
            this.PhotoFileTaken = photoTaken;
        }

        /// <summary>
        /// In the byte form OwnerType stays null and OwnerId stays zero, which selects the byte
        /// request.
        /// </summary>
        public GetPhotoFromGalleryMessage(IController owner, Action<byte[]> photoTaken)
        {
            this.Owner = owner;
            this.PhotoBytesTaken = photoTaken;
        }
    }
}
