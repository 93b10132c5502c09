/*
 * Tests whether location is available and passes a TestResultEnum and a string to the callback.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface ILocationAvailableRequestAgent : IRequestAgent<LocationAvailableRequest>
    {
        void IsLocationAvailable(object owner, Action<TestResultEnum, string> callback);
    }
}
