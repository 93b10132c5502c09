/*
 * Site detail screen of an ad hoc audit. The caller fills the site details, its order items and
 * the ad hoc job history, and sets or reads the selected item. Each per-item hook receives the
 * item the user acted on, while creating a new bin and cancelling carry no argument.
 * InitiateSearchingUI and CompleteSearchingUI form a start and end pair.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit
{
    public interface ICustomerSiteAuditDetailView : IView
    {
        Action CreateNewBin { get; set; }
        Action<SiteOrderItemAuditEntity> DeliverToExisting { get; set; }
        Action<SiteOrderItemAuditEntity> RepairExisting { get; set; }
        Action<SiteOrderItemAuditEntity> ExchangeExisting { get; set; }
        Action<SiteOrderItemAuditEntity> RemoveExisting { get; set; }
        Action<SiteOrderItemAuditEntity> MoveLocation { get; set; }
        Action Cancel { get; set; }
        void SetSelectedSiteOrderItem(SiteOrderItemAuditEntity selectedSiteOrderItem);
        void SetSiteDetail(CustomerSiteAuditEntity siteDetails);
        void SetSiteOrderItems(IList<SiteOrderItemAuditEntity> listSiteOrderItems);
        void SetAdhocJobHistory(IList<AdhocJobHistoryEntity> adhocHistoryResults);
        SiteOrderItemAuditEntity GetSelectedSiteOrderItem();
        void InitiateSearchingUI();
        void CompleteSearchingUI();
    }
}
