using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
	public class OutboxController : BoxController<IOutboxView>
	{   
        public OutboxController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster){}

        /// <summary>
        /// Gets all the entries visibile for the view.
        /// </summary>
        /// <param name="callback">Callback to receive results.</param>
        public override void GetBoxEntries(System.Action<IList<MailboxEntry>> callback)
        {
            // Requests the Outbox mailbox by broadcast. The results arrive through the callback
            // rather than as a return value.
            this.Broadcast(new GetMailboxEntriesMessage(GetMailboxEntriesMessage.Mailbox.Outbox, callback));
        }
    }
}
