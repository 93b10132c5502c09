/*
 * Base for mailbox list screens. On each activation it asks the subclass for entries and passes
 * whatever list the callback delivers to the view.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
    /// <summary>
    /// Lists the entries of one mailbox; the box is chosen by GetBoxEntries.
    /// </summary>
    public abstract class BoxController<T> : Controller<T> where T : IBoxView
    {
        protected BoxController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Subclasses must invoke the callback with the entries; the view is only updated when they
        /// do.
        /// </summary>
        public abstract void GetBoxEntries(Action<IList<MailboxEntry>> callback);

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            GetBoxEntries(entries => View.SetEntries(entries));
        }
    }
}
