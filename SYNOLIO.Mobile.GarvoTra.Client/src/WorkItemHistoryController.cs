/*
 * Shows the work-item history of one parent (a collection route, collection schedule or container
 * schedule) in a view, filtered by customer or site name and sorted by time. The owner sets
 * ParentId and ParentType before activation. Activation clears the view, restores the saved filter
 * text and loads the history. Reloads also happen when the view asks to filter and when app data
 * is refreshed. Entities are fetched through broadcast messages, and their callbacks fill the
 * view.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class WorkItemHistoryController : GarvoTraBaseController<IWorkItemHistoryView>
    {
        /// <summary>
        /// Keeps the view's filter text from deactivation to the next activation, so the search
        /// survives navigation; it is null before the first deactivation.
        /// </summary>
        protected string SearchFilter;
        
        public int ParentId { get; set; }
        public HistoryOwnerType ParentType { get; set; }
        public WorkItemHistoryController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }
        /// <summary>
        /// Each filter request from the view reloads the history with the view's current filter
        /// text.
        /// </summary>
        public override void AttachView(IWorkItemHistoryView viewType)
        {
            viewType.FilterRecords += OnFilterRecords;
        }
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
                      
            // Clears anything left from an earlier parent, so stale rows and descriptions don't
            // show if the lookup finds nothing.
            View.WorkItemRecords = new List<WorkItemHistoryRecordEntity>();
            View.Description = string.Empty;
            View.SetSearchFilter(SearchFilter);
            RefreshWorkItemHistory();
            // Added on activation and removed on deactivation, so background data refreshes reload
            // the list only while this screen is active.
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            SearchFilter = View.GetSearchFilter();

            base.OnDeactivated(sender, e);
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;
        }

        private void OnFilterRecords()
        {
            RefreshWorkItemHistory();            
        }
        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            RefreshWorkItemHistory();
        }

        private void RefreshWorkItemHistory()
        {
            // Read before broadcasting, so the callbacks filter with the text current at request
            // time.
            var filter = View.GetSearchFilter();

            switch (ParentType)
            {
                case HistoryOwnerType.CollectionRoute:
                    Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(ParentId, false, (route) =>
                    {
                        // If no route is found, the records and description are left as they were.
                        if (route != null)
                        {
                            SetWorkItemRecords(route.HistoricalVisitRecords, filter);
                            View.Description = route.Description;
                        }
                    }));
                    break;
                case HistoryOwnerType.CollectionSchedule:
                    Broadcast(new GetEntityByIdMessage<CollectionScheduleEntity>(ParentId, false, (schedule) =>
                    {
                        if (schedule != null)
                        {
                            SetWorkItemRecords(schedule.HistoricalJobRecords, filter);
                            View.Description = schedule.Description;
                        }
                    }));
                    break;
                case HistoryOwnerType.ContainerSchedule:
                    Broadcast(new GetEntityByIdMessage<ContainerScheduleEntity>(ParentId, false, (schedule) =>
                    {
                        if (schedule != null)
                        {
                            SetWorkItemRecords(schedule.HistoricalJobRecords, filter);
                            View.Description = schedule.Description;
                        }
                    }));
                    break;
                // Any other owner type shows an empty list and no description.
                default:
                    View.WorkItemRecords = new List<WorkItemHistoryRecordEntity>();
                    View.Description = string.Empty;
                    break;
            }

            View.RefreshData();
        }

        private void SetWorkItemRecords(IList<WorkItemHistoryRecordEntity> historicalVisitRecords, string filter)
        {
            View.WorkItemRecords = new List<WorkItemHistoryRecordEntity>();

            if (historicalVisitRecords != null && historicalVisitRecords.Any())
            {
                // An empty or null filter keeps every record; otherwise "oak" matches CustomerName
                // "Oakwood Ltd" or CustomerSiteName "Big OAK Yard", ignoring case, and null names
                // never match.
                var items = historicalVisitRecords.Where(rv => (string.IsNullOrEmpty(filter) || ((rv.CustomerName != null && rv.CustomerName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) || (rv.CustomerSiteName != null && rv.CustomerSiteName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)))).ToList();
                // Ascending by Timestamp, so the oldest record comes first.
                View.WorkItemRecords = items.OrderBy(f => f.Timestamp).ToList();
            }
        }

    }
}
