/*
 * Reclassifies a container job under a new action. It copies the action's id and description onto
 * the job and maps the action's type to the job's own action type enum. It then saves the job and,
 * from the save callback, opens the editor controller that matches that type, passing the job as a
 * parameter. An action type outside the five handled values throws before anything is saved.
 */
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public static class ReclassifyHelper
    {
        public static void ReclassifyJob(IController context, ContainerJobEntity containerJob, ActionEntity newAction)
        {
            containerJob.ActionId = newAction.ActionId;
            containerJob.ActionDescription = newAction.Description;

            // Each of the five action types maps one-to-one; the id and description set above are
            // already on the job object when the default case throws.
            switch (newAction.ActionType)
            {
                case ActionEntity.ActionTypeEnum.Drop:
                    containerJob.ActionTypeEnum = ActionType.Drop;
                    break;
                case ActionEntity.ActionTypeEnum.Removal:
                    containerJob.ActionTypeEnum = ActionType.Removal;
                    break;
                case ActionEntity.ActionTypeEnum.Exchange:
                    containerJob.ActionTypeEnum = ActionType.Exchange;
                    break;
                case ActionEntity.ActionTypeEnum.Repair:
                    containerJob.ActionTypeEnum = ActionType.Repair;
                    break;
                case ActionEntity.ActionTypeEnum.Installation:
                    containerJob.ActionTypeEnum = ActionType.Installation;
                    break;
                default:
                    // Throwing here stops the method before the save message is broadcast, so
                    // nothing is written for an unknown type.
                    throw new Exception(string.Format(
                        "Invalid ActionType specified for ActionEntity {0}",
                        newAction.ActionId));
            }

            // Navigation happens inside the save callback, so the editor is opened only when the
            // save message invokes it.
            context.Broadcast(new SaveEntityMessage<ContainerJobEntity>(
                containerJob,
                () =>
                {
                    // The job is handed to the new editor under the key "Job".
                    var parameters = new Dictionary<string, object>
                    {
                        { "Job", containerJob }
                    };

                    Type controllerType = null;
                    // Chooses the editor from the enum value set by the first switch, one
                    // controller per action type.
                    switch (containerJob.ActionTypeEnum)
                    {
                        case ActionType.Drop: controllerType = typeof(DropContainerJobEditorController); break;
                        case ActionType.Removal: controllerType = typeof(RemovalContainerJobEditorController); break;
                        case ActionType.Exchange: controllerType = typeof(ExchangeContainerJobEditorController); break;
                        case ActionType.Repair: controllerType = typeof(RepairContainerJobEditorController); break;
                        case ActionType.Installation: controllerType = typeof(InstallationContainerJobEditorController); break;
                        default:
                            throw new Exception(string.Format(
                        "Invalid ActionType specified for JobEntity {0}",
                        containerJob.JobId));
                    }

                    context.Broadcast(new ShowControllerMessage(
                        context,
                        controllerType,
                        parameters,
                        true));
                }));
        }
    }
}
