/*
 * Lists event kinds, from travel and disposal to blockage and Misc.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public enum EventType
    {
        Travel,
        Disposal,
        Refuel,
        Blockage,
        Misc
    }
}
