/*
 * Enums for map display type, route simulation speed and simulation run state, each numbered from
 * zero in declaration order.
 */
namespace SYNOLIO.Mobile.Mapping.Android
{
    public enum MapType
    {
        Normal,
        Satellite,
        Hybrid,
        Terrain,
        None
    }

    public enum RouteSimulationSpeed
    {
        Slow,
        Normal,
        Fast
    }

    public enum RouteSimStatus
    {
        Running,
        Paused,
        Stopped
    }
}
