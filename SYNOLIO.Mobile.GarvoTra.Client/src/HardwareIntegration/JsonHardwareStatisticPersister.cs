using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// JSON text file based persistence of unmatched LiftEvents counter
    /// The persisted text file JSON is deserialized/serialized to and from a persisted <see cref="HardwareLiftEventStatisticSummary"/> instance
    /// </summary>
    public class JsonHardwareStatisticPersister : IHardwareStatisticPersister
    {
        /// <summary>
        /// This lock is static, so it is shared by all persisters regardless of scheme or parent.
        /// </summary>
        private static readonly object statsLock = new();

        private readonly string fileName;

        private readonly IBroadcaster broadcaster;

        public JsonHardwareStatisticPersister(IBroadcaster broadcaster, HardwareEventProcessingScheme hardwareEventProcessingScheme, int parentId)
        {
            this.broadcaster = broadcaster;
            // Each scheme and parent pair gets its own file. For example, parent 42 gives
            // "HardwareStatistic_<scheme>_42".
            this.fileName = string.Format("HardwareStatistic_{0}_{1}", hardwareEventProcessingScheme.ToString(), parentId);
        }

        /// <summary>
        /// Load from JSON text file (with the specified filename), deserialize the string contents to a JObject (JSON tree), deserialize that to a 
        /// HardwareStatistic object populated with properties that have a matching JSON field name
        /// </summary>
        public HardwareLiftEventStatisticSummary LoadStatistics()
        {
            var stats = new HardwareLiftEventStatisticSummary();
            try
            {
                lock (statsLock)
                {
                    broadcaster.Broadcast(new LoadDataMessage(fileName, loadedData =>
                    {
                        if (loadedData != null)
                        {
                            var loadedJObject = JsonConvert.DeserializeObject<JObject>(loadedData);

                            if (loadedJObject != null)
                            {
                                // Missing fields default to 0, so files written before a field
                                // existed still load.
                                stats.SentLiftEvents = loadedJObject["SentLiftEvents"] != null ? loadedJObject["SentLiftEvents"].ToObject<int>() : 0;
                                stats.MatchedLiftEvents = loadedJObject["MatchedLiftEvents"] != null ? loadedJObject["MatchedLiftEvents"].ToObject<int>() : 0;
                                stats.UnMatchedLiftEvents = loadedJObject["UnMatchedLiftEvents"] != null ? loadedJObject["UnMatchedLiftEvents"].ToObject<int>() : 0;
                                stats.ConcurrentUnmatchedLiftCount = loadedJObject["ConcurrentUnmatchedLiftCount"] != null ? loadedJObject["ConcurrentUnmatchedLiftCount"].ToObject<int>() : 0;
                                stats.TotalLiftEvents = loadedJObject["TotalLiftEvents"] != null ? loadedJObject["TotalLiftEvents"].ToObject<int>() : 0;

                                // when file is new or from previous version: Upgrade existing persisted data (which did not have a total_liftevents field)
                                if (stats.TotalLiftEvents == 0 && stats.SentLiftEvents != 0)
                                {
                                    // For example, sent 5, matched 3 and unmatched 2 with no total
                                    // give a total of 10. A stored total of 0 with Sent at 0 stays
                                    // 0.
                                    stats.TotalLiftEvents = stats.SentLiftEvents + stats.MatchedLiftEvents + stats.UnMatchedLiftEvents;
                                }
                            }
                        }
                    }
                    ));
                }
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new NotificationMessage(string.Format("Error loading file {0}", this.fileName), ex));
                // Callers get null on any load or parse failure.
                return null;
            }

            return stats;
        }

        public void SaveStatistics(HardwareLiftEventStatisticSummary hardwareStatistic)
        {
            try
            {
                lock (statsLock)
                {
                    // A null summary is skipped silently, with no notification.
                    if (hardwareStatistic != null)
                    {
                        var json = JsonConvert.SerializeObject(hardwareStatistic);
                        broadcaster.Broadcast(new SaveDataMessage(this.fileName, json));
                    }
                }
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new NotificationMessage(string.Format("Error saving file {0}", this.fileName), ex));
            }
        }
    }
}
