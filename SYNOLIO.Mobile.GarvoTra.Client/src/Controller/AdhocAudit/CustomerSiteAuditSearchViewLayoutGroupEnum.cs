/*
 * Layout choices for the audit search screen. The Show names are aliases with the same values; for
 * example, ShowAll equals MapAndCustomerSiteAuditSearch.
 */
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

namespace SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit
{
    public enum CustomerSiteAuditSearchViewLayoutGroupEnum
    {
        MapAndCustomerSiteAuditSearch,
        Map,
        CustomerSiteAuditSearch,
        ShowAll = MapAndCustomerSiteAuditSearch,
        ShowMapOnly = Map,
        ShowSearchOnly = CustomerSiteAuditSearch
    }
}
