/*
 * Filter result split into pending, callout and queued work item lists. Each list starts empty,
 * and each fluent setter replaces its list and returns this for chaining.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class CollectionRouteFilterResult
    {
        public List<IWorkItemEntity> Pending { get; private set; } = new List<IWorkItemEntity>();

        public List<IWorkItemEntity> Callouts { get; private set; } = new List<IWorkItemEntity>();

        public List<IWorkItemEntity> Queued { get; private set; } = new List<IWorkItemEntity>();

        /// <summary>
        /// Stores the given list itself, so a null argument leaves Pending null.
        /// </summary>
        public CollectionRouteFilterResult SetPending(List<IWorkItemEntity> pending)
        {
            Pending = pending;
            return this;
        }

        public CollectionRouteFilterResult SetCallouts(List<IWorkItemEntity> callouts)
        {
            Callouts = callouts;
            return this;
        }

        public CollectionRouteFilterResult SetQueued(List<IWorkItemEntity> queued)
        {
            Queued = queued;
            return this;
        }
    }
}
