/*
 * Timed event screen for a road blockage with one photo, requested through TakePhoto and shown
 * from bytes.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRoadBlockageView : ITimedEventView
    {
        Action TakePhoto { get; set; }
        void SetRoadBlockage(RoadBlockageEntity roadBlockageEntity);
        void SetPhoto(byte[] photoBytes);
    }
}
