/*
 * Lets a child handler send lists of entities to outbound and single entities to outbound error;
 * it is attached through IOutboundEntityHandler<T>.InitiateChildOutboundHandler.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IChildOutboundEntityHnadler<T> where T : IMobileEntity
    {
        void SendChildEntitiesToOutbound(IList<T> entities);

        void SendChildEntityToOutboundError(T entity);
    }
}
