/*
 * Declares no members of its own, so it has SupplierSiteEntity's shape under a separate type.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RefuelSupplierSiteEntity : SupplierSiteEntity
    {
    }
}
