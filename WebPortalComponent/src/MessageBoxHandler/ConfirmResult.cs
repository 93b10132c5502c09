/*
 * Confirm dialog outcome; both flags can be set only inside this assembly.
 */
namespace WebPortalComponent.MessageBoxHandler;

public class ConfirmResult
{
    public bool Confirmed { get; internal set; }
    public bool Handled { get; internal set; }
}
