/*
 * Handler signature that receives the sender and SaveRequestEventArgs for a save request.
 */
namespace SYNOLIO.Mobile.Entity
{
    public delegate void SaveRequestEventHandler(object sender, SaveRequestEventArgs e);
}
