/*
 * Exposes editable lists of work item extras and secondary job prices, with a Save callback that
 * receives both lists together.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IAdditionalExtrasView : IView
    {
        Action<List<WorkItemExtraEntity>, List<JobPriceEntity>> Save { get; set; }
        List<JobPriceEntity> SecondaryJobs { get; set; }
        List<WorkItemExtraEntity> WorkItemExtras { get; set; }
    }
}
