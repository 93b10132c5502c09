/*
 * Disposable request registry: PlaceRequest returns an int, and GetRequest and RemoveRequest take
 * an int of the same kind.
 */
namespace SYNOLIO.Mobile.Client.Request
{
    public interface IRequestManager : IDisposable
    {
        int PlaceRequest<T>(IRequest<T> request) where T : IRequestAgent;

        IRequest<T> GetRequest<T>(int requestId) where T : IRequestAgent;

        void RemoveRequest(int requestId);
    }
}
