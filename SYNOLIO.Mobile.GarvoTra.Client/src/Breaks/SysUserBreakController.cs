/*
 * Builds a SysUserBreakEntity from the base class's tempBreakData when a break ends, broadcasts it
 * for posting, then broadcasts a delete for the saved break data. The constructor only passes its
 * arguments to the base class.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Breaks
{

    public class SysUserBreakController : BreakControllerBase<IBreakView>
    {

        public SysUserBreakController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {

        }

        protected override void OnBreakEnd()
        {
            // EndTimestamp comes from the local clock at the moment the break ends, and the
            // enum-typed owner and break types are cast to int.
            SysUserBreakEntity _entity = new SysUserBreakEntity()
            {
                StartTimestamp = this.tempBreakData.StartTimestamp,
                OwnerType = (int)this.tempBreakData.OwnerType,
                OwnerId = this.tempBreakData.OwnerId,
                SysUserBreakTypeId = (int)this.tempBreakData.BreakType,
                Latitude = this.tempBreakData.Latitude,
                Longitude = this.tempBreakData.Longitude,
                EndTimestamp = DateTime.Now,
                VehicleId = tempBreakData.VehicleId
            };
            // Runs before the post message is built, so the posted entity carries whatever dates
            // this sets.
            TimeRangeDateHelper.SetUtcDates(_entity);
            Broadcast(new PostEntityMessage<SysUserBreakEntity>(_entity, null));
            // Sent after the post message, using the key from GetFileKey.
            Broadcast(new DeleteDataMessage(this.GetFileKey(), null));
        }
    }
}
