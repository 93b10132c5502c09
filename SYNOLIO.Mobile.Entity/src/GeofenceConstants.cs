/*
 * Geofence transition kinds and pending geofence tasks; Entered and Exited alias Enter and Exit.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum GeofenceEventType
    {
        Enter,
        Exit,
        Dwell,
        Entered = Enter,
        Exited = Exit
    }

    public enum GeofenceCurrentTask
    {
        Default,
        Add,
        Remove        
    }
}
