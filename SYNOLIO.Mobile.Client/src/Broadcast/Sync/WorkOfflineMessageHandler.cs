/*
 * Class with only a parameterless constructor and no other members.
 */
namespace SYNOLIO.Mobile.Client.Broadcast.Sync
{
    public class WorkOfflineMessageHandler
    {
        public WorkOfflineMessageHandler()
        {
        }
    }
}
