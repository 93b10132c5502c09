/*
 * Handles a prompt raised with a URL, a message and a default text, answering with a PromptResult.
 */
namespace WebPortalComponent
{
    public interface IPromptHandler
    {
        MessageBoxHandler.PromptResult OnPrompt(string url, string message, string defaultMessage);
    }
}
