/*
 * Requests the entries of one mailbox, outbox or sentbox, and delivers them to a callback as a
 * list.
 */
using SYNOLIO.Broadcast;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class GetMailboxEntriesMessage : BroadcastMessage
    {
        public Mailbox MailboxType { get; private set; }

        public Action<System.Collections.Generic.IList<MailboxEntry>> Callback { get; private set; }

        public GetMailboxEntriesMessage(Mailbox mailboxType, Action<System.Collections.Generic.IList<MailboxEntry>> callback)
        {
            this.MailboxType = mailboxType;
            this.Callback = callback;
        }

        public enum Mailbox
        {
            Outbox,
            Sentbox,
            /// <summary>
            /// Sent shares Sentbox's value, so in the handler both reach the same case.
            /// </summary>
            Sent = Sentbox
        }
    }
}
