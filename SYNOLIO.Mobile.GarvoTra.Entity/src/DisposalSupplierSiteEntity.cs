using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Just so we have a UI one to save getting confused with the DTO version
    /// </summary>
    public class DisposalSupplierSiteEntity : SupplierSiteEntity
    {
    }

    /// <summary>
    /// Empty subclass that adds no members to the base.
    /// </summary>
    public class UiDisposalSupplierSiteEntity : DisposalSupplierSiteEntity
    {
    }
}
