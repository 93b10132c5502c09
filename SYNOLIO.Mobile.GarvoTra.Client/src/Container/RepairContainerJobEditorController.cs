/*
 * Repair-job editor controller that adds reclassification to the parts-editable container job
 * editor. Attaching a view subscribes to its Reclassify event, and every activation reloads the
 * Reclassify-type actions, sorted by description, into ReclassifyActions and the view. A
 * reclassify request needs an action chosen in the view. The job's ContainerJobDetailEntity
 * children are then fetched, and if any exist the user must confirm their deletion before
 * ReclassifyHelper reclassifies the job. Tag and serial number updates are passed straight to the
 * view.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public class RepairContainerJobEditorController : PartsEditableContainerJobEditorController<IRepairContainerJobEditorView>
    {
        protected List<ActionEntity> ReclassifyActions { get; private set; }
        protected ActionEntity SelectedReclassifyAction { get; private set; }

        public RepairContainerJobEditorController(
            IBroadcastController broadcastController,
            ITagReadHelper tagReadHelper,
            IToaster toaster)
            : base(broadcastController, tagReadHelper, toaster)
        {
            // The list is created once and refilled in place on each refresh, so the view always
            // receives the same list reference.
            ReclassifyActions = new List<ActionEntity>();
        }

        public override void AttachView(IRepairContainerJobEditorView viewType)
        {
            base.AttachView(viewType);
            viewType.Reclassify += OnReclassify;
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);
            RefreshReclassifyActions();
        }

        protected override void SetViewTag(string tag)
        {
            View.SetTag(tag);
        }

        protected override void SetViewSerialNumber(string serialNumber)
        {
            View.SetSerialNumber(serialNumber);
        }

        private void OnReclassify()
        {
            // The chosen action is read from the view at the time of the request, not from
            // ReclassifyActions.
            var reclassifyTo = View.GetReclassifyAction();
            if (reclassifyTo == null)
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.PleaseSelectReclassifyAction));
                return;
            }

            // Reclassification runs only when validation reports true; a declined confirmation
            // leaves the job and its details as they were.
            ValidateReclassify(isOk =>
            {
                if (isOk)
                {
                    ReclassifyHelper.ReclassifyJob(this, ContainerJob, reclassifyTo);
                }
            });
        }

        private void ValidateReclassify(System.Action<bool> callback)
        {
            // The job's detail entities, treated here as its parts, are requested by parent, and
            // the reply arrives in the callback.
            Broadcast(new GetEntitiesByParentTemplateMessage<ContainerJobDetailEntity>(
                ContainerJob,
                containerJobParts =>
                {
                    if (containerJobParts.Count > 0)
                    {
                        Broadcast(new ShowChoiceDialogMessage(this, strings.Confirm,
                            strings.PartsWillBeRemovedProceed,
                            false, choice =>
                            {
                                // Only a positive choice deletes anything: every part is deleted
                                // by message before the callback reports true, and any other
                                // choice reports false.
                                if (choice == DialogChoice.Positive)
                                {
                                    foreach (var part in containerJobParts)
                                    {
                                        Broadcast(new DeleteEntityMessage<ContainerJobDetailEntity>(part));
                                    }

                                    callback.Invoke(true);
                                }
                                else
                                {
                                    callback.Invoke(false);
                                }
                            }, true));
                    }
                    else
                    {
                        // With no parts there is nothing to confirm, so validation passes at once.
                        callback.Invoke(true);
                    }
                }));
        }

        private void RefreshReclassifyActions()
        {
            // get all actions of type 'Reclassify'
            Broadcast(new GetAllEntitiesMessage<ActionEntity>(actions =>
            {
                // Only Reclassify-type actions are kept, ordered by description for display.
                var orderedActions = actions.Where(action => action.ActionType == ActionEntity.ActionTypeEnum.Reclassify)
                    .OrderBy(a => a.Description);
                ReclassifyActions.Clear();
                ReclassifyActions.AddRange(orderedActions);
                View.SetReclassifyActions(ReclassifyActions);
            }));
        }
    }
}
