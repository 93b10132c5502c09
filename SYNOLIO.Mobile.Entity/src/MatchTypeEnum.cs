/*
 * How a match was made; Matched and Exact both equal Manual.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum MatchTypeEnum
    {
        Manual,
        GPS,
        Tag,
        Automatic,
        AllocationOnly,
        Gps = GPS,
        Matched = Manual,
        Exact = Manual
    };
}
