/*
 * View contract for browsing mobile entities by type: the controller fills the type list and the
 * entities with an optional queue, reads the selections back, and handles type changes and editor
 * requests.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IEntityQueueBrowserView : IView
    {
        Action OpenEntityEditor { get; set; }
        Action EntityTypeChanged { get; set; }
        SYNOLIO.Mobile.Entity.IMobileEntity GetSelectedEntity();
        string GetSelectedEntityType();
        void SetEntities(IList<SYNOLIO.Mobile.Entity.IMobileEntity> entities, Sync.EntityQueue? queueType);
        void SetEntityTypes(string[] entityTypes);
    }
}
