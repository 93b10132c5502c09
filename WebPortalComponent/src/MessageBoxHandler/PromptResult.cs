/*
 * Prompt outcome holding only whether it was handled, set internally.
 */
namespace WebPortalComponent.MessageBoxHandler
{
    public class PromptResult
    {
        public bool Handled { get; internal set; }
    }
}
