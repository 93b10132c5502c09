/*
 * Gets the speed as a nullable double, with validLocationAge given as an int; callers must allow
 * for null.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IGetCurrentSpeedRequestAgent : IRequestAgent<GetCurrentSpeedRequest>
    {
        void GetCurrentSpeed(object owner, int validLocationAge, Action<double?> speedGainedCallback);
    }
}
