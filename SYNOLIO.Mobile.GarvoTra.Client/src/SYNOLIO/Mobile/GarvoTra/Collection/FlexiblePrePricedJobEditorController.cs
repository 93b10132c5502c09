/*
 * Builds the container type and material combinations of the current collection job for a flexible
 * pre-priced editor view and keeps them in step with the view's edits. On activation, and after
 * each remove or update event from the view, a refresh rebuilds two lists from the job's
 * combination entities: those with an actual quantity and those without, which are shown as
 * extras. Container types and materials are fetched through broadcast messages and joined by id to
 * supply descriptions. The event handlers change ActualQuantity on the job's own entities, or
 * append a new entity, and then refresh so the view shows the result.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Collection;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Collection
{
    public class FlexiblePrePricedJobEditorController : CollectionJobEditorController<IFlexiblePrePricedJobEditorView>
    {
        /// <summary>
        /// Combinations whose entity has an ActualQuantity; this list is replaced with a new one on
        /// every refresh.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> CollectionJobCombinations { get; private set; }

        /// <summary>
        /// Combinations whose entity has no ActualQuantity; this list is also replaced on every
        /// refresh.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> ExtraCombinations { get; private set; }

        public FlexiblePrePricedJobEditorController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Wires the view's remove and update events to the handlers, which edit CollectionJob and
        /// then refresh.
        /// </summary>
        public override void AttachView(IFlexiblePrePricedJobEditorView viewType)
        {
            base.AttachView(viewType);

            viewType.RemoveCombination += OnRemoveCollectionJobCombination;
            viewType.UpdateCombination += OnUpdateCollectionJobCombination;
        }

        /// <summary>
        /// Rebuilds after the base activation, so the lists reflect the job as it is when the
        /// editor becomes active.
        /// </summary>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            RefreshCollectionJobCombinations();
        }

        /// <summary>
        /// Each call discards the previous lists and pushes fresh container types, materials,
        /// extras and combinations to the view.
        /// </summary>
        private void RefreshCollectionJobCombinations()
        {
            var flexiblePrePricedContainerTypes = new List<ContainerTypeEntity>();

            var flexiblePrePricedMaterials = new List<MaterialEntity>();

            CollectionJobCombinations = new List<JobContainerTypeMaterialCombination>();

            ExtraCombinations = new List<JobContainerTypeMaterialCombination>();

            // Get flexible pre-priced container types
            if (CollectionJob.ContainerTypeMaterialCombinations != null && CollectionJob.ContainerTypeMaterialCombinations.Any())
            {
                // Duplicate ids are harmless here because the list is only used for Contains
                // checks.
                var containerTypeIds = CollectionJob.ContainerTypeMaterialCombinations.Select((com) => (com.ContainerTypeId)).ToList();

                // The loop below reads the lists filled in these callbacks, so a combination can
                // only match if the callback has already run by then.
                Broadcast(new GetAllEntitiesMessage<ContainerTypeEntity>((containerTypes) =>
                { 
                    if (containerTypes != null && containerTypes.Any())
                    {
                        // Container types hidden from top level are left out, so combinations
                        // using them end up in neither list.
                        flexiblePrePricedContainerTypes.AddRange(containerTypes.Where((ct) => containerTypeIds.Contains(ct.ContainerTypeId) && !ct.HideFromTopLevel));
                    }
                }));
            }

            // Get flexible pre-priced materials
            if (CollectionJob.ContainerTypeMaterialCombinations != null && CollectionJob.ContainerTypeMaterialCombinations.Any())
            {
                var materialIds = CollectionJob.ContainerTypeMaterialCombinations.Select((com) => (com.MaterialId)).ToList();

                Broadcast(new GetAllEntitiesMessage<MaterialEntity>((materials) =>
                {
                    if (materials != null && materials.Any())
                    { 
                        flexiblePrePricedMaterials.AddRange(materials.Where((m) => materialIds.Contains(m.MaterialId)));
                    }
                }));
            }

            // A null combination list is treated as empty, so the view receives empty lists.
            foreach (var expectedCombination in CollectionJob.ContainerTypeMaterialCombinations ?? new List<ContainerTypeMaterialCombinationEntity>())
            {
                var containerType = flexiblePrePricedContainerTypes.FirstOrDefault((ct) => ct.ContainerTypeId.Equals(expectedCombination.ContainerTypeId));

                var material = flexiblePrePricedMaterials.FirstOrDefault((m) => m.MaterialId.Equals(expectedCombination.MaterialId));

                // A combination whose container type or material was not found is skipped without
                // notice.
                if (containerType != null && material != null)
                {
                    var combination = new JobContainerTypeMaterialCombination()
                    {
                        ContainerTypeMaterialCombinationId = expectedCombination.ContainerTypeMaterialCombinationId,
                        ContainerTypeId = containerType.ContainerTypeId,
                        ContainerTypeDescription = containerType.Description,
                        MaterialId = material.MaterialId,
                        MaterialDescription = material.Description,
                        ExpectedQuantity = expectedCombination.ExpectedQuantity,
                        ActualQuantity = expectedCombination.ActualQuantity
                    };

                    // For example, an entity with ActualQuantity 3 goes to
                    // CollectionJobCombinations, while one with null goes to ExtraCombinations.
                    if (expectedCombination.ActualQuantity.HasValue)
                    {
                        // It is a Flexible Pre-Priced expected pre-priced combination
                        CollectionJobCombinations.Add(combination);
                    }
                    else
                    {
                        // It is an extra combination
                        ExtraCombinations.Add(combination);
                    }

                }
            }

            View.SetFlexiblePrePricedContainerTypes(flexiblePrePricedContainerTypes);

            View.SetFlexiblePrePricedMaterials(flexiblePrePricedMaterials);

            View.SetExtraCombinations(ExtraCombinations);

            View.SetCombinations(CollectionJobCombinations);
        }

        /// <summary>
        /// Removing does not delete the entity; it clears ActualQuantity, so on refresh that
        /// combination reappears among the extras.
        /// </summary>
        private void OnRemoveCollectionJobCombination(int containerJobCombinationId)
        {
            if (CollectionJob.ContainerTypeMaterialCombinations.Any((e) => (e.ContainerTypeMaterialCombinationId.Equals(containerJobCombinationId))))
            {
                foreach (var collectionJobCombination in CollectionJob.ContainerTypeMaterialCombinations.Where((ec) => ec.ContainerTypeMaterialCombinationId.Equals(containerJobCombinationId)))
                {
                    collectionJobCombination.ActualQuantity = null;
                }

                // Refresh runs only when an entity with the id exists; an unknown id changes
                // nothing.
                RefreshCollectionJobCombinations();
            }
        }


        /// <summary>
        /// An id already on the job updates every matching entity; an unknown id appends a new
        /// entity built from the view's values.
        /// </summary>
        private void OnUpdateCollectionJobCombination(JobContainerTypeMaterialCombination containerJobCombination)
        {
            if (CollectionJob.ContainerTypeMaterialCombinations.Any((e) => (e.ContainerTypeMaterialCombinationId.Equals(containerJobCombination.ContainerTypeMaterialCombinationId))))
            {
                foreach (var collectionJobCombination in CollectionJob.ContainerTypeMaterialCombinations.Where((ec) => ec.ContainerTypeMaterialCombinationId.Equals(containerJobCombination.ContainerTypeMaterialCombinationId)))
                {
                    // Giving an extra combination a quantity moves it into
                    // CollectionJobCombinations on the next refresh.
                    collectionJobCombination.ActualQuantity = containerJobCombination.ActualQuantity;
                }
            }
            else
            {
                var newCombination = new ContainerTypeMaterialCombinationEntity()
                {
                    ContainerTypeMaterialCombinationId = containerJobCombination.ContainerTypeMaterialCombinationId,
                    ContainerTypeId = containerJobCombination.ContainerTypeId,
                    MaterialId = containerJobCombination.MaterialId,
                    ExpectedQuantity = containerJobCombination.ExpectedQuantity,
                    ActualQuantity = containerJobCombination.ActualQuantity
                };

                CollectionJob.ContainerTypeMaterialCombinations.Add(newCombination);
            }

            // Refresh runs in both branches so the view shows the edited state.
            RefreshCollectionJobCombinations();
        }
    }
}
