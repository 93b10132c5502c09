/*
 * Units in which a distance between positions can be returned.
 */
namespace SYNOLIO.Location.Geography
{
    public enum DistanceUnit
    {
        Mile,
        Kilometer
    }
}
