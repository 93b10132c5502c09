/*
 * Edits a single entity, which must be set on Entity before activation, because activation hands
 * it to the view. Save reads the edited entity back from the view and broadcasts a save that
 * closes the controller when it completes. Retry reads it back too, clears its send-failure
 * metadata, and then broadcasts a resend request.
 */
using System;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class EntityEditorController : Controller<IEntityEditorView>
    {
        public IMobileEntity Entity { get; set; }

        public EntityEditorController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IEntityEditorView viewType)
        {
            viewType.Save += OnSave;
            viewType.RetrySending += OnRetrySending;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            View.SetEntity(Entity);
        }

        private void OnSave()
        {
            // Replaces Entity with the view's copy, so the save sends the user's edits.
            Entity = View.GetEntity();

            Broadcast(new Broadcast.Entity.SaveEntityMessage(Entity, () =>
            {
                Close();
            }, null));
        }

        private void OnRetrySending()
        {
            Entity = View.GetEntity();

            // Resetting the fail count to 0 makes the entity count as pending again rather than
            // retrying.
            var metadata = Entity.GetMetadata();
            metadata.SendFailCount = 0;
            metadata.SendFailTimestamp = null;
            metadata.SendFailResendTimestamp = DateTimeOffset.Now;
            metadata.SendFailIsAcknowledged = false;

            // If the broadcast throws, the error is reported as a notification and the editor
            // still closes.
            try
            {
                Broadcast(new Broadcast.Entity.RetrySendingEntityMessage(Entity, () => { Close(); }));
            }
            catch (Exception ex)
            {
                BroadcastController.BroadcastMessage(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, "OnRetrySending"));
                Close();
            }
        }
    }
}
