/*
 * Contract for a history screen: a list of records, a description and a search filter that can be
 * both set and read back.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IWorkItemHistoryView : IView
    {
        Action FilterRecords { get; set; }
        List<WorkItemHistoryRecordEntity> WorkItemRecords { get; set; }
        string Description { get; set; }
        void SetSearchFilter(string filter);
        string GetSearchFilter();
        void RefreshData();
    }
}
