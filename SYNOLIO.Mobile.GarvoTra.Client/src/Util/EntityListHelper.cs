using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class EntityListHelper
    {
        /// <summary>
        /// Returns an empty string when id is null or no entity of type T has that id.
        /// </summary>
        public static string GetListableEntityDescription<T>(IBroadcaster broadcaster, int? id) where T : IListableEntity
        {
            string description = string.Empty;
            if (id.HasValue) {
                broadcaster.Broadcast(new GetAllEntitiesMessage<T>(entities => {
                    if (entities != null && entities.Count > 0) {
                        var entity = entities.FirstOrDefault(e => e.GetId() == id.Value);

                        if (entity != null) {
                            description = entity.Description;
                        }
                    }
                }));
            }

            return description;
        }
    }
}
