/*
 * Runs the server check on a thread-pool task so a controller can await it. Any exception, whether
 * from reading the configuration, creating the service or the call itself, is broadcast through
 * the owner as a notification and becomes false.
 */
using System;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client
{
    // Asks the server whether its API answers for this device and app version.
    public static class ApiAvailableHelper
    {
        public static Task<bool> IsApiAvailable(IController owner)
        {
            return Task.Run(() =>
            {
                try
                {
                    var applicationManager = ApplicationManager.Instance;
                    // The service is disposed once the answer is read.
                    using (var service = new MobileEntityService(applicationManager.GetConfiguration().ServerAddress))
                    {
                        return service.IsApiAvailable(applicationManager.AuthToken, applicationManager.DeviceName, applicationManager.ApplicationVersion);
                    }
                }
                catch (Exception ex)
                {
                    owner.Broadcast(new NotificationMessage(ex, nameof(IsApiAvailable)));
                    return false;
                }
            });
        }
    }
}
