/*
 * Kinds of site; Supplier and LandfillSite both equal DisposalSite, and Customer equals
 * CustomerSite.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum SiteKind
    {
        CompanyOutlet,
        RefuelDepot,
        DisposalSite,
        CustomerSite,
        WorkItem,
        Customer = CustomerSite,
        Refuel = RefuelDepot,
        Supplier = DisposalSite,
        LandfillSite = DisposalSite
    }
}
