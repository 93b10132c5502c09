/*
 * Typed request that runs by being handed an agent of type T, which must be an IRequestAgent.
 */
namespace SYNOLIO.Mobile.Client.Request
{
    public interface IRequest<T> : IRequest where T : IRequestAgent
    {
        void ExecuteRequest(T agent);
    }
}
