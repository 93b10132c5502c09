/*
 * Filters a caller-supplied list of work items by the text typed into the view and shows the
 * result. SavedSearchText prefills the view on activation. Cancelling or picking an item closes
 * the screen with a JobSearchResult carrying the current text and, on selection, the chosen item.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.JobSearch;
using SYNOLIO.Mobile.GarvoTra.Client.JobSearch;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class JobSearchController : GarvoTraBaseController<IJobSearchView>
    {
        /// <summary>
        /// With this limit "ab" shows the full list while "abc" filters it.
        /// </summary>
        private const int MINIMUM_SEARCH_LENGTH = 3;

        public string SavedSearchText { get; set; }
        public List<IWorkItemEntity> WorkItems { get; set; }

        private string searchText = string.Empty;

        public JobSearchController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);
            View.SetSearchHintText(MINIMUM_SEARCH_LENGTH);

            // Only the view text is set here; the filter uses searchText, which changes only
            // through OnSearchTextChanged.
            if (SavedSearchText != null)
            {
                View.SetSearchText(SavedSearchText);
            }

            RefreshItems();
        }

        public override void AttachView(IJobSearchView viewType)
        {
            viewType.SelectedItemChanged += OnSelectedItemChanged;
            viewType.SearchTextChanged += OnSearchTextChanged;
            viewType.Cancel += OnCancel;
        }

        private void OnSearchTextChanged(string searchText)
        {
            // An unchanged text skips filtering again.
            if (this.searchText != searchText)
            {
                this.searchText = searchText;
                RefreshItems();
            }
        }

        private void OnCancel()
        {
            CloseResult = new JobSearchResult()
            {
                SearchText = searchText
            };
            Close();
        }

        private void OnSelectedItemChanged(IWorkItemEntity item)
        {
            CloseResult = new JobSearchResult()
            {
                SearchText = searchText,
                WorkItem = item
            };
            Close();
        }

        private void RefreshItems()
        {
            List<IWorkItemEntity> workItems = WorkItems;

            // Below the minimum length or for blank text the full WorkItems list is shown
            // unfiltered.
            if (!string.IsNullOrWhiteSpace(searchText) && searchText.Length >= MINIMUM_SEARCH_LENGTH)
            {
                // Only the search text is lowered, and Contains compares case-sensitively, so
                // upper-case letters in SearchString never match.
                string searchTextLower = searchText.ToLower();
                workItems = workItems.Where(x =>
                    (x as IRouteItemEntity).SearchString != null &&
                    (x as IRouteItemEntity).SearchString.Contains(searchTextLower)).ToList();
            }

            View.SetItems(workItems);
        }
    }
}
