/*
 * Takes photos for an owner name and id with optional text overlays, returns photo bytes with a
 * timestamp set, and keeps a settable GPS location.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Client.Images
{

    public interface IImageService
    {
        GPSCoordinate Location { get; set; }

        byte[] SetPhotoTimestamp(byte[] photoByteArray);

        Task<PhotoFile> TakePhoto(string ownerName, int ownerId, List<string> textOverlays=null);
    }
}
