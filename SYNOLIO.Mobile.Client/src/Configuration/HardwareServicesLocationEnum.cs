/*
 * Sets where hardware services run; NotSet is zero, so it is the enum's default value.
 */
namespace SYNOLIO.Mobile.Client.Configuration
{
    public enum HardwareServicesLocationEnum
    {
        NotSet = 0,
        OnDevice = 1,
        OnNetwork = 2
    }
}
