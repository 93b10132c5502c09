/*
 * Image file owned by a route job; setting ParentId initialises the file with the route job entity
 * name and the id.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class RouteJobContainerImageFile : ImageFile
    {
        public int ParentId
        {
            get => OwnerId;
            set => Initialise(nameof(RouteJobEntity), value);
        }
    }
}
