/*
 * View contract for screens that are handed a list of mailbox entries to show.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IBoxView : IView
    {
        void SetEntries(IList<MailboxEntry> entries);
    }
}
