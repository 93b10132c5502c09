/*
 * Holds an enable flag, optional maximum range and minimum proximity values, and a
 * range-recalculation flag.
 */
namespace SYNOLIO.GPSMatching
{
    public interface IGPSMatchableParent
    {
        bool GPSMatchingEnabled { get; set; }
        double? GPSMatchingMaximumRange { get; set; }
        double? GPSMatchingMinimumProximity { get; set; }
        bool GPSRecalculateRanges { get; set; }
    }
}
