/*
 * Holds a route's work items as an observable list for bound views and answers queries over it:
 * incomplete items, unaccepted callouts, and visits that can be matched. Bulk adds and removals
 * change the inner list directly, then raise one reset notification so listeners refresh once. An
 * extension method applies the same visit-matching filter to plain lists.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class WorkItemsCollection : ObservableCollection<IWorkItemEntity>
    {
        /// <summary>
        /// A null list starts the collection empty.
        /// </summary>
        public WorkItemsCollection(IList<IWorkItemEntity> workItems = null)
            : base(workItems ?? Array.Empty<IWorkItemEntity>())
        {
        }

        /// <summary>
        /// This is a plain flag that raises no change notification, and nothing in this class reads
        /// it.
        /// </summary>
        public bool IsStatusChangeEnabled { get; set; }

        public bool HasIncompleteItems
        {
            // An empty collection reports false here.
            get { return this.Any(x => x.IsComplete == false); }
        }

        /// <summary>
        /// Returns null both when no item matches and when the first match is not a T.
        /// </summary>
        public T FindRouteItemById<T>(int? routeItemId, WorkItemType workItemType)
            where T : class
        {
            // Equals on the boxed id compares against the nullable argument, so a null id matches
            // nothing with an id set.
            return this.FirstOrDefault(x => x.WorkItemId.Equals(routeItemId) && x.WorkItemType.Equals(workItemType)) as T;
        }

        /// <summary>
        /// Adds silently and raises one Reset afterwards instead of an event per item.
        /// </summary>
        public void AddRange(IEnumerable<IWorkItemEntity> range)
        {
            foreach (IWorkItemEntity workItemEntity in range)
            {
                Items.Add(workItemEntity);
            }

            // The reset is raised even when the range was empty.
            NotifyCollectionChanged();
        }

        public void RemoveAll(Predicate<IWorkItemEntity> match)
        {
            ((List<IWorkItemEntity>)Items).RemoveAll(match);
            // This also notifies when the predicate removed nothing.
            NotifyCollectionChanged();
        }

        public IEnumerable<RouteVisitEntity> RouteVisits => this.OfType<RouteVisitEntity>();

        public IEnumerable<RouteJobEntity> RouteJobs => this.OfType<RouteJobEntity>();

        public List<IRouteItemEntity> GetCallouts()
        {
            List<IRouteItemEntity> toReturn = new List<IRouteItemEntity>();

            // Completed items are excluded before the callout test, so a finished callout is never
            // returned.
            foreach (var workItem in this.Where(x => x is IRouteItemEntity && !x.IsComplete))
            {
                var routeItem = workItem as IRouteItemEntity;
                if (routeItem.IsCallout && routeItem.IsCalloutAccepted == false)
                {
                    toReturn.Add(routeItem);
                }
            }

            return toReturn;
        }

        public IEnumerable<IWorkItemEntity> GetIncompleteItems<T>()
        {
            // T is checked by type test only. ToArray takes a snapshot, so later changes to the
            // collection do not alter the returned items.
            return this.Where(x => x is T && x.IsComplete == false).ToArray();
        }

        public IList<RouteVisitEntity> GetMatchableVisits()
        {
            // For example, an incomplete, unqueued, actionable visit that is an accepted callout
            // qualifies; the same visit still awaiting acceptance does not.
            return this
                    .GetIncompleteItems<RouteVisitEntity>()
                    .OfType<RouteVisitEntity>()
                    .Where(x => x.QueuedByDriverTimestamp.HasValue == false && x.IsActionable && (x.IsCallout == false || x.IsCalloutAccepted))
                    .ToList();
        }

        private void NotifyCollectionChanged()
        {
            // Count and Item[] are raised here because writing to Items directly skipped the base
            // class's own property notifications.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset tells bound views to reload the whole list, since individual changes were not
            // reported.
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }

    public static class WorkItemsListExtensions
    {
        /// <summary>
        /// Same filter as the collection's GetMatchableVisits, for a plain list of visits.
        /// </summary>
        public static IList<RouteVisitEntity> GetMatchableVisits(this IList<RouteVisitEntity> workItems)
        {
            // Builds a new list, so the input list is left unchanged.
            return workItems
                    .Where(x => !x.IsComplete &&
                                x.QueuedByDriverTimestamp.HasValue == false &&
                                x.IsActionable &&
                                (x.IsCallout == false || x.IsCalloutAccepted)
                    )
                    .ToList();
        }
    }
}
