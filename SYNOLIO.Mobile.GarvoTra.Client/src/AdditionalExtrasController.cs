/*
 * Lets a driver add extra charges and edit price quantities for a route item, which is either a
 * job or a visit, and saves the changes through broadcast messages. On first activation it fills
 * the view with copies of the item's prices and with the extras catalogue, filtered to the item's
 * associated extra ids. When the view raises Save, each extra with a positive pending count
 * becomes an applied-extra entity that is posted on its own. The job or visit is then fetched,
 * amended and saved, and the controller closes. RouteItem must be set before activation and before
 * Save, since every step reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class AdditionalExtrasController : GarvoTraBaseController<IAdditionalExtrasView>
    {
        public IRouteItemEntity RouteItem { get; set; }
        public AdditionalExtrasController(IBroadcastController broadcastController,
           IToaster toaster) : base(broadcastController, toaster)
        {
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            // Only job and visit items have a price list to load; any other route item type gets
            // the extras list alone.
            if (RouteItem is RouteJobEntity || RouteItem is RouteVisitEntity)
            {
                SetSecondaryJobs();
            }

            RefreshWorkItemExtras();
        }

        public override void AttachView(IAdditionalExtrasView viewType)
        {
            base.AttachView(viewType);

            // The Save handler is wired here, so the view must be attached before the user can
            // save.
            View.Save += Onsave;
        }

        void Onsave(List<WorkItemExtraEntity> extras, List<JobPriceEntity> jobs)
        {
            var appliedExtras = new List<WorkItemAppliedExtraEntity>();

            // A null extras list simply creates no applied extras; price edits are still processed
            // below.
            if (extras != null)
            {
                if (extras.Any(x => x.ChargesTobeCreatedCount > 0))
                {
                    // Each pending extra maps to one applied extra whose Quantity is the pending
                    // count, so an extra with a count of 2 yields a single record with Quantity 2.
                    foreach (var extra in extras.Where(x => x.ChargesTobeCreatedCount > 0))
                    {
                        var workItemAppliedextra = new WorkItemAppliedExtraEntity();
                        workItemAppliedextra.WorkItemParentId = RouteItem.RouteItemId;
                        workItemAppliedextra.WorkItemParentType = RouteItem.WorkItemType;
                        workItemAppliedextra.Quantity = extra.ChargesTobeCreatedCount;
                        workItemAppliedextra.WorkItemExtraId = extra.WorkItemExtraId;
                        appliedExtras.Add(workItemAppliedextra);
                        // Each applied extra is posted as its own entity, and is also appended to
                        // the parent job or visit further down.
                        Broadcast(new PostEntityMessage<WorkItemAppliedExtraEntity>(workItemAppliedextra, null));
                    }

                    // Counts are reset on the view's objects so that saving the same list again
                    // does not create the charges a second time.
                    extras.ForEach(x => x.ChargesTobeCreatedCount = 0);
                }
            };

            // The work item type chooses which entity is fetched; for any other type nothing is
            // saved, but the controller still closes.
            if (RouteItem.WorkItemType == WorkItemType.Job)
            {
                // The fetch and save are skipped entirely when there are no price rows and no new
                // extras.
                if (jobs?.Count > 0 || appliedExtras.Count > 0)
                {
                    Broadcast(new GetEntityByIdMessage<RouteJobEntity>(RouteItem.GetId(), false, job =>
                    {
                        if (job != null)
                        {
                            if (appliedExtras.Count > 0)
                            {
                                if (job.WorkItemAppliedExtras == null)
                                {
                                    job.WorkItemAppliedExtras = new List<WorkItemAppliedExtraEntity>();
                                }

                                job.IsModifiedByDriver = true;
                                job.WorkItemAppliedExtras.AddRange(appliedExtras);
                            }
                            if (jobs?.Count > 0)
                            {
                                foreach (var jobPrice in jobs)
                                {
                                    // Each edited price must have a matching JobPriceId in the
                                    // stored job, or First throws. For example, a stored quantity
                                    // of 1 edited to 3 flags that row as changed by the driver.
                                    if (jobPrice.Qunatity != job.JobPrices.First(x => jobPrice.JobPriceId == x.JobPriceId).Qunatity)
                                    {
                                        jobPrice.IsChangedByDriver = true;
                                    }
                                }
                                // The stored price list is replaced wholesale by the view's list,
                                // not merged.
                                job.JobPrices = jobs;
                            }

                            Broadcast(new SaveEntityMessage<RouteJobEntity>(job, null, null));
                        }
                    }));
                }
            }
            else if (RouteItem.WorkItemType == WorkItemType.Visit)
            {
                if (jobs?.Count > 0 || appliedExtras.Count > 0)
                {
                    Broadcast(new GetEntityByIdMessage<RouteVisitEntity>(RouteItem.GetId(), false, visit =>
                    {
                        if (visit != null)
                        {
                            // Unlike the job branch, a visit is marked as modified and its list is
                            // appended to even when only prices changed. Prices are copied over
                            // without per-row change flags.
                            if (visit.WorkItemAppliedExtras == null)
                            {
                                visit.WorkItemAppliedExtras = new List<WorkItemAppliedExtraEntity>();
                            }

                            visit.IsModifiedByDriver = true;
                            visit.WorkItemAppliedExtras.AddRange(appliedExtras);

                            if (jobs?.Count > 0)
                            {
                                visit.RouteVisitPrices = jobs;
                            }

                            Broadcast(new SaveEntityMessage<RouteVisitEntity>(visit, null, null));
                        }
                    }));
                }
            }

            // Closes after every save, whatever the item type and whether or not anything was
            // persisted.
            Close();
        }

        public void SetSecondaryJobs()
        {
            // An empty list is assigned first, so the view has a non-null list until the fetch
            // callback fills it.
            View.SecondaryJobs = new List<JobPriceEntity>();
            if (RouteItem is RouteJobEntity)
            {
                Broadcast(new GetEntityByIdMessage<RouteJobEntity>(RouteItem.GetId(), false, routeJob =>
                {
                    // The view gets new JobPriceEntity copies, so edits in the view do not touch
                    // the fetched entity's own price objects.
                    View.SecondaryJobs.AddRange(routeJob.JobPrices.Select(jp => new JobPriceEntity
                    {
                        Description = jp.Description,
                        IsChecked = jp.IsChecked,
                        JobPriceId = jp.JobPriceId,
                        PriceId = jp.PriceId,
                        IsChangedByDriver = jp.IsChangedByDriver,
                        PricingBasisId = jp.PricingBasisId,
                        UnitOfMeasurementId = jp.UnitOfMeasurementId,
                        Qunatity = jp.Qunatity,
                    }));
                }));
            }
            else if (RouteItem is RouteVisitEntity)
            {
                Broadcast(new GetEntityByIdMessage<RouteVisitEntity>(RouteItem.GetId(), false, visit =>
                {
                    View.SecondaryJobs.AddRange(visit.RouteVisitPrices.Select(jp => new JobPriceEntity
                    {
                        Description = jp.Description,
                        IsChecked = jp.IsChecked,
                        JobPriceId = jp.JobPriceId,
                        PriceId = jp.PriceId,
                        IsChangedByDriver = jp.IsChangedByDriver,
                        PricingBasisId = jp.PricingBasisId,
                        UnitOfMeasurementId = jp.UnitOfMeasurementId,
                        Qunatity = jp.Qunatity,
                    }));
                }));
            }
        }

        private void RefreshWorkItemExtras()
        {
            Broadcast(new GetAllEntitiesMessage<WorkItemExtraEntity>(extras =>
            {
                var filteredWorkItemExtras = new List<WorkItemExtraEntity>();
                // Duplicates by WorkItemExtraId are collapsed, keeping the first entry of each
                // group; a null result from the fetch gives an empty list.
                var distinctAssociatedWorkItemsExtras = extras?.GroupBy(w => w.WorkItemExtraId).Select(group => group.First()).ToList();
                foreach (var workItemExtra in distinctAssociatedWorkItemsExtras ?? new List<WorkItemExtraEntity>())
                {
                    if (RouteItem.AssociatedWorkItemExtrasIds.Contains(workItemExtra.WorkItemExtraId))
                    {
                        filteredWorkItemExtras.Add(workItemExtra);
                    }
                }
                // Extras are shown ordered by Priority, with Description breaking ties.
                View.WorkItemExtras = filteredWorkItemExtras.OrderBy(w => w.Priority).ThenBy(w => w.Description).ToList();
            }));
        }

        /// <summary>
        /// Always fetches the item as a RouteJobEntity, whatever its actual type, and does nothing
        /// when the view's list is null or empty.
        /// </summary>
        public void SaveSecondaryJobs()
        {
            if (View.SecondaryJobs?.Count > 0)
            {
                Broadcast(new GetEntityByIdMessage<RouteJobEntity>(RouteItem.GetId(), false, routeJob =>
                {
                    // The job's prices are rebuilt only from the view's rows, so any price absent
                    // from the view is dropped when saved.
                    routeJob.JobPrices = new List<JobPriceEntity>();
                    routeJob.JobPrices.AddRange(View.SecondaryJobs.Select(jp => new JobPriceEntity
                    {
                        Description = jp.Description,
                        IsChecked = jp.IsChecked,
                        JobPriceId = jp.JobPriceId,
                        PriceId = jp.PriceId,
                        IsChangedByDriver = jp.IsChangedByDriver,
                        PricingBasisId = jp.PricingBasisId,
                        UnitOfMeasurementId = jp.UnitOfMeasurementId,
                        Qunatity = jp.Qunatity
                    }));
                    Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob, null, null));
                }));
            }
        }
    }
}
