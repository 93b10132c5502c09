/*
 * Lets the user pick one of a route job's expected scanned items, either by scanning its barcode
 * or by filtering and selecting it in a list, and then opens the scanned-item screen for it.
 * AttachView wires the view's barcode, selection, search and OK events to the handlers here. The
 * barcode and OK paths both end in OpenScannedItemController, which marks the item added and
 * broadcasts a show message carrying the item and the route job. RouteJob must be set before
 * activation, because the first refresh and every handler read its ExpectedScannedItems.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ExpectedScannedItemController : GarvoTraBaseController<IExpectedScannedItemView>
    {
        private ExpectedScannedItem selectedItem { get; set; }
        public RouteJobEntity RouteJob { get; set; }
        private string searchText = string.Empty;

        #region Constructor

        public ExpectedScannedItemController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {

        }
        #endregion

        public override void AttachView(IExpectedScannedItemView viewType)
        {
            viewType.BarcodeScanned += OnBarcodeScanned;
            viewType.SelectedItemChanged += OnSelectedItemChanged;
            viewType.SearchTextChanged += OnSearchTextChanged;
            viewType.OK += OnOK;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            RefreshItems();
        }

        private void OnBarcodeScanned(string barcode)
        {
            if (!string.IsNullOrWhiteSpace(barcode))
            {
                // Matching ignores case by lowering both sides, and items with a blank barcode
                // never match; for example, scanning "ab12" counts an item whose barcode is
                // "AB12".
                var items = RouteJob.ExpectedScannedItems.Count(x => !string.IsNullOrWhiteSpace(x.Barcode) && x.Barcode.ToLower() == barcode.ToLower());

                // No match gives the user three signals: a vibration, an error toast naming the
                // barcode, and a sound.
                if (items == 0)
                {
                    View.Vibrate();

                    Toaster.ShowToast(string.Format(strings.NotFound, barcode), IToastDuration.Long, IToastType.Error);
                    View.PlaySound(true);
                }
                else if (items == 1)
                {
                    // The count is exactly one here, so this lookup with the same predicate
                    // returns that single matching item.
                    var item = RouteJob.ExpectedScannedItems.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Barcode) && x.Barcode.ToLower() == barcode.ToLower());

                    OpenScannedItemController(item);
                }
                else if (items > 1)
                {
                    //Put Barcode in search box 
                    View.SetSearchText(barcode);
                }
            }
        }

        private void OnSelectedItemChanged(ExpectedScannedItem item)
        {
            this.selectedItem = item;
        }

        private void OnSearchTextChanged(string searchText)
        {
            // The list is rebuilt only when the text really changes, so repeated events with the
            // same text do no work.
            if (this.searchText != searchText)
            {
                this.searchText = searchText;

                RefreshItems();
            }
        }

        private void OnOK()
        {
            if (selectedItem == null)
                return;

            // The item is looked up again in RouteJob by GUID, so the instance passed on is the
            // one held by the job rather than the one the view reported.
            var item = RouteJob.ExpectedScannedItems.FirstOrDefault(x => x.GUID.Equals(selectedItem.GUID));

            OpenScannedItemController(item);
        }

        private void RefreshItems()
        {
            var items = RouteJob.ExpectedScannedItems.ToList();

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Keeps items whose description or barcode contains the search text, ignoring
                // case; for example, "box" matches the description "Shoebox".
                items = items.Where(x => x.Description.ToLower().Contains(searchText.ToLower()) ||
                                  (!string.IsNullOrEmpty(x.Barcode) && x.Barcode.ToLower().Contains(searchText.ToLower()))).ToList();

                // If the previous selection was filtered out, the selection becomes null, so the
                // view is not asked to select a hidden row. With empty search text the selection
                // is left unchanged.
                selectedItem = items.FirstOrDefault(x => x.Equals(selectedItem));
            }

            View.SetItems(items.OrderBy(x => x.Description).ToList());
            View.SetSelectedItem(selectedItem);
        }

        private void OpenScannedItemController(ExpectedScannedItem item)
        {
            // The flag is set on the job's own entity before navigating.
            item.IsAdded = true;
            var orderInfo = new Dictionary<string, object>() {
                {"Expected", item},
                {"RouteJob", RouteJob }
            };

            // The target controller finds the item under the "Expected" key and the job under
            // "RouteJob".
            Broadcast(new ShowControllerMessage<ScannedItemController>(this, orderInfo, true));


        }

    }
}
