/*
 * Gives a vehicle check view its check, route and logged-in user, submit and cancel callbacks, and
 * flags for pass/fail options and driver time editing.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
    public interface IVehicleCheckContext
    {
        VehicleCheckEntity VehicleCheck { get; }
        RouteEntity Route { get; }
        SysUserEntity LoggedInUser { get; }

        Action SubmitCheck { get; set; }
        Action CancelCheck { get; set; }
        bool PassFailOptionsOnVehicleSafetyChecksEnabled { get; }
        bool AllowDriverTimeEdit { get; }
    }
}
