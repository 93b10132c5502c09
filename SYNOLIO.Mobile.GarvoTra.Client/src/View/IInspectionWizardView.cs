/*
 * The inspection wizard reuses the route item image gallery contract unchanged.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IInspectionWizardView : IRouteItemImageGalleryView
    {
    }
}
