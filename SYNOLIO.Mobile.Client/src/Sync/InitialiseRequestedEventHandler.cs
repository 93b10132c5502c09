/*
 * Event delegate that carries InitialiseRequestedEventArgs.
 */
namespace SYNOLIO.Mobile.Client.Sync
{
    public delegate void InitialiseRequestedEventHandler(object sender, InitialiseRequestedEventArgs e);
}
