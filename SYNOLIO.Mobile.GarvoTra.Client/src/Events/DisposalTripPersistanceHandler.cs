/*
 * Keeps one in-progress disposal trip under a single storage key by sending save, load and delete
 * messages over the broadcast controller. SaveAsCurrentTrip stores the whole entity as JSON.
 * LoadCurrentTrip reads it back field by field and deletes it once it is older than the timeout.
 * ClearCurrentTrip removes it. Only one trip can be held, since every call uses the same key.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Events
{
    public class DisposalTripPersistanceHandler : Broadcaster
    {
        private readonly string FileName = "DisposalTrip";

        public DisposalTripPersistanceHandler(IBroadcastController broadcastController) : base(broadcastController)
        {
        }

        public void SaveAsCurrentTrip(DisposalTripEntity disposalTrip)
        {
            string saveDisposalTripString = JsonConvert.SerializeObject(disposalTrip);
            BroadcastController.BroadcastMessage(new SaveDataMessage(GetFileKey(), saveDisposalTripString));
        }

        public void ClearCurrentTrip()
        {
            Broadcast(new DeleteDataMessage(GetFileKey()));
        }

        /// <summary>
        /// Age limit for a stored trip. For example, a trip started at 08:00 and loaded at 12:30
        /// gives 12:00 &lt; 12:30, so it is deleted and null is returned.
        /// </summary>
        private const double CurrentTripTimeoutInHours = 4;


        public DisposalTripEntity LoadCurrentTrip()
        {
            string jsonDisposalTrip = null;
            DisposalTripEntity existingTrip = null;

            // existingTrip is set inside the callback, so the returned value reflects it only if
            // the callback has run before BroadcastMessage returns; otherwise null is returned.
            BroadcastController.BroadcastMessage(new LoadDataMessage(GetFileKey(), (d) =>
            {
                jsonDisposalTrip = d;
                if (jsonDisposalTrip != null)
                {
                    var json = JsonConvert.DeserializeObject<JObject>(jsonDisposalTrip);
                    // Only these seven properties are restored, and any other serialized property
                    // keeps its default.
                    existingTrip = new DisposalTripEntity
                    {
                        StartTimestamp = json["StartTimestamp"].ToObject<DateTime>(),
                        OwnerType = json["OwnerType"].ToObject<int>(),
                        OwnerId = json["OwnerId"].ToObject<int>(),
                        SupplierSiteId = json["SupplierSiteId"].ToObject<int>(),
                        VehicleId = json["VehicleId"].ToObject<int>(),
                        Quantity = json["Quantity"].ToObject<double>(),
                        WasteFlowNumber = json["WasteFlowNumber"].ToObject<string>()
                    };

                    if (existingTrip.StartTimestamp.Value.AddHours(CurrentTripTimeoutInHours) < DateTime.Now)
                    {
                        Broadcast(new DeleteDataMessage(GetFileKey()));
                        existingTrip = null;
                    }
                }
            }));

            return existingTrip;
        }

        private string GetFileKey()
        {
            return FileName;
        }
    }
}
