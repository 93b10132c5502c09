/*
 * The result a modal controller reports when it closes: nothing chosen, or confirmed.
 */
namespace SYNOLIO.Mobile.Client.Controller
{
    public enum ModalResult
    {
        None,
        OK
    }
}
