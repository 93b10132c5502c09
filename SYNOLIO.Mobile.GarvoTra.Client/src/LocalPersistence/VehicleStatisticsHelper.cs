/*
 * Keeps one vehicle's cumulative weight and last disposal time between sessions as JSON. Loading
 * and saving go through broadcast LoadDataMessage and SaveDataMessage requests, using a
 * per-vehicle file name fixed in the constructor. LoadStatistics fills a fresh VehicleStatistics
 * from the handler it passes with the load request, seeds defaults when no data comes back, and
 * returns null if anything throws. The increment, decrement and reset methods each load, edit in
 * memory and save, using a new record for the current vehicle when loading returns null. A static
 * lock serialises each load and each save across all instances.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Broadcast.Notification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence
{
    /// <summary>
    /// Handles persistence of vehicle cumulative weight between app sessions
    /// </summary>
    public class VehicleStatisticsHelper
    {
        private readonly IBroadcaster broadcaster;
        /// <summary>
        /// Set once in the constructor from the vehicle logged in at that moment, so later calls
        /// keep reading and writing that vehicle's file.
        /// </summary>
        private readonly string fileName = string.Empty;
        /// <summary>
        /// Static, so loads and saves from every instance in the process take the same lock,
        /// whichever vehicle file they touch.
        /// </summary>
        private static readonly object statsLock = new();

        public VehicleStatisticsHelper(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
            // Use vehicle ID to create vehicle-specific file: VehicleStatistics_{VehicleId}
            this.fileName = string.Format("VehicleStatistics_{0}", ApplicationManager.Instance.LoggedInVehicle.VehicleId);

        }

        /// <summary>
        /// Loads the vehicle statistics from persistent storage
        /// </summary>
        public VehicleStatistics LoadStatistics()
        {
            var vehicleStats = new VehicleStatistics();

            try
            {
                lock (statsLock)
                {
                    broadcaster.Broadcast(new LoadDataMessage(fileName, (loadedData) =>
                    {
                        // Null data means no file exists yet and seeds defaults; data that parses
                        // to a null JObject leaves vehicleStats at its constructor defaults.
                        if (loadedData != null)
                        {
                            var loadedJObject = JsonConvert.DeserializeObject<JObject>(loadedData);

                            if (loadedJObject != null)
                            {
                                vehicleStats.VehicleId = loadedJObject["VehicleId"].ToObject<int>();
                                vehicleStats.CumulativeWeight = loadedJObject["CumulativeWeight"].ToObject<decimal>();
                                vehicleStats.LastDisposalTimestamp = loadedJObject["LastDisposalTimestamp"].ToObject<DateTime>();
                            }
                        }
                        else
                        {
                            // First time, no file exists yet
                            vehicleStats.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
                            vehicleStats.CumulativeWeight = 0;
                            // DateTime.MinValue is the "no disposal yet" value, the same one
                            // GetLastDisposalTimestamp returns when loading fails.
                            vehicleStats.LastDisposalTimestamp = DateTime.MinValue;
                        }
                        return;
                    }));
                }
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new NotificationMessage("Error loading vehicle statistics file", ex));
                // Null signals a failed load; the change methods below replace it with a fresh
                // record for the logged-in vehicle.
                return null;
            }

            return vehicleStats;
        }

        /// <summary>
        /// Saves the vehicle statistics to persistent storage
        /// </summary>
        public void SaveStatistics(VehicleStatistics vehicleStats)
        {
            try
            {
                lock (statsLock)
                {
                    // Records with a VehicleId of 0 or below are reported rather than written.
                    if (vehicleStats != null && vehicleStats.VehicleId > 0)
                    {
                        var json = JsonConvert.SerializeObject(vehicleStats);
                        broadcaster.Broadcast(new SaveDataMessage(fileName, json));
                    }
                    else
                    {
                        broadcaster.Broadcast(new NotificationMessage("Invalid vehicle stats provided, no save performed"));
                    }
                }
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new NotificationMessage("Error saving vehicle statistics", ex));
            }
        }

        /// <summary>
        /// Increments the cumulative weight for this vehicle
        /// </summary>
        public void IncrementCumulativeWeight(decimal weightToAdd)
        {
            // Load, add, save: with 120.5 stored and 30 added, 150.5 is written back.
            var stats = LoadStatistics() ?? new VehicleStatistics { VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId };
            stats.CumulativeWeight += weightToAdd;
            SaveStatistics(stats);
        }

        /// <summary>
        /// Decrements the cumulative weight for this vehicle
        /// </summary>
        public void DecrementCumulativeWeight(decimal weightToSubtract)
        {
            var stats = LoadStatistics() ?? new VehicleStatistics { VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId };
            stats.CumulativeWeight -= weightToSubtract;
            // Clamps at zero: 20 stored minus 35 gives -15, which is saved as 0.
            if (stats.CumulativeWeight < 0)
            {
                stats.CumulativeWeight = 0;
            }
            SaveStatistics(stats);
        }

        /// <summary>
        /// Resets the cumulative weight for this vehicle and updates timestamp
        /// </summary>
        public void ResetCumulativeWeight()
        {
            var stats = LoadStatistics() ?? new VehicleStatistics { VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId };
            stats.CumulativeWeight = 0;
            // A reset records the local time as the last disposal, alongside the zeroed weight.
            stats.LastDisposalTimestamp = DateTime.Now;
            SaveStatistics(stats);
        }

        /// <summary>
        /// Gets the current cumulative weight
        /// </summary>
        public decimal GetCurrentCumulativeWeight()
        {
            // Reads the stored value fresh on each call rather than caching it.
            var stats = LoadStatistics();
            return stats.CumulativeWeight;
        }

        /// <summary>
        /// Gets the last disposal timestamp
        /// </summary>
        public DateTime GetLastDisposalTimestamp()
        {
            var stats = LoadStatistics();
            // A failed load yields null, which is mapped here to DateTime.MinValue.
            return stats?.LastDisposalTimestamp ?? DateTime.MinValue;
        }
    }
}
