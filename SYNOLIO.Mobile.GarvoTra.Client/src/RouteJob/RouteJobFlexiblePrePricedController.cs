/*
 * Drives a route job screen that shows three lists of container type and material combinations:
 * collected ones, uncollected ones and delivery ones. Each list is rebuilt from the RouteJob
 * entity into fresh JobContainerTypeMaterialCombination objects and pushed to the view when the
 * controller is activated. The view raises remove and update events for each list. Each handler
 * edits the matching entity collection and the job's ScannedItems, broadcasts a SaveEntityMessage
 * for the whole job, and then rebuilds and resends only that list. Scanned items for a combination
 * carry its id and an action type per list: Pick for collected, PrePriced for uncollected and
 * Delivery for delivery.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
    /// <summary>
    /// The RouteJob entity and its ScannedItems hold the stored state; the three list properties
    /// are views built from them, and every handler writes to the entity before rebuilding a list.
    /// </summary>
    public class RouteJobFlexiblePrePricedController : RouteJobController<IRouteJobFlexiblePrePricedView>
    {
        /// <summary>
        /// Collected combinations as last built by RefreshCombinations. Each rebuild replaces the
        /// list with a new instance, so a reference kept from before a rebuild goes stale.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> Combinations { get; private set; }
        /// <summary>
        /// Uncollected combinations, rebuilt by RefreshUncollectedCombinations on activation and
        /// after each uncollected edit.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> UncollectedCombinations { get;  private set; }
        /// <summary>
        /// Delivery combinations, rebuilt the same way by RefreshDeliveryCombinations.
        /// </summary>
        protected List<JobContainerTypeMaterialCombination> DeliveryCombinations { get; private set; }

        public RouteJobFlexiblePrePricedController( IBroadcastController broadcastController,
                                                    IApplicationManager applicationManager,
                                                    IMobileConfiguration mobileConfiguration,
                                                    IBluetoothConfiguration bluetoothConfiguration,
                                                    ITagReadHelper tagReadHelper,
                                                    IAsyncBroadcaster asyncBroadcaster,
                                                    ISystemConfigurationProvider systemConfigurationProvider,
                                                    IToaster toaster,
                                                    ISettingsService settingsService)
            : base( broadcastController,
                    applicationManager,
                    mobileConfiguration,
                    bluetoothConfiguration,
                    tagReadHelper,
                    asyncBroadcaster,
                    systemConfigurationProvider,
                    toaster,
                    settingsService )
        {
        }

        /// <summary>
        /// Subscribes the controller's handlers to the view's combination events after the base
        /// attach. The view must implement both IFlexiblePrePricedDialogContext and
        /// IRouteJobFlexiblePrePricedContext; otherwise an `as` cast yields null and the
        /// subscription throws a NullReferenceException.
        /// </summary>
        public override void AttachView( IRouteJobFlexiblePrePricedView viewType )
        {
            base.AttachView( viewType );

            (viewType as IFlexiblePrePricedDialogContext).RemoveCombination += OnRemoveCombination;
            (viewType as IFlexiblePrePricedDialogContext).UpdateCombination += OnUpdateCombination;
            (viewType as IRouteJobFlexiblePrePricedContext).CombinationSelected += OnCombinationSelected;

            (viewType as IFlexiblePrePricedDialogContext).RemoveUncollectedCombination += OnRemoveUncollectedCombination;
            (viewType as IFlexiblePrePricedDialogContext).UpdateUncollectedCombination += OnUpdateUncollectedCombination;

            (viewType as IFlexiblePrePricedDialogContext).RemoveDeliveryCombination += OnRemoveDeliveryCombination;
            (viewType as IFlexiblePrePricedDialogContext).UpdateDeliveryCombination += OnUpdateDeliveryCombination;
        }

        /// <summary>
        /// Rebuilds all three lists from the current RouteJob each time the screen becomes active,
        /// so the view starts from the job's stored state.
        /// </summary>
        protected override void OnActivated( object sender, EventArgs e )
        {
            base.OnActivated( sender, e );

            // Collected combinations are refreshed first. The uncollected refresh afterwards sends
            // its own container type and material lists, which the view adds to the ones set here.
            RefreshCombinations();
            RefreshUncollectedCombinations();
            RefreshDeliveryCombinations();

            (View as IRouteJobFlexiblePrePricedContext).FillDeliveryScannedItems = RouteJob.ExpectedDeliveryScannedItems.Count > 0;
        }

        /// <summary>
        /// Copies each uncollected combination, stored quantities included, into a new view object
        /// and builds container type and material lists with one entry per id. The first
        /// combination seen for an id supplies its description. Example: combinations (type 4,
        /// material 7) and (type 4, material 9) give container types [4] and materials [7, 9].
        /// Unlike the collected refresh, no scanned items are read here.
        /// </summary>
        private void RefreshUncollectedCombinations()
        {
            var containerTypes = new List<ContainerTypeEntity>();
            var materials = new List<MaterialEntity>();

            UncollectedCombinations = new List<JobContainerTypeMaterialCombination>();

            foreach ( var expectedCombination in RouteJob.ContainerTypeMaterialUncollectedCombinations )
            {
                // A new object is built for each entry, so changes the view makes to it do not
                // alter the job's entities.
                var combination = new JobContainerTypeMaterialCombination()
                {
                    ContainerTypeMaterialCombinationId = expectedCombination.ContainerTypeMaterialCombinationId,
                    ContainerTypeId = expectedCombination.ContainerTypeId,
                    ContainerTypeDescription = expectedCombination.ContainerTypeDescription,
                    MaterialId = expectedCombination.MaterialId,
                    MaterialDescription = expectedCombination.MaterialDescription,
                    ExpectedQuantity = expectedCombination.ExpectedQuantity,
                    ActualQuantity = expectedCombination.ActualQuantity,
                    MaterialCombinationType = expectedCombination.MaterialCombinationType
                };

                // All returns true on an empty list, so the first combination always adds its
                // container type; later ones add only unseen ids.
                if ( containerTypes.All( f => f.ContainerTypeId != expectedCombination.ContainerTypeId ) )
                    containerTypes.Add( new ContainerTypeEntity
                    {
                        ContainerTypeId = expectedCombination.ContainerTypeId,
                        Description = expectedCombination.ContainerTypeDescription
                    } );

                if ( materials.All( f => f.MaterialId != expectedCombination.MaterialId ) )
                    materials.Add( new MaterialEntity
                    {
                        MaterialId = expectedCombination.MaterialId,
                        Description = expectedCombination.MaterialDescription
                    } );

                UncollectedCombinations.Add( combination );
            }

            ( View as IRouteJobFlexiblePrePricedContext ).SetFlexiblePrePricedContainerTypes( containerTypes );
            ( View as IRouteJobFlexiblePrePricedContext ).SetFlexiblePrePricedMaterials( materials );
            ( View as IRouteJobFlexiblePrePricedContext ).SetUncollectedCombinations( UncollectedCombinations );
        }

        /// <summary>
        /// Copies each delivery combination with its stored quantities; no container type or
        /// material lists are sent for deliveries.
        /// </summary>
        private void RefreshDeliveryCombinations()
        {
            DeliveryCombinations = new List<JobContainerTypeMaterialCombination>();

            foreach ( var expectedCombination in RouteJob.ContainerTypeMaterialDeliveryCombinations )
            {
                var combination = new JobContainerTypeMaterialCombination()
                {
                    ContainerTypeMaterialCombinationId = expectedCombination.ContainerTypeMaterialCombinationId,
                    ContainerTypeId = expectedCombination.ContainerTypeId,
                    ContainerTypeDescription = expectedCombination.ContainerTypeDescription,
                    MaterialId = expectedCombination.MaterialId,
                    MaterialDescription = expectedCombination.MaterialDescription,
                    ExpectedQuantity = expectedCombination.ExpectedQuantity,
                    ActualQuantity = expectedCombination.ActualQuantity,
                    MaterialCombinationType = expectedCombination.MaterialCombinationType
                };

                DeliveryCombinations.Add( combination );
            }

            ( View as IRouteJobFlexiblePrePricedContext ).SetDeliveryCombinations( DeliveryCombinations );
        }

        /// <summary>
        /// Rebuilds the collected list and sets ActualContainerTypeMaterialCombinations to the
        /// combinations that end up with a quantity. ExpectedQuantity and ActualQuantity come from
        /// the job's expected scanned items. When summary quantities are off, ActualQuantity and
        /// FillLevel are recounted from Pick scans and written back to the entity. Container types
        /// and materials are added once per combination, with no duplicate check, so an id shared
        /// by two combinations appears twice.
        /// </summary>
        private void RefreshCombinations()
        {
            var containerTypes = new List<ContainerTypeEntity>();
            var materials = new List<MaterialEntity>();

            Combinations = new List<JobContainerTypeMaterialCombination>();

            foreach( var expectedCombination in RouteJob.ContainerTypeMaterialCombinations )
            {
                // Quantities are left unset here and filled in by the scanned-item checks below.
                var combination = new JobContainerTypeMaterialCombination()
                {
                    ContainerTypeMaterialCombinationId = expectedCombination.ContainerTypeMaterialCombinationId,
                    ContainerTypeId = expectedCombination.ContainerTypeId,
                    ContainerTypeDescription = expectedCombination.ContainerTypeDescription,
                    MaterialId = expectedCombination.MaterialId,
                    MaterialDescription = expectedCombination.MaterialDescription
                };

                containerTypes.Add( new ContainerTypeEntity
                {
                    ContainerTypeId = expectedCombination.ContainerTypeId,
                    Description = expectedCombination.ContainerTypeDescription
                } );

                materials.Add( new MaterialEntity
                {
                    MaterialId = expectedCombination.MaterialId,
                    Description = expectedCombination.MaterialDescription
                });

                // The expected scanned item for this combination is matched on both the
                // combination id and the ContainerTypeMaterialCombination item type.
                var scannedExpectedItem = RouteJob.ExpectedScannedItems.FirstOrDefault( ex => ex.Id.Equals( expectedCombination.ContainerTypeMaterialCombinationId )
                                                                                                  && ex.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) );

                // When there is an expected scanned item, the quantity counts only once that item
                // is added: IsAdded false leaves ActualQuantity null, which keeps the combination
                // out of the actual list. Without such an item, the stored quantity is used as is,
                // null included.
                if ( scannedExpectedItem != null )
                {
                    combination.ExpectedQuantity = scannedExpectedItem.ExpectedQuantity;

                    if ( scannedExpectedItem.IsAdded )
                    {
                        // A null stored quantity on an added item becomes 0, so the combination
                        // still counts as recorded.
                        combination.ActualQuantity = expectedCombination.ActualQuantity ?? 0;
                    }
                }
                else
                {
                    combination.ActualQuantity = expectedCombination.ActualQuantity;
                }

                // Only combinations with a quantity go on; a null quantity skips the fill level,
                // the recount and the save.
                if ( combination.ActualQuantity != null )
                {
                    // In summary mode the entered quantity is also the fill level, so quantity 3
                    // gives FillLevel 3.
                    if ( RouteJob.IsRecordSummaryQuantityEnabled )
                    {
                        combination.FillLevel = combination.ActualQuantity.Value;
                    }
                    else
                    {
                        // Otherwise the quantity becomes the number of Pick scans of combination
                        // type with this id. The fill level is their mean, with a missing level
                        // counted as 0. Example: two picks with fill level 1 give ActualQuantity 2
                        // and FillLevel 2 / 2 = 1.
                        var pickedItems = RouteJob.ScannedItems.Where( x => {
                            if ( x.Id == combination.ContainerTypeMaterialCombinationId )
                            {
                                if ( x.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) )
                                    return x.ActionType.Equals( ScannedItemActionType.Pick );
                            }
                            return false;
                        } ).ToList();
                        int pickedCount = pickedItems.Count;

                        combination.ActualQuantity = pickedCount;
                        // With no picks both values become 0; the pickedCount check skips the
                        // division that would otherwise divide by zero.
                        combination.FillLevel = pickedCount > 0 ? ( pickedItems.Sum( x => x.FillLevel ?? 0 ) ) / pickedCount : 0;

                        // The recounted values are written back to the job's own entry so that the
                        // saved job matches what the view shows.
                        var containerTypeMaterialCombination = RouteJob.ContainerTypeMaterialCombinations.FirstOrDefault( cm => cm.ContainerTypeMaterialCombinationId == combination.ContainerTypeMaterialCombinationId );

                        if ( containerTypeMaterialCombination != null )
                        {
                            containerTypeMaterialCombination.ActualQuantity = combination.ActualQuantity;
                            containerTypeMaterialCombination.FillLevel = combination.FillLevel;
                        }
                        else
                        {
                            RouteJob.ContainerTypeMaterialCombinations.Add( combination );
                        }

                        // In this mode the whole job is saved once for each combination that has a
                        // quantity.
                        Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );
                    }
                }

                Combinations.Add( combination );
            }

            // Combinations left with a null quantity, because they were never added or were
            // removed, stay out of the job's actual list.
            RouteJob.ActualContainerTypeMaterialCombinations = Combinations.Where( c => c.ActualQuantity != null ).ToList();

            ( View as IRouteJobFlexiblePrePricedContext ).SetFlexiblePrePricedContainerTypes( containerTypes );
            ( View as IRouteJobFlexiblePrePricedContext ).SetFlexiblePrePricedMaterials( materials );

            ( View as IRouteJobFlexiblePrePricedContext ).SetCombinations( Combinations );
        }

        /// <summary>
        /// Opens ScannedItemController for the chosen combination. It passes the job, the
        /// combination under ExpectedComboItem and IsMaterialCombinationScan set to true; the
        /// completion callback does nothing.
        /// </summary>
        private void OnCombinationSelected( JobContainerTypeMaterialCombination combination )
        {
            var args = new Dictionary<string, object>
            {
                { nameof(RouteJob), RouteJob },
                { "ExpectedComboItem", combination },
                { "IsMaterialCombinationScan", true }
            };

            Broadcast( new ShowControllerMessage<ScannedItemController>( this, args, false, null, ( s, e ) =>
            {
            } ) );
        }

        /// <summary>
        /// Clears a collected combination. Every job entry with the id loses its quantity and has
        /// its expected scanned item marked not added. Then the Pick scans for it are removed, the
        /// job is saved and the collected list is rebuilt. An id that is not in the job is ignored,
        /// with no save.
        /// </summary>
        private void OnRemoveCombination( int containerJobCombinationId )
        {
            if ( RouteJob.ContainerTypeMaterialCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) ) )
            {
                var combinations = RouteJob.ContainerTypeMaterialCombinations.Where( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) );
                
                foreach( var combination in combinations)
                {
                    combination.ActualQuantity = null;

                    var item = RouteJob.ExpectedScannedItems.FirstOrDefault( ex => ex.Id.Equals( combination.ContainerTypeMaterialCombinationId )
                                                                                         && ex.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) );
                    if ( item != null )
                        item.IsAdded = false;
                }

                // Only Pick scans of combination type with this id are removed; scans with other
                // action types for the same id stay.
                RouteJob.ScannedItems.RemoveAll( x => {
                    if ( x.Id == containerJobCombinationId )
                    { 
                        if ( x.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) )
                            return x.ActionType == ScannedItemActionType.Pick;
                    }
                    return false;
                } );

                Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

                // The quantity is still null after this rebuild, so the combination drops out of
                // ActualContainerTypeMaterialCombinations.
                RefreshCombinations();
            }
        }

        /// <summary>
        /// Clears an uncollected combination's quantity and its PrePriced scans, saves the job and
        /// resends the uncollected list; an unknown id is ignored.
        /// </summary>
        private void OnRemoveUncollectedCombination( int containerJobCombinationId )
        {
            if ( RouteJob.ContainerTypeMaterialUncollectedCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) ) )
            {
                foreach ( var i in RouteJob.ContainerTypeMaterialUncollectedCombinations.Where( ec => ec.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) ) )
                    i.ActualQuantity = null;

                RouteJob.ScannedItems.RemoveAll( x => {
                    if ( x.Id == containerJobCombinationId )
                    {
                        if ( x.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) )
                            return x.ActionType == ScannedItemActionType.PrePriced;
                    }
                    return false;
                } );
                Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

                RefreshUncollectedCombinations();
            }
        }

        /// <summary>
        /// Stores the quantity entered for a collected combination and marks its expected scanned
        /// item as added. If the job has no entry with the id, a new entity is created with only
        /// the id and the two quantities. In summary mode the quantity also becomes the fill level,
        /// and the scanned items are resized to match. Otherwise the rebuild at the end replaces
        /// any quantity that reaches its recount step with the count of Pick scans.
        /// </summary>
        private void OnUpdateCombination( JobContainerTypeMaterialCombination containerJobCombination )
        {
            if ( RouteJob.ContainerTypeMaterialCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) ) )
            {
                var combinations = RouteJob.ContainerTypeMaterialCombinations.Where( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) );
                foreach ( var expectedCombination in combinations )
                {
                    expectedCombination.ActualQuantity = containerJobCombination.ActualQuantity;

                    var item = RouteJob.ExpectedScannedItems.FirstOrDefault( ex => ex.Id.Equals( expectedCombination.ContainerTypeMaterialCombinationId )
                                                                                      && ex.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) );
                    if ( item != null )
                        item.IsAdded = true;

                    if ( RouteJob.IsRecordSummaryQuantityEnabled )
                    {
                        // A null quantity gives fill level 0 here, while AddScannedItem then
                        // leaves the existing scans as they are.
                        expectedCombination.FillLevel = containerJobCombination.ActualQuantity ?? 0;
                        AddScannedItem( expectedCombination );
                    }
                }
            }
            else
            {
                var newCombination = new ContainerTypeMaterialCombinationEntity
                {
                    ContainerTypeMaterialCombinationId = containerJobCombination.ContainerTypeMaterialCombinationId,
                    ExpectedQuantity = containerJobCombination.ExpectedQuantity,
                    ActualQuantity = containerJobCombination.ActualQuantity
                };

                var item = RouteJob.ExpectedScannedItems.FirstOrDefault( ex => ex.Id.Equals( newCombination.ContainerTypeMaterialCombinationId )
                                                                                  && ex.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) );
                if ( item != null )
                    item.IsAdded = true;

                if ( RouteJob.IsRecordSummaryQuantityEnabled )
                {
                    newCombination.FillLevel = containerJobCombination.ActualQuantity ?? 0;
                    AddScannedItem( newCombination );
                }

                // The entry is added after its scans are synced, which needs only its id and
                // quantity.
                RouteJob.ContainerTypeMaterialCombinations.Add( newCombination );
            }

            Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

            RefreshCombinations();
        }

        /// <summary>
        /// Brings the number of scanned items with the combination's id up or down to
        /// ActualQuantity. Items are counted and removed by id alone, whatever their action or item
        /// type, while new ones are always Pick scans. Example: 5 items and quantity 3 remove the
        /// first two matches; 2 items and quantity 5 add three.
        /// </summary>
        private void AddScannedItem( ContainerTypeMaterialCombinationEntity expectedCombination )
        {
            // Creates the list on first use so that the checks below can run.
            if ( RouteJob.ScannedItems == null )
            {
                RouteJob.ScannedItems = new List<ScannedItem>();
            }
            if ( RouteJob.ScannedItems.Exists( si => si.Id == expectedCombination.ContainerTypeMaterialCombinationId ) )
            {
                int countScannedItems = RouteJob.ScannedItems.Where( si => si.Id == expectedCombination.ContainerTypeMaterialCombinationId ).Count();

                // Comparisons with a null quantity are false, so a null quantity falls to the else
                // branch, where the loop condition is also false; the existing items stay
                // untouched.
                if ( countScannedItems == expectedCombination.ActualQuantity )
                    return;
                
                if ( countScannedItems < expectedCombination.ActualQuantity )
                    AddScannedItemOnCount( expectedCombination.ActualQuantity.Value - countScannedItems, expectedCombination );
                else
                {
                    for ( int i = 0; i < countScannedItems - expectedCombination.ActualQuantity; i++ )
                    {
                        RouteJob.ScannedItems.Remove( RouteJob.ScannedItems.FirstOrDefault(
                            si => si.Id == expectedCombination.ContainerTypeMaterialCombinationId ) );
                    }
                }
            }
            else if ( expectedCombination.ActualQuantity != null )
            {
                // No items exist yet, so the full quantity is added; a null quantity adds none.
                AddScannedItemOnCount( expectedCombination.ActualQuantity.Value, expectedCombination );
            }
        }

        /// <summary>
        /// Appends count Pick scans for the combination, each with a new GUID, the current UTC
        /// time, an empty barcode and fill level 1; a count of 0 or less adds nothing.
        /// </summary>
        private void AddScannedItemOnCount( int count, ContainerTypeMaterialCombinationEntity combination )
        {
            for ( int i = 0; i < count; i++ )
            {
                RouteJob.ScannedItems.Add(
                    new ScannedItem()
                    {
                        Id = combination.ContainerTypeMaterialCombinationId,
                        ItemType = ScannedItemType.ContainerTypeMaterialCombination,
                        ExpectedScannedItemGUID = Guid.NewGuid(),
                        ActionType = ScannedItemActionType.Pick,
                        Timestamp = DateTime.UtcNow,
                        Type = ScanType.Barcode,
                        Barcode = string.Empty,
                        FillLevel = 1
                    } );
            }
        }

        /// <summary>
        /// Sets the quantity of an uncollected combination and rebuilds its PrePriced scans to
        /// match, creating a job entry when the id is new. A new entry carries only the id and the
        /// quantities and is typed MaterialCombinationType.Collected. The job is then saved and the
        /// uncollected list resent.
        /// </summary>
        private void OnUpdateUncollectedCombination( JobContainerTypeMaterialCombination containerJobCombination )
        {
            if ( RouteJob.ContainerTypeMaterialUncollectedCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) ) )
            {
                var combinations = RouteJob.ContainerTypeMaterialUncollectedCombinations.Where( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) );
                foreach ( var expectedCombination in combinations )
                {
                    expectedCombination.ActualQuantity = containerJobCombination.ActualQuantity;

                    // Duplicate entries with the same id all take the same quantity, so repeating
                    // the resync for each one gives the same scans.
                    RefreshScannedItems( expectedCombination.ActualQuantity, expectedCombination.ContainerTypeMaterialCombinationId, ScannedItemActionType.PrePriced );
                }
            }
            else
            {
                var newCombination = new ContainerTypeMaterialCombinationEntity
                {
                    ContainerTypeMaterialCombinationId = containerJobCombination.ContainerTypeMaterialCombinationId,
                    ExpectedQuantity = containerJobCombination.ExpectedQuantity,
                    ActualQuantity = containerJobCombination.ActualQuantity,
                    MaterialCombinationType = MaterialCombinationType.Collected
                };

                RouteJob.ContainerTypeMaterialUncollectedCombinations.Add( newCombination );

                RefreshScannedItems( containerJobCombination.ActualQuantity, newCombination.ContainerTypeMaterialCombinationId, ScannedItemActionType.PrePriced );
            }

            Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

            RefreshUncollectedCombinations();
        }

        /// <summary>
        /// Clears a delivery combination's quantity and its Delivery scans, saves the job and
        /// resends the delivery list; an id that is not in the job is ignored.
        /// </summary>
        private void OnRemoveDeliveryCombination( int containerJobCombinationId )
        {
            if ( RouteJob.ContainerTypeMaterialDeliveryCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) ) )
            {
                foreach ( var i in RouteJob.ContainerTypeMaterialDeliveryCombinations.Where( ec => ec.ContainerTypeMaterialCombinationId.Equals( containerJobCombinationId ) ) )
                    i.ActualQuantity = null;

                RouteJob.ScannedItems.RemoveAll( x => {
                    if ( x.Id == containerJobCombinationId )
                    {
                        if ( x.ItemType.Equals( ScannedItemType.ContainerTypeMaterialCombination ) )
                            return x.ActionType == ScannedItemActionType.Delivery;
                    }
                    return false;
                } );
                Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

                RefreshDeliveryCombinations();
            }
        }

        /// <summary>
        /// Follows the same flow as the uncollected update, but uses Delivery scans and types new
        /// entries as MaterialCombinationType.Delivery.
        /// </summary>
        private void OnUpdateDeliveryCombination( JobContainerTypeMaterialCombination containerJobCombination )
        {
            if ( RouteJob.ContainerTypeMaterialDeliveryCombinations.Any( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) ) )
            {
                var combinations = RouteJob.ContainerTypeMaterialDeliveryCombinations.Where( e => e.ContainerTypeMaterialCombinationId.Equals( containerJobCombination.ContainerTypeMaterialCombinationId ) );
                foreach ( var expectedCombination in combinations )
                {
                    expectedCombination.ActualQuantity = containerJobCombination.ActualQuantity;

                    RefreshScannedItems( expectedCombination.ActualQuantity, expectedCombination.ContainerTypeMaterialCombinationId, ScannedItemActionType.Delivery );
                }
            }
            else
            {
                var newCombination = new ContainerTypeMaterialCombinationEntity
                {
                    ContainerTypeMaterialCombinationId = containerJobCombination.ContainerTypeMaterialCombinationId,
                    ExpectedQuantity = containerJobCombination.ExpectedQuantity,
                    ActualQuantity = containerJobCombination.ActualQuantity,
                    MaterialCombinationType = MaterialCombinationType.Delivery
                };

                RouteJob.ContainerTypeMaterialDeliveryCombinations.Add( newCombination );

                RefreshScannedItems( containerJobCombination.ActualQuantity, newCombination.ContainerTypeMaterialCombinationId, ScannedItemActionType.Delivery );
            }

            Broadcast( new SaveEntityMessage<RouteJobEntity>( RouteJob, null ) );

            RefreshDeliveryCombinations();
        }

        /// <summary>
        /// Replaces every scan that has the given id and action type, of any item type, with
        /// actualQuantity new scans of combination type. Example: quantity 2 with four PrePriced
        /// scans for the id leaves exactly two fresh ones; quantity 0 removes them all. A null
        /// quantity leaves the scans unchanged. Unlike the Pick scans added for collected
        /// combinations, these scans get no FillLevel.
        /// </summary>
        private void RefreshScannedItems( int? actualQuantity, int id, ScannedItemActionType actionType = ScannedItemActionType.PrePriced )
        {
            if ( actualQuantity != null )
            {
                RouteJob.ScannedItems.RemoveAll( x => {
                    return x.ActionType == actionType && x.Id == id;
                } );

                for ( int i = 0; i < actualQuantity; i++ )
                {
                    RouteJob.ScannedItems.Add(
                      new ScannedItem()
                      {
                          Id = id,
                          ItemType = ScannedItemType.ContainerTypeMaterialCombination,
                          ExpectedScannedItemGUID = Guid.NewGuid(),
                          ActionType = actionType,
                          Timestamp = DateTime.UtcNow,
                          Type = ScanType.Barcode,
                          Barcode = string.Empty
                      } );
                }
            }
        }
    }
}
