/*
 * Adds a typed DisposeResources call for one entity of the handled type.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IEntityHandler<T> : IEntityHandler where T : IMobileEntity
    {
        void DisposeResources(T entity);
    }
}
