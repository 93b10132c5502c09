/*
 * Supplies the crew users available for a vehicle check and whether to show them.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View
{
	public interface IVehicleCheckCrewContext
    {
		IList<SysUserEntity> GetCrewAvailable();
        bool ShowCrewMembersOnVehicleCheck();
    }
}
