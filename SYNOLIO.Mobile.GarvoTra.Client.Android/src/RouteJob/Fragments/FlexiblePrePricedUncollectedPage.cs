/*
 * Makes the uncollected variant of the quantity page. Both the add button and list taps open the
 * uncollected combination details, with null or the tapped combination. The list is filled from
 * the data context's uncollected combinations.
 */
using System;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class FlexiblePrePricedUncollectedPage : FlexiblePrePricedQuantityPageBase
    {
        protected override void OnAddButtonClick(object sender, EventArgs e)
        {
            DataContext?.ShowUncollectedCombinationDetails(null);
        }

        protected override void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Uses the base class's Adapter to find the combination at the tapped row.
            DataContext?.ShowUncollectedCombinationDetails(Adapter[e.Position]);
        }

        /// <summary>
        /// May return null when no data context exists, which the base refresh turns into an empty
        /// list.
        /// </summary>
        protected override List<JobContainerTypeMaterialCombination> GetCombinations() => 
            DataContext?.GetUncollectedCombinations();
    }
}
