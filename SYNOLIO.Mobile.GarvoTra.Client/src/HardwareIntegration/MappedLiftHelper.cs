/*
 * Stores lift events as one JSON list saved under a single name through load and save broadcasts.
 * SaveLift keeps at most one entry per ExportReference. Every change reloads the whole list, edits
 * it and writes it back under a lock shared by all instances, so read-modify-write cycles from
 * different threads do not interleave. Saves and deletes raise events after the lock is released,
 * while completing a route drops its lifts silently.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// JSON text file based persistence of the lifts shown on the route map, keyed by ExportReference.
    /// </summary>
    public class MappedLiftHelper
    {
        /// <summary>
        /// Static, so every instance serializes on the same stored list rather than per helper.
        /// </summary>
        private static readonly object liftsLock = new();

        private const string FileName = "MappedLifts";

        private readonly IBroadcaster broadcaster;

        public event EventHandler<MappedLiftEventArgs> OnLiftChanged;
        public event EventHandler<MappedLiftEventArgs> OnLiftDeleted;

        public MappedLiftHelper(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
        }

        public void SaveLift(LiftEventEntity liftEvent)
        {
            var lift = new MappedLift
            {
                ExportReference = liftEvent.ExportReference,
                Latitude = (double)liftEvent.Lat,
                Longitude = (double)liftEvent.Long,
                Tag = liftEvent.Tag,
                CollectionTimeStamp = liftEvent.CollectionTimeStamp,
                NetWeight = liftEvent.NetWeight,
                RouteId = liftEvent.RouteId,
                IsMatched = liftEvent.IsMatched
            };

            lock (liftsLock)
            {
                var lifts = LoadLifts();
                // Removing any entry with the same ExportReference makes this an upsert; the
                // updated lift moves to the end of the list.
                lifts.RemoveAll(l => l.ExportReference == lift.ExportReference);
                lifts.Add(lift);
                SaveLifts(lifts);
            }

            // Raised outside the lock so handlers do not hold up other threads' access to the
            // list.
            OnLiftChanged?.Invoke(this, new MappedLiftEventArgs(lift));
        }

        public void DeleteLift(LiftEventEntity liftEvent)
        {
            MappedLift lift;
            lock (liftsLock)
            {
                var lifts = LoadLifts();
                lift = lifts.FirstOrDefault(l => l.ExportReference == liftEvent.ExportReference);
                // An unknown ExportReference leaves the stored list untouched and raises no event.
                if (lift == null)
                {
                    return;
                }

                lifts.Remove(lift);
                SaveLifts(lifts);
            }

            // The event carries the instance read from storage, not one built from liftEvent.
            OnLiftDeleted?.Invoke(this, new MappedLiftEventArgs(lift));
        }

        public List<MappedLift> GetLiftsByRouteId(int routeId)
        {
            lock (liftsLock)
            {
                // Returns an empty list when the route has no stored lifts.
                return LoadLifts().Where(l => l.RouteId == routeId).ToList();
            }
        }

        /// <summary>
        /// Lifts of a completed route are no longer shown, so they are dropped from the file.
        /// </summary>
        public void CompleteRoute(int routeId)
        {
            lock (liftsLock)
            {
                var lifts = LoadLifts();
                // The list is rewritten only when at least one lift was removed.
                if (lifts.RemoveAll(l => l.RouteId == routeId) > 0)
                {
                    SaveLifts(lifts);
                }
            }
        }

        /// <summary>
        /// Drops every subscriber of both events at once.
        /// </summary>
        public void ResetEvents()
        {
            OnLiftChanged = null;
            OnLiftDeleted = null;
        }

        private List<MappedLift> LoadLifts()
        {
            var lifts = new List<MappedLift>();
            try
            {
                // The list is filled only if the callback runs before Broadcast returns. A null
                // payload, or JSON that deserializes to null, leaves it empty.
                broadcaster.Broadcast(new LoadDataMessage(FileName, loadedData =>
                {
                    if (loadedData != null)
                    {
                        lifts = JsonConvert.DeserializeObject<List<MappedLift>>(loadedData) ?? lifts;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Load failures are reported and swallowed, so callers carry on with an empty
                // list.
                broadcaster.Broadcast(new NotificationMessage(string.Format("Error loading file {0}", FileName), ex));
            }

            return lifts;
        }

        private void SaveLifts(List<MappedLift> lifts)
        {
            try
            {
                // The whole list is serialized on every save; a failure is reported and not
                // rethrown.
                broadcaster.Broadcast(new SaveDataMessage(FileName, JsonConvert.SerializeObject(lifts)));
            }
            catch (Exception ex)
            {
                broadcaster.Broadcast(new NotificationMessage(string.Format("Error saving file {0}", FileName), ex));
            }
        }

        public class MappedLiftEventArgs : EventArgs
        {
            public MappedLiftEventArgs(MappedLift lift)
            {
                Lift = lift;
            }

            public MappedLift Lift { get; }
        }
    }
}
