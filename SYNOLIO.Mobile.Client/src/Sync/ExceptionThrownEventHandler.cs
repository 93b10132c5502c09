/*
 * Event delegate that carries an ExceptionThownEventArgs; both ISyncController and ISyncManager
 * raise events of this type.
 */
namespace SYNOLIO.Mobile.Client.Sync
{
    public delegate void ExceptionThrownEventHandler(object sender, ExceptionThownEventArgs e);
}
