/*
 * Route-job view for flexible pre-priced jobs, which handles container-type and material
 * combinations for collected, uncollected and delivery work. Each Set…Combinations call rebuilds
 * two lists for its kind, one of combinations with a recorded quantity and one of extras, then
 * raises CombinationsChanged. The Show… methods open a FlexiblePrePricedCombinationDialog fed with
 * that kind's extras, plus the container types and materials gathered by the two accumulating
 * setters, de-duplicated by id. Remove buttons in the lists route clicks through OnClick, which
 * reads the row's tag holder and forwards its id to the remove callback that matches its
 * combination type.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobFlexiblePrePricedView : RouteJobView,
                   IRouteJobFlexiblePrePricedView, IRouteJobFlexiblePrePricedContext,
                      global::Android.Views.View.IOnClickListener, IFlexiblePrePricedDialogContext
    {
        /// <summary>
        /// Raised with this view as sender and empty EventArgs after each of the three
        /// Set…Combinations methods has rebuilt its lists.
        /// </summary>
        public event EventHandler CombinationsChanged;

        /// <summary>
        /// Callbacks assigned from outside; every call site uses ?., so one left unassigned makes
        /// the action a no-op. The shown code invokes only CombinationSelected and the three
        /// Remove… callbacks.
        /// </summary>
        public Action<JobContainerTypeMaterialCombination> CombinationSelected { get; set; }
        public Action<int> RemoveCombination { get; set; }
        public Action<int> RemoveUncollectedCombination { get; set; }
        public Action<JobContainerTypeMaterialCombination> UpdateCombination { get; set; }
        public Action<JobContainerTypeMaterialCombination> UpdateUncollectedCombination { get; set; }
        public Action<int> RemoveDeliveryCombination { get; set; }
        public Action<JobContainerTypeMaterialCombination> UpdateDeliveryCombination { get; set; }
        // Property to store the combinations
        protected List<JobContainerTypeMaterialCombination> Combinations { get; private set; }
        /// <summary>
        /// Combinations whose ActualQuantity is null, kept apart from Combinations; these, not the
        /// recorded ones, are handed to the collected dialog.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> ExtraCombinations { get; private set; }

        // Property to store the uncollected combinations
        protected List<JobContainerTypeMaterialCombination> UncollectedCombinations { get; private set; }
        /// <summary>
        /// Also receives every combination whose type is not Uncollected, so the uncollected dialog
        /// sees those too.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> UncollectedExtraCombinations { get; private set; }

        // Property to store the delivery combinations
        protected List<JobContainerTypeMaterialCombination> DeliveryCombinations { get; private set; }
        /// <summary>
        /// Likewise collects every non-Delivery combination as well as Delivery ones without a
        /// quantity.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> DeliveryExtraCombinations { get; private set; }

        //Property to store the FlexiblePrePriced Containers Available
        protected List<ContainerTypeEntity> FlexiblePrePricedContainerTypes { get; private set; }

        //Property to store the FlexiblePrePriced Materials Available
        protected List<MaterialEntity> FlexiblePrePricedMaterials { get; private set; }
        public bool FillDeliveryScannedItems { get; set; }
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobFlexiblePrePricedFragment();
        }

        public void OnClick(global::Android.Views.View v)
        {
            // Only the two remove buttons are handled; clicks from any other view id fall through
            // and do nothing.
            var resourceId = v.Id;

            if (resourceId == Resource.Id.txtUncollectedCombinationRemove
                || resourceId == Resource.Id.txtDeliveryCombinationRemove)
            {
                // The row's holder is stored on the button under Resource.Id.viewTag; the
                // combination type in its data, not which button was pressed, picks the callback.
                var holder = (JobContainerTypeMaterialCombinationTagHolder)v.GetTag(Resource.Id.viewTag);
                if (holder.Data.MaterialCombinationType == MaterialCombinationType.Delivery)
                {
                    RemoveDeliveryCombination?.Invoke(holder.Data.ContainerTypeMaterialCombinationId);
                    return;
                }

                if (holder.Data.MaterialCombinationType == MaterialCombinationType.Uncollected)
                {
                    RemoveUncollectedCombination?.Invoke(holder.Data.ContainerTypeMaterialCombinationId);
                    return;
                }
                // Any other type, such as Collected, goes to RemoveCombination; for example, a
                // Collected row clicked through txtDeliveryCombinationRemove still calls
                // RemoveCombination with its id.
                RemoveCombination?.Invoke(holder.Data.ContainerTypeMaterialCombinationId);
            }
        }
        
        //Method to store the ContainerTypes and Materials
        public void SetFlexiblePrePricedContainerTypes(List<ContainerTypeEntity> flexiblePrePricedContainerTypes)
        {
            // Copies into this view's own list so later changes to the caller's list do not affect
            // this view. The collected and uncollected refreshes each send theirs, so the list adds
            // them up rather than keeping the last; each dialog de-duplicates it by id.
            FlexiblePrePricedContainerTypes ??= new List<ContainerTypeEntity>();
            FlexiblePrePricedContainerTypes.AddRange(flexiblePrePricedContainerTypes);
        }
        public void SetFlexiblePrePricedMaterials(List<MaterialEntity> flexiblePrePricedMaterials)
        {
            // Accumulates across calls in the same way as the container-type list; the dialogs
            // drop duplicate MaterialId entries.
            FlexiblePrePricedMaterials ??= new List<MaterialEntity>();
            FlexiblePrePricedMaterials.AddRange(flexiblePrePricedMaterials);
        }

        //Method to getCombination list
        public List<JobContainerTypeMaterialCombination> GetCombinations()
        {
            // Returns the stored list itself, not a copy, and null until SetCombinations first
            // runs; it holds only the combinations with a recorded quantity.
            return Combinations;
        }
        public List<JobContainerTypeMaterialCombination> GetUncollectedCombinations()
        {
            return UncollectedCombinations;
        }
        public List<JobContainerTypeMaterialCombination> GetDeliveryCombinations()
        {
            return DeliveryCombinations;
        }

        //Method to set combination list
        public void SetCombinations(List<JobContainerTypeMaterialCombination> combinations)
        {
            // Fresh lists on every call replace, rather than add to, the previous split, so a list
            // handed out earlier by GetCombinations keeps its old contents.
            Combinations = new List<JobContainerTypeMaterialCombination>();
            ExtraCombinations = new List<JobContainerTypeMaterialCombination>();
            foreach (var combination in combinations)
            {
                // A zero quantity still counts as recorded: quantities 3, null and 0 put the 3 and
                // 0 items in Combinations and the null item in ExtraCombinations.
                if (combination.ActualQuantity != null)
                {
                    Combinations.Add(combination);
                }
                else
                {
                    ExtraCombinations.Add(combination);
                }
            }

            CombinationsChanged?.Invoke(this, new EventArgs());
        }
        public void SetUncollectedCombinations(List<JobContainerTypeMaterialCombination> combinations)
        {
            UncollectedCombinations = new List<JobContainerTypeMaterialCombination>();
            UncollectedExtraCombinations = new List<JobContainerTypeMaterialCombination>();
            foreach (var combination in combinations)
            {
                // Only Uncollected combinations with a quantity count as uncollected entries; for
                // example, a Collected item with quantity 2 lands in UncollectedExtraCombinations.
                if (combination.MaterialCombinationType == MaterialCombinationType.Uncollected)
                {
                    if(combination.ActualQuantity != null)
                    {
                        UncollectedCombinations.Add(combination);
                    }
                    else
                    {
                        UncollectedExtraCombinations.Add(combination);
                    }
                } else
                {
                    UncollectedExtraCombinations.Add(combination);
                }
            }

            CombinationsChanged?.Invoke(this, new EventArgs());
        }
        public void SetDeliveryCombinations(List<JobContainerTypeMaterialCombination> combinations)
        {
            DeliveryCombinations = new List<JobContainerTypeMaterialCombination>();
            DeliveryExtraCombinations = new List<JobContainerTypeMaterialCombination>();
            foreach (var combination in combinations)
            {
                // Same split for delivery: Delivery items with a quantity go to
                // DeliveryCombinations, and everything else goes to DeliveryExtraCombinations.
                if (combination.MaterialCombinationType == MaterialCombinationType.Delivery)
                {
                    if (combination.ActualQuantity != null)
                    {
                        DeliveryCombinations.Add(combination);
                    }
                    else
                    {
                        DeliveryExtraCombinations.Add(combination);
                    }
                } else
                {
                    DeliveryExtraCombinations.Add(combination);
                }
            }

            CombinationsChanged?.Invoke(this, new EventArgs());
        }

        public void ShowCombinationDetails(JobContainerTypeMaterialCombination combination, bool isRecordSummaryQuantity = false)
        {
            // An existing combination outside summary mode is handed to CombinationSelected; a
            // null combination or summary mode opens the dialog instead.
            if (combination != null && !isRecordSummaryQuantity)
            {
                CombinationSelected?.Invoke(combination);
                return;
            }

            // GroupBy on id followed by First keeps the first entry per id, so container types
            // with ids 4, 7, 4 become 4, 7. Both accumulated lists must already be set, because
            // GroupBy throws on a null source.
            var dialog = FlexiblePrePricedCombinationDialog.NewInstance(this, combination, ExtraCombinations,
                FlexiblePrePricedContainerTypes.GroupBy(x => x.ContainerTypeId).Select(y => y.First()).ToList(),
                FlexiblePrePricedMaterials.GroupBy(x => x.MaterialId).Select(y => y.First()).ToList(),
                true, isRecordSummaryQuantity, MaterialCombinationType.Collected);
            dialog.Show(SupportFragmentManager, "FlexiblePrePricedCombinationDialog");
        }
        public void ShowUncollectedCombinationDetails(JobContainerTypeMaterialCombination combination)
        {
                // Unlike ShowCombinationDetails, this always opens the dialog, even for an
                // existing combination, passing UncollectedExtraCombinations and false for summary
                // mode.
                var dialog = FlexiblePrePricedCombinationDialog.NewInstance(this, combination, UncollectedExtraCombinations,
                    FlexiblePrePricedContainerTypes.GroupBy(x => x.ContainerTypeId).Select(y => y.First()).ToList(),
                    FlexiblePrePricedMaterials.GroupBy(x => x.MaterialId).Select(y => y.First()).ToList(),
                    true, false, MaterialCombinationType.Uncollected);
                dialog.Show(SupportFragmentManager, "FlexiblePrePricedUncollectedCombinationDialog");
        }
        public void ShowDeliveryCombinationDetails(JobContainerTypeMaterialCombination combination)
        {
            // The delivery dialog takes DeliveryExtraCombinations and
            // MaterialCombinationType.Delivery, and is likewise shown on every call.
            var dialog = FlexiblePrePricedCombinationDialog.NewInstance(this, combination, DeliveryExtraCombinations,
                FlexiblePrePricedContainerTypes.GroupBy(x => x.ContainerTypeId).Select(y => y.First()).ToList(),
                FlexiblePrePricedMaterials.GroupBy(x => x.MaterialId).Select(y => y.First()).ToList(),
                true, false, MaterialCombinationType.Delivery);
            dialog.Show(SupportFragmentManager, "FlexiblePrePricedUncollectedCombinationDialog");
        }
    }
}
