/*
 * Backs the flexible pre-priced variant of the collection job editor. It stores copies of the
 * available container types, the materials, the job's combinations and the extra combinations, and
 * exposes Action callbacks that other code assigns to react to edits. SetCombinations refreshes
 * the stored combinations and raises CombinationsChanged. A row's remove button reaches OnClick,
 * which passes the row offset to RemoveCombination. ShowCombinationDialog opens
 * FlexiblePrePricedCombinationDialog with this object as its context, either narrowed to one
 * existing combination or with the full lists for a new one. The setters for container types,
 * materials and extra combinations must run before ShowCombinationDialog, because it reads those
 * lists without null checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Holder;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection
{
    using View = global::Android.Views.View;

    public class FlexiblePrePricedJobEditorView : CollectionJobEditorView, View.IOnClickListener, IFlexiblePrePricedJobEditorView, IFlexiblePrePricedJobContext, IFlexiblePrePricedDialogContext
    {
        public Action CombinationsChanged
        {
            get;
            set;
        }

        public Action<int> RemoveCombination
        {
            get;
            set;
        }

        public Action<JobContainerTypeMaterialCombination> UpdateCombination
        {
            get;
            set;
        }

        protected List<JobContainerTypeMaterialCombination> ContainerJobCombinations
        {
            get;
            private set;
        }

        protected List<ContainerTypeEntity> FlexiblePrePricedContainerTypes
        {
            get;
            private set;
        }

        protected List<MaterialEntity> FlexiblePrePricedMaterials
        {
            get;
            private set;
        }

        protected List<JobContainerTypeMaterialCombination> ExtraCombinations
        {
            get;
            private set;
        }

        public Action<int> RemoveUncollectedCombination
        {
            get;
            set;
        }

        public Action<JobContainerTypeMaterialCombination> UpdateUncollectedCombination
        {
            get;
            set;
        }

        /// <summary>
        /// Delivery combinations are not supported here: the getter always yields null and
        /// assignments are discarded, so nothing set on these two properties is ever invoked.
        /// </summary>
        public Action<int> RemoveDeliveryCombination
        {
            get => null;
            set { }
        }

        public Action<JobContainerTypeMaterialCombination> UpdateDeliveryCombination
        {
            get => null;
            set { }
        }

        /// <summary>
        /// Supplies the flexible pre-priced details fragment in place of the one the base editor
        /// would otherwise create.
        /// </summary>
        protected override CollectionJobDetailsFragment CreateCollectionJobDetailsFragment()
        {
            return new FlexiblePrePricedJobDetailsFragment();
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.uncollectedContainerJobListItem_removeButton:
                    {
                        // The remove button carries its combination offset as a boxed int under
                        // the viewholder tag key; the unboxing cast throws if that tag was never
                        // set.
                        int combinationOffset = (int)v.GetTag(Resource.Id.viewholder);

                        RemoveCombination?.Invoke(combinationOffset);
                    }
                    break;                    
            }
        }

        public void SetFlexiblePrePricedContainerTypes(List<ContainerTypeEntity> flexiblePrePricedContainerTypes)
        {
            // Each setter copies the input into a fresh list, so later changes to the caller's
            // list do not alter what the editor holds; a null argument makes AddRange throw.
            FlexiblePrePricedContainerTypes = new List<ContainerTypeEntity>();
            FlexiblePrePricedContainerTypes.AddRange(flexiblePrePricedContainerTypes);
        }

        public void SetFlexiblePrePricedMaterials(List<MaterialEntity> flexiblePrePricedMaterials)
        {
            FlexiblePrePricedMaterials = new List<MaterialEntity>();
            FlexiblePrePricedMaterials.AddRange(flexiblePrePricedMaterials);
        }

        public List<JobContainerTypeMaterialCombination> GetContainerJobCombinations()
        {
            return ContainerJobCombinations;
        }

        public void SetCombinations(List<JobContainerTypeMaterialCombination> combinations)
        {
            ContainerJobCombinations = new List<JobContainerTypeMaterialCombination>();
            ContainerJobCombinations.AddRange(combinations);

            // Raised only after the new list is in place, so a handler that calls
            // GetContainerJobCombinations sees the updated combinations.
            CombinationsChanged?.Invoke();
        }

        public void SetExtraCombinations(List<JobContainerTypeMaterialCombination> extraCombinations)
        {
            ExtraCombinations = new List<JobContainerTypeMaterialCombination>();
            ExtraCombinations.AddRange(extraCombinations);
        }

        /// <summary>
        /// For an existing combination, the dialog's choices are limited to the container types and
        /// materials found in ExtraCombinations plus the combination's own. For null, every loaded
        /// type and material is offered.
        /// </summary>
        public void ShowCombinationDialog(JobContainerTypeMaterialCombination combination)
        {
            // show this specific combination
            if (combination != null)
            {
                // Get the selected container type
                var selectedContainerType = FlexiblePrePricedContainerTypes
                    .FirstOrDefault(f => f.ContainerTypeId.Equals(combination.ContainerTypeId));

                // Get the flexible container types used by the extra combinations
                var flexibleContainerTypes = FlexiblePrePricedContainerTypes
                    .Where(fc => ExtraCombinations.Select(com => com.ContainerTypeId).Contains(fc.ContainerTypeId))
                    .ToList();

                // Ensure the selected container type is included, even if not in available list
                if (!flexibleContainerTypes.Contains(selectedContainerType))
                {
                    // Example: the extra combinations use container types A and B, and the edited
                    // combination uses C. The list becomes A, B (in
                    // FlexiblePrePricedContainerTypes order) and then C. If C is already present,
                    // Contains prevents a duplicate.
                    flexibleContainerTypes.Add(selectedContainerType);
                }

                // Get the selected material
                var selectedMaterial = FlexiblePrePricedMaterials
                    .FirstOrDefault(f => f.MaterialId.Equals(combination.MaterialId));

                // Get the flexible materials used by the extra combinations
                var flexibleMaterials = FlexiblePrePricedMaterials
                    .Where(fm => ExtraCombinations.Select(com => com.MaterialId).Contains(fm.MaterialId))
                    .ToList();

                // Ensure the selected material is included, even if not in available list
                if (!flexibleMaterials.Contains(selectedMaterial))
                {
                    flexibleMaterials.Add(selectedMaterial);
                }

                // The existing-combination path passes false as the last argument, while the
                // new-combination path below leaves that parameter at its default.
                var frag = FlexiblePrePricedCombinationDialog.NewInstance(this, combination,
                        ExtraCombinations, flexibleContainerTypes, flexibleMaterials, false);

                // Both paths use the same fragment tag, so the dialog can be found in
                // SupportFragmentManager under that name whichever path opened it.
                frag.Show(SupportFragmentManager, "FlexiblePrePricedCombinationDialog");
                return;
            }

            // otherwise show a clean version
            {
                // Here combination is null, and the unfiltered type and material lists are passed.
                var frag = FlexiblePrePricedCombinationDialog.NewInstance(this, combination,
                                 ExtraCombinations, FlexiblePrePricedContainerTypes, FlexiblePrePricedMaterials);
                frag.Show(SupportFragmentManager, "FlexiblePrePricedCombinationDialog");
            }
        }
    }
}
