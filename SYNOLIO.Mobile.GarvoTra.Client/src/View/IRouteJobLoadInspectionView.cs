/*
 * Contract for a screen that inspects a route job's load; handlers and data pass through
 * properties, and photos are pushed in with SetPhotos.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IRouteJobLoadInspectionView : IView
    {
        Action<bool> Cancel { get; set; }
        List<InspectionMaterial> InspectionMaterials { get; set; }
        void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType);
        IRouteItemEntity RouteItem { get; set; }
    }
}
