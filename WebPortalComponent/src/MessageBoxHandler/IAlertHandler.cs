/*
 * Handles an alert raised with a URL and a message, answering with a bool.
 */
namespace WebPortalComponent
{
    public interface IAlertHandler
    {
        bool OnAlert(string url, string message);
    }
}
