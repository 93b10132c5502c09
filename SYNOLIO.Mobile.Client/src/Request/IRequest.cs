/*
 * Base request contract: a settable int id, a completion call and a RequestExecuted event.
 */
namespace SYNOLIO.Mobile.Client.Request
{
    public interface IRequest
    {
        event EventHandler<RequestExecutedEventArgs> RequestExecuted;

        int RequestId { get; set; }

        void CompleteRequest();
    }
}
