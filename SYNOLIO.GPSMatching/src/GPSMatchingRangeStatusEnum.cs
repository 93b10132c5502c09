/*
 * Statuses for a computed matching range; NotEnabled and NoData are aliases with the same values
 * as AutoGpsMatchingDisabled and NotSet.
 */
namespace SYNOLIO.GPSMatching
{
    public enum GPSMatchingRangeStatusEnum
    {
        NotSet,
        OK,
        LessThanMinProximity,
        AutoGpsMatchingDisabled,
        InvalidRange,
        Matched,
        Inconclusive,
        Failed,
        InRange,
        OutOfRange,
        WarmingUp,
        Outside,
        NotEnabled = AutoGpsMatchingDisabled,
        NoData = NotSet
    }
}
