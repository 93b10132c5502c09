/*
 * Declares a handler type that takes a single Location and returns nothing.
 */
namespace WebPortalComponent
{
    public delegate void LocationOverrideEventHandler(Location location);
}
