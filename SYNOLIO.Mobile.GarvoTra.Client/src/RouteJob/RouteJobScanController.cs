/*
 * Shows a route job's expected scanned items with totals built from the scans collected against
 * them. On first activation, charge-type expected items get their descriptions from the charge
 * list fetched over the broadcast channel. On every activation, each expected item's `Quantity`
 * and `Weight` are recalculated from `RouteJob.ScannedItems`, linked by `ExpectedScannedItemGUID`,
 * and the job is pushed to the view. Adding opens the expected-item controller. Viewing opens the
 * scanned-item controller, and a route job it returns replaces `RouteJob`. Removing drops the
 * linked scans and recalculates.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    public class RouteJobScanController : RouteJobController<IRouteJobScanView>
    {
        public RouteJobScanController(
            SYNOLIO.Broadcast.IBroadcastController broadcastController,
            SYNOLIO.Mobile.Client.IApplicationManager applicationManager,
            Services.IMobileConfiguration mobileConfiguration,
            Services.IBluetoothConfiguration bluetoothConfiguration,
            Client.Util.ITagReadHelper tagReadHelper,
            SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster asyncBroadcaster,
            Settings.ISystemConfigurationProvider systemConfigurationProvider,
            SYNOLIO.Mobile.Client.IToaster toaster,
            Services.ISettingsService settingsService

        ) : base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
        {

        }

        public override void AttachView(IRouteJobScanView viewType)
        {
            base.AttachView(viewType);

            viewType.AddExpectedItem += OnAddExpectedItem;
            viewType.RemoveCollectedItem += OnRemoveCollectedItem;
            viewType.ShowScannedItems += OnShowScannedItems;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Descriptions are filled once, on first activation, not on every return to the
            // screen.
            UpdateExpectedItemDescriptions();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Totals are rebuilt on each activation, so scans made on other screens show up here.
            RefreshCollectedItems();
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);
        }

        private void OnAddExpectedItem()
        {
            // The child controller receives the current job under the "RouteJob" key.
            var data = new Dictionary<string, object>
            {
                { "RouteJob", RouteJob }
            };

            Broadcast(new ShowControllerMessage<ExpectedScannedItemController>(this, data));
        }

        private void OnRemoveCollectedItem(Guid guid)
        {
            var itemToRemove = GetItemByGUID(guid);

            if (itemToRemove != null)
            {
                // Every scan linked to the expected item is removed, but the expected item stays
                // in the list, marked as not added.
                RouteJob.ScannedItems.RemoveAll(x => x.ExpectedScannedItemGUID == itemToRemove.GUID);

                itemToRemove.IsAdded = false;

                RefreshCollectedItems();
            }
        }

        private void OnShowScannedItems(Guid guid)
        {
            var item = GetItemByGUID(guid);

            if (item != null)
            {
                var data = new Dictionary<string, object>
                {
                    { "RouteJob", RouteJob },
                    { "Expected", item }
                };

                // The callback replaces the job only when the child returns a `RouteJobEntity`.
                // Any other result leaves `RouteJob` and the totals as they were.
                Broadcast(new ShowControllerMessage<ScannedItemController>(this, data, false, null, (s, e) =>
                {
                    if (e.ControllerResult != null && e.ControllerResult is RouteJobEntity)
                    {
                        RouteJob = (RouteJobEntity)e.ControllerResult;

                        RefreshCollectedItems();
                    }
                }));
            }
        }

        private void RefreshCollectedItems()
        {
            // A null or empty expected list skips the recount, and the view is not updated.
            if (RouteJob.ExpectedScannedItems?.Count > 0)
            {
                foreach (var expectedItem in RouteJob.ExpectedScannedItems)
                {
                    var scannedItems = RouteJob.ScannedItems.Where(x => x.ExpectedScannedItemGUID == expectedItem.GUID).ToList();

                    // For example, two linked scans weighing 12.5 and 7.5 give `Quantity` 2 and
                    // `Weight` 20. An item with no scans gets 0 and 0.
                    expectedItem.Quantity = scannedItems.Count;
                    expectedItem.Weight = scannedItems.Sum(x => x.Weight);
                }

                View.SetRouteJob(RouteJob);
            }
        }

        private void UpdateExpectedItemDescriptions()
        {
            if (RouteJob.ExpectedScannedItems?.Count > 0)
            {
                Broadcast(new GetAllEntitiesMessage<ChargeEntity>(charges =>
                {
                    if (charges is { Count: > 0 })
                    {
                        // Only charge-type items are renamed. Charges are matched to expected
                        // items by `GetId()` against `Id`.
                        foreach (var expectedItem in RouteJob.ExpectedScannedItems.Where(x => x.ItemType == ScannedItemType.Charge))
                        {
                            var charge = charges.FirstOrDefault(c => c.GetId() == expectedItem.Id);

                            if (charge != null)
                            {
                                expectedItem.Description = charge.Name;
                            }
                            else
                            {
                                // When a charge is missing, a notification naming its ID is
                                // broadcast and the description is left as it was.
                                Broadcast(new NotificationMessage("Exception - Charge ID: " + expectedItem.Id + " not found on device", true));
                            }
                        }
                    }
                }));
            }
        }

        private ExpectedScannedItem GetItemByGUID(Guid guid)
        {
            // Returns null when no expected item has this GUID, and both callers then do nothing.
            var item = RouteJob.ExpectedScannedItems.FirstOrDefault(x => x.GUID.Equals(guid));

            return item;
        }
    }
}
