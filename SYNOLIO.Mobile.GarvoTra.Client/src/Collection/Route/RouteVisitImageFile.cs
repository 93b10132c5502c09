/*
 * Image file owned by a route visit; setting ParentId initialises the file with the route visit
 * entity name and the id.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route
{
    public class RouteVisitImageFile : ImageFile
    {
        public int ParentId
        {
            get => OwnerId;
            set => Initialise(nameof(RouteVisitEntity), value);
        }
    }
}
