/*
 * Polyline precision for route drawing; High and Low alias Accurate and Rough.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum RoutePolylineAccuracy
    {
        Accurate,
        Rough,
        High = Accurate,
        Low = Rough
    }
}
