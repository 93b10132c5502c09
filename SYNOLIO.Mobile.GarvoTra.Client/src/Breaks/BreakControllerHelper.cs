/*
 * Builds the data for a user break and opens SysUserBreakController by broadcasting a show message
 * through the given controller. The public method takes a one-off location reading and fills a
 * TempBreakData with the start time, owner, break type, vehicle and coordinates. It then passes
 * that object in an argument dictionary under the key "tempBreakData".
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Breaks
{
    /// <summary>
    /// Manages breaks
    /// </summary>
    public static class BreakControllerHelper
    {
        /// <summary>
        /// Calls broadcast controller
        /// </summary>
        /// <param name="controllerContext">controller context</param>
        /// <param name="breakType">break type</param>
        /// <param name="ownerType">entity owner type</param>
        /// <param name="ownerId">onwer id</param>
        /// <param name="startTime">collection request start time</param>
        /// <param name="vehicleId">vehicle Id, used when no vehicle is logged in</param>
        public static void CreateBreakControllerMessage(IController controllerContext, BreakTypeEnum breakType, EntityOwnerType ownerType, int ownerId, DateTime? startTime = null, int? vehicleId = null)
        {
            // One-off location read; a null result leaves latitude and longitude unset.
            var location = LocationManager.GetLocationOneTime(controllerContext, includeLocationBreadcrumb: false);
            IDictionary<string, object> args = new Dictionary<string, object>();

            // A missing start time falls back to local DateTime.Now.
            var tempSysUserBreak = new TempBreakData()
            {
                StartTimestamp = startTime == null ? DateTime.Now : startTime.Value,
                OwnerType = ownerType,
                OwnerId = ownerId,
                BreakType = breakType
            };

            // set vehicle
            if (ApplicationManager.Instance.LoggedInVehicle != null)
            {
                // The logged-in vehicle takes priority over the vehicleId argument, which is used
                // only when no vehicle is logged in; with neither, VehicleId keeps its default.
                tempSysUserBreak.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
            }
            else if (vehicleId != null)
            {
                tempSysUserBreak.VehicleId = (int)vehicleId;
            }
            if (location != null)
            {
                tempSysUserBreak.Latitude = location.Latitude;
                tempSysUserBreak.Longitude = location.Longitude;
            }

            args.Add("tempBreakData", tempSysUserBreak);

            CallBroadcastController(controllerContext, breakType, args);
        }

        /// <summary>
        /// Sends the show message through the controller's own Broadcast, passing the argument
        /// dictionary unchanged.
        /// </summary>
        private static void CallBroadcastController(IController controllerContext, BreakTypeEnum breakType, IDictionary<string, object> args)
        {
            controllerContext.Broadcast(new ShowControllerMessage(controllerContext, typeof(SysUserBreakController), args));
        }
    }
}
