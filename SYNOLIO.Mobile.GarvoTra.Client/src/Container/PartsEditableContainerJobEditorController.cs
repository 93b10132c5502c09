/*
 * Keeps a container job's part lines in step with the container type chosen in the view. The
 * stored part lines are loaded once on first activation. They are rebuilt against the parts
 * associated with the selected type on every activation and every type change. Edited quantities
 * are copied back from the view on deactivation and before saving. After a save or completion, all
 * stored lines are deleted and only those with a quantity are written again. A type change that
 * would drop part lines carrying a quantity asks the user first and, if refused, restores the
 * previous selection.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container
{
    public abstract class PartsEditableContainerJobEditorController<VT> : ContainerJobEditorController<VT> where VT : IPartEditableContainerJobView
    {
        /// <summary>
        /// ContainerParts holds the container types that can be parts of the selected type; after a
        /// rebuild, JobParts holds exactly one detail line per entry, in the same order.
        /// </summary>
        protected List<ContainerTypeEntity> ContainerParts { get; private set; }
        protected List<ContainerJobDetailEntity> JobParts { get; private set; }

        /// <summary>
        /// Set just before a type change is evaluated, so a declined change can put back both the
        /// controller selection and the view selection.
        /// </summary>
        private ContainerTypeEntity previousContainerType;

        protected PartsEditableContainerJobEditorController(IBroadcastController broadcastController, ITagReadHelper tagReadHelper, IToaster toaster) : base(broadcastController, tagReadHelper, toaster)
        {
            ContainerParts = [];
            JobParts = [];
        }

        public override void AttachView(VT viewType)
        {
            base.AttachView(viewType);

            // Subscribed after the base attach so the view is in place before type changes are
            // handled.
            viewType.ContainerTypeChanged += OnContainerTypeChanged;
        }

        protected override void OnFirstActivated(object sender, System.EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Loads the job's stored detail lines into JobParts with no follow-up; the rebuild
            // against the container type happens in OnActivated.
            RefreshJobParts(null);
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);

            // Called without an argument, so it rebuilds against the current SelectedContainerType
            // without asking for confirmation.
            RefreshParts();
        }

        protected override void OnDeactivated(object sender, System.EventArgs e)
        {
            // Keeps the view's edited quantities so the next activation's rebuild starts from them
            // instead of from the last stored values.
            var parts = View.GetParts();
            this.JobParts.Clear();
            this.JobParts.AddRange(parts);

            base.OnDeactivated(sender, e);
        }

        protected override void OnSave()
        {
            // Captured before base.OnSave so SaveParts, which runs from OnSaved, writes what the
            // user entered.
            var parts = View.GetParts();
            this.JobParts.Clear();
            this.JobParts.AddRange(parts);

            base.OnSave();
        }

        protected override void OnSaved()
        {
            this.SaveParts();

            base.OnSaved();
        }

        protected override void OnComplete()
        {
            this.SaveParts();

            base.OnComplete();
        }

        private void OnContainerTypeChanged()
        {
            // Recorded before the view's new value is read, because RefreshParts may need to roll
            // back to it.
            this.previousContainerType = SelectedContainerType;

            var newContainerType = this.View.GetSelectedContainerType();

            this.RefreshParts(newContainerType);
        }

        /// <summary>
        /// A null argument means refresh for the current type; a non-null argument is a proposed
        /// change that is adopted only if compatible or confirmed.
        /// </summary>
        private void RefreshParts(ContainerTypeEntity newContainerType = null)
        {
            // With no type at all, both lists are emptied and the view is left as it was.
            if (newContainerType is null && SelectedContainerType is null)
            {
                this.ContainerParts.Clear();
                this.JobParts.Clear();

                return;
            }

            GetPartsForContainerType(newContainerType ?? SelectedContainerType, (partsAvailable) =>
            {
                if (newContainerType is not null)
                {
                    // A change is incompatible when a line with Quantity above zero has no
                    // matching part in the new type. Example: lines A (qty 2) and B (qty 0) with
                    // new parts B and C trigger the dialog; with A at qty 0, the change goes ahead
                    // and A is dropped.
                    if (JobParts.Any(jobPart =>
                        jobPart.Quantity > 0
                        && !partsAvailable.Any(p => p.ContainerTypeId == jobPart.ContainerTypeId)))
                    {
                        Broadcast(new ShowChoiceDialogMessage(
                            this,
                            strings.Confirm,
                            strings.SomePartsNotCompatible_RemoveParts,
                            false,
                            delegate (DialogChoice choice)
                            {
                                // Accepting clears every line first, so the rerun builds fresh
                                // zero-quantity lines for all parts of the new type.
                                if (choice == DialogChoice.Yes)
                                {
                                    this.JobParts.Clear();
                                    this.SelectedContainerType = newContainerType;
                                    RefreshParts();
                                }
                                else
                                {
                                    // We need to remove and then re-add because we just want to cancel the change,
                                    // not simulate it again
                                    this.View.ContainerTypeChanged -= OnContainerTypeChanged;
                                    
                                    this.SelectedContainerType = previousContainerType;
                                    this.View.SetSelectedContainerType(previousContainerType);

                                    this.View.ContainerTypeChanged += OnContainerTypeChanged;
                                }
                            },
                            true
                        ));

                        // While the dialog is open, ContainerParts, JobParts and the view stay
                        // unchanged.
                        return;
                    }
                    else
                    {
                        this.SelectedContainerType = newContainerType;
                    }
                }

                this.ContainerParts.Clear();
                this.ContainerParts.AddRange(partsAvailable);

                // Existing lines are indexed by part type so parts still available keep their
                // quantities; ToDictionary throws if two lines share a ContainerTypeId.
                var groupedJobParts = this.JobParts.ToDictionary(jp => jp.ContainerTypeId);
                
                this.JobParts.Clear();

                // Each available part gets its existing line or a new empty one; lines for parts
                // the type no longer offers are discarded here.
                foreach (var part in ContainerParts)
                {
                    if (groupedJobParts.ContainsKey(part.ContainerTypeId))
                    {
                        this.JobParts.Add(groupedJobParts[part.ContainerTypeId]);
                    }
                    else
                    {
                        // A new line is tied to the current job by both id and GUID and starts at
                        // quantity 0.
                        this.JobParts.Add(new ContainerJobDetailEntity
                        {
                            ParentId = this.ContainerJob.JobId,
                            JobGUID = this.ContainerJob.GUID,
                            Quantity = 0,
                            ContainerTypeId = part.ContainerTypeId,
                            ContainerTypeDescription = part.Description
                        });
                    }
                }

                this.View.SetParts(this.JobParts);
            });
        }

        /// <summary>
        /// Replaces JobParts with the stored detail lines whose parent is ContainerJob, then runs
        /// the callback if one was given.
        /// </summary>
        private void RefreshJobParts(System.Action callback)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<ContainerJobDetailEntity>(ContainerJob,
                (containerJobDetails) =>
                {
                    this.JobParts.Clear();
                    this.JobParts.AddRange(containerJobDetails);

                    if (callback is not null) callback();
                },
                null));
        }

        /// <summary>
        /// Fetches all associations and then all container types, keeps associations whose parent
        /// is the given type, and maps each child id to its ContainerTypeEntity. Every path through
        /// the handlers ends by passing the collected list to the callback, possibly empty after a
        /// notification.
        /// </summary>
        private void GetPartsForContainerType(ContainerTypeEntity containerType, System.Action<IList<ContainerTypeEntity>> callback)
        {
            var containerTypeParts = new List<ContainerTypeEntity>();

            Broadcast(new GetAllEntitiesMessage<ContainerTypeAssociationEntity>((associations) =>
            {
                if (associations is null)
                {
                    this.Broadcast(new NotificationMessage(strings.NoContainerTypeAssociationsAvailable, null));
                    // No associations at all: the container types are never fetched and the
                    // callback gets an empty list.
                    callback(containerTypeParts);

                    return;
                }

                Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>((containerTypes) =>
                {
                    if (containerTypes is null)
                    {
                        Broadcast(new NotificationMessage(strings.NoContainerTypesAvailable, null));
                    }
                    else
                    {
                        // Replaces the fetched list with a copy holding only this type's
                        // associations.
                        associations = [.. associations.Where(a => a.ParentContainerTypeId == containerType.ContainerTypeId)];
                        if (associations.Count < 1)
                        {
                            Broadcast(new NotificationMessage(string.Format(
                                strings.NoContainerTypeAssociationsAvailableForParentContainerOfType,
                                containerType.Description), null));
                        }
                        else
                        {
                            foreach (var associatedType in associations)
                            {
                                // Associations whose child id has no container type are skipped
                                // silently; a notification appears only if none match.
                                var matchingParent = containerTypes.FirstOrDefault(cType => cType.ContainerTypeId == associatedType.ContainerTypeId);
                                if (matchingParent is not null)
                                {
                                    containerTypeParts.Add(matchingParent);
                                }
                            }

                            if (containerTypeParts.Count < 1)
                            {
                                Broadcast(new NotificationMessage(string.Format(
                                    strings.NoContainerTypesAvailableAssociatedWithParentContainerType,
                                    Job.ContainerTypeDescription), null));
                            }
                        }
                    }

                    if (callback is not null) callback(containerTypeParts);
                }));
            }));
        }

        /// <summary>
        /// Uses delete-then-insert: every stored line of Job is deleted, then only lines with a
        /// nonzero value are saved.
        /// </summary>
        private void SaveParts()
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<ContainerJobDetailEntity>(Job, (existingParts) =>
            {
                foreach (var existing in existingParts)
                {
                    this.Broadcast(new DeleteEntityMessage<ContainerJobDetailEntity>(existing, false));
                }

                foreach (var part in this.JobParts)
                {
                    // Example: line A with Quantity 0 and PlannedQuantity 0 is not saved, so a
                    // previously stored A disappears; line B with Quantity 3 is saved.
                    if (part.Quantity > 0d || part.PlannedQuantity > 0d)
                    {
                        Broadcast(new SaveEntityMessage<ContainerJobDetailEntity>(part));
                    }
                }
            }));
        }
    }
}
