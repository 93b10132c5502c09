/*
 * Looks up the logged-in user's record by querying every SysUserEntity through the broadcaster and
 * matching the user name regardless of case. A failed query is broadcast as a notification, and
 * callers never receive null.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class LoggedInUserHelper
    {
        public static SysUserEntity GetLoggedInUser(IBroadcaster broadcaster)
        {
            SysUserEntity loggedInUser = null;
            try
            {
                broadcaster.Broadcast(new GetAllEntitiesMessage<SysUserEntity>(
                        entities =>
                        {
                            loggedInUser = entities.FirstOrDefault(x => x.SysUserName.Equals(ApplicationManager.Instance.LoggedInUsername, StringComparison.OrdinalIgnoreCase));
                        }));
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new Broadcast.Notification.NotificationMessage("Error in GetLoggedInUser", ex));
            }

            // A failed lookup, a missing name or a callback that has not run all produce a new
            // blank SysUserEntity.
            if (loggedInUser == null)
            {
                loggedInUser = new SysUserEntity();
            }

            return loggedInUser;
        }
    }
}
