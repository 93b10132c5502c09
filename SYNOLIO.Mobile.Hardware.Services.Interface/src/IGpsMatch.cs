/*
 * Holds a match point, a range around it in whole metres and a count of times.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IGpsMatch
    {
        double MatchLatitude { get; set; }
        double MatchLongitude { get; set; }
        int NumberOfTimes { get; set; }
        int RangeInMeters { get; set; }
    }
}
