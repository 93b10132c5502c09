/*
 * Pairs a search text with a work item, holding no logic.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.JobSearch
{
    public class JobSearchResult
    {
        public string SearchText { get; set; }

        public IWorkItemEntity WorkItem { get; set; }
    }
}
