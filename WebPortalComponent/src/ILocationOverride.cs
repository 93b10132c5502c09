/*
 * Exposes a last known location and an event raised when it changes.
 */
namespace WebPortalComponent
{
    public interface ILocationOverride
    {
        Location LastLocation { get; }

        event LocationOverrideEventHandler OnLocationChanged;
    }
}
