/*
 * Declares a generic marker interface binding an agent to one IRequest type.
 */
namespace SYNOLIO.Mobile.Client.Request
{
    public interface IRequestAgent<TRequest> : IRequestAgent where TRequest : IRequest
    {
    }
}
