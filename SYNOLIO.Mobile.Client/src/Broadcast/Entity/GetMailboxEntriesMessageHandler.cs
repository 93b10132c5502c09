/*
 * Reads the outbox or sentbox entries from the entity manager, as the mailbox type selects, and
 * hands the list to the message's callback. A failing callback triggers two notification
 * broadcasts and is rethrown. Handled is set only when the switch completes without an exception.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetMailboxEntriesMessageHandler : BroadcastMessageHandler<GetMailboxEntriesMessage>
    {
        private readonly IMobileEntityManager entityManager;

        public GetMailboxEntriesMessageHandler(IMobileEntityManager entityManager)
        {
            this.entityManager = entityManager;
        }

        public override void HandleBroadcastMessage(GetMailboxEntriesMessage message)
        {
            // Sent has Sentbox's value and takes that case. Any other value, such as an integer
            // cast to Mailbox, reaches default.
            switch (message.MailboxType)
            {
                case GetMailboxEntriesMessage.Mailbox.Outbox:
                    // Manager errors here fall outside the try below, so they propagate with no
                    // notifications.
                    System.Collections.Generic.IList<MailboxEntry> outboxResult = this.entityManager.GetOutboxEntries();

                    try
                    {
                        if (message.Callback != null)
                            message.Callback.Invoke(outboxResult);
                    }
                    catch (Exception ex)
                    {
                        this.BroadcastController.BroadcastMessage(new NotificationMessage("GetMailboxEntries Broadcast Message Callback threw an exception", true));
                        this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));

                        // Rethrowing skips both the break and the Handled assignment.
                        throw;
                    }
                    break;
                case GetMailboxEntriesMessage.Mailbox.Sentbox:
                    System.Collections.Generic.IList<MailboxEntry> sentboxResult = this.entityManager.GetSentboxEntries();

                    try
                    {
                        if (message.Callback != null)
                            message.Callback.Invoke(sentboxResult);
                    }
                    catch (Exception ex)
                    {
                        this.BroadcastController.BroadcastMessage(new NotificationMessage("GetMailboxEntries Broadcast Message Callback threw an exception", true));
                        this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));

                        throw;
                    }
                    break;
                default:
                    // For example, (Mailbox)5 ends here, and the message stays unhandled.
                    throw new ArgumentException("Unexpected MailboxType supplied");
            }

            message.Handled = true;
        }
    }
}
