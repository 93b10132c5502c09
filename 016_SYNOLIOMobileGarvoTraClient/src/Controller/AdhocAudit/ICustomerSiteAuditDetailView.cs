using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Container;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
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
