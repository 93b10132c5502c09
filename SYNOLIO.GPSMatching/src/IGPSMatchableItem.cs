/*
 * Id and coordinates are inputs; DistanceToNeighbour, GPSMatchingRange and GPSMatchingRangeStatus
 * are written by the range calculation.
 */
namespace SYNOLIO.GPSMatching
{
    public interface IGPSMatchableItem
    {
        int GPSMatchableItemId { get; }
        double? Latitude { get; set; }
        double? Longitude { get; set; }
        bool DisableAutoGPSMatching { get; set; }

        double? DistanceToNeighbour { get; set; }
        double? GPSMatchingRange { get; set; }
        GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }
    }
}
