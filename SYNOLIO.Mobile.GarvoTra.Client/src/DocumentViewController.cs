/*
 * Hands a document list, set from outside, to the view so it can configure its buttons whenever
 * the controller is activated.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class DocumentViewController : GarvoTraBaseController<IDocumentView>
    {
        public IList<IDocumentProcessEntity> Documents { get; set; }

        public DocumentViewController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            // The base activation runs first, and Documents is passed as it stands, so it must be
            // assigned before activation.
            View.ConfigureButtons(Documents);
        }
    }
}
