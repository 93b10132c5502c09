/*
 * Holds route statistics counters for the view. Populate loads the totals from RouteStatistics by
 * writing the backing fields directly, so it raises no change notification and sends no message.
 * The five total properties raise change notification through Set and always broadcast a
 * StatisticsChangedMessage. The three pending properties only raise change notification.
 * RecalculatePendingFigures rebuilds the pending counts from route items, and AcceptCallouts moves
 * accepted callouts from the callout count into the visit counts.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics
{
    public class CollectionStatisticsViewModel : ViewModelBase
    {
        private int pendingVisits;
        private int totalVisits;
        private int completedVisits;
        private int rejectedVisits;
        private int acceptedCallouts;
        private int pendingCallouts;
        private int totalPending;
        private int blockedItems;

        /// <summary>
        /// Carries the two counts produced by CalculatePendingFigures so both can be applied
        /// together or not at all.
        /// </summary>
        private class PendingFigures
        {
            public int PendingVisits { get; set; }
            public int PendingCallouts { get; set; }
        }

        public CollectionStatisticsViewModel(IMessenger messenger)
            : base(messenger)
        {

        }

        public int TotalVisits
        {
            get => totalVisits;
            set
            {
                Set(ref totalVisits, value);
                // The message is sent on every assignment, even when Set finds the value
                // unchanged.
                MessengerInstance.Send(new StatisticsChangedMessage(this));
            }
        }

        public int CompletedVisits
        {
            get => completedVisits;
            set
            {
                Set(ref completedVisits, value);
                MessengerInstance.Send(new StatisticsChangedMessage(this));
            }
        }

        public int RejectedVisits
        {
            get => rejectedVisits;
            set
            {
                Set(ref rejectedVisits, value);
                MessengerInstance.Send(new StatisticsChangedMessage(this));
            }
        }

        public int AcceptedCallouts
        {
            get => acceptedCallouts;
            set
            {
                Set(ref acceptedCallouts, value);
                MessengerInstance.Send(new StatisticsChangedMessage(this));
            }
        }

        public int BlockedItems
        {
            get => blockedItems;
            set
            {
                Set(ref blockedItems, value);
                MessengerInstance.Send(new StatisticsChangedMessage(this));
            }
        }
        public int PendingVisits
        {
            get => pendingVisits;
            set => Set(ref pendingVisits, value);
        }

        public int TotalPending
        {
            get => totalPending;
            set => Set(ref totalPending, value);
        }
        public int PendingCallouts
        {
            get => pendingCallouts;
            set => Set(ref pendingCallouts, value);
        }

        /// <summary>
        /// Pending figures are left untouched, null totals become 0, and the instance is returned
        /// for chaining.
        /// </summary>
        public CollectionStatisticsViewModel Populate(RouteStatistics stats)
        {
            acceptedCallouts = stats.AcceptedCallouts;
            completedVisits = stats.CompletedVisits;
            rejectedVisits = stats.RejectedVisits;
            totalVisits = stats.TotalVisits ?? 0;
            blockedItems = stats.BlockedItems ?? 0;

            return this;
        }

        /// <summary>
        /// Example: 3 callouts raise TotalVisits, PendingVisits and AcceptedCallouts by 3 and lower
        /// PendingCallouts by 3. TotalPending is not adjusted, and two StatisticsChangedMessage
        /// broadcasts result, one from TotalVisits and one from AcceptedCallouts.
        /// </summary>
        public void AcceptCallouts(ICollection<IRouteItemEntity> callouts)
        {
            TotalVisits += callouts.Count;
            PendingVisits += callouts.Count;
            AcceptedCallouts += callouts.Count;
            PendingCallouts -= callouts.Count;
        }

        public void RecalculatePendingFigures(IEnumerable<IRouteItemEntity> routeItems)
        {
            // A null result from a failed calculation leaves all three pending figures at their
            // previous values.
            var pendingFigures = CalculatePendingFigures(routeItems);
            if (pendingFigures != null)
            {
                PendingVisits = pendingFigures.PendingVisits;
                PendingCallouts = pendingFigures.PendingCallouts;
                TotalPending = pendingFigures.PendingVisits + pendingFigures.PendingCallouts;
            }
        }

        private PendingFigures CalculatePendingFigures(IEnumerable<IRouteItemEntity> routeItems)
        {
            try
            {
                var model = new PendingFigures();
                foreach (var item in routeItems.ToList())
                {
                    // Queued items count in neither figure. Example: a plain visit, an unaccepted
                    // callout and a queued visit give PendingVisits 1, PendingCallouts 1 and
                    // TotalPending 2.
                    var pendingCallout = item.IsCallout && item.IsCalloutAccepted == false;
                    var pendingQueue = item.QueuedByDriverTimestamp.HasValue;

                    if (!pendingCallout && !pendingQueue)
                    {
                        model.PendingVisits++;
                    }

                    if (pendingCallout && !pendingQueue)
                    {
                        model.PendingCallouts++;
                    }
                }
                return model;
            }
            catch
            {
                return null;
            }
        }
    }
}
