/*
 * Carries the vehicle timezone as a plain string.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class HandheldSettingsEntity
    {
        public string VehicleTimezone { get; set; }
    }
}
