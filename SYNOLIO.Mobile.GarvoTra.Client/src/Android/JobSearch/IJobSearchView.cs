/*
 * View contract for searching work items: the presenter sets the hint, text and results, and the
 * view reports selection, text changes and cancel through callbacks.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.JobSearch
{
    public interface IJobSearchView : IView
    {
        void SetSearchHintText(int minimumLength);
        void SetSearchText(string text);
        Action<IWorkItemEntity> SelectedItemChanged { get; set; }
        Action<string> SearchTextChanged { get; set; }
        Action Cancel { get; set; }
        void SetItems(List<IWorkItemEntity> items);
    }
}
