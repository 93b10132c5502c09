/*
 * Drives an editor view for a collection job: it loads materials, no-weight reasons, payment
 * types, the disposal site and service agreement prices through broadcast messages and pushes them
 * to the view. On first activation it also picks the entries matching the IDs stored on the job;
 * every later activation reloads the lists and reapplies those selections. Saving sends the job
 * and closes the editor once the save completes. The view's SubmitJobs event posts the chosen
 * service agreement prices to create new jobs for the job's site order.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Street.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Street
{
    public class StreetJobEditorController : JobEditorController<IStreetJobEditorView>
    {
        public IList<ServiceAgreementPriceEntity> ServiceAgreementPricesforOrder { get; set; }

        /// <summary>
        /// Typed view of the base Job; returns null if Job is not a CollectionJobEntity.
        /// </summary>
        protected CollectionJobEntity StreetJob
        {
            get { return Job as CollectionJobEntity; }
            set { Job = value; }
        }

        /// <summary>
        /// Materials, NoWeightReasons and PaymentTypes are created once in the constructor and
        /// refilled in place by the refresh methods, so they are never null.
        /// </summary>
        protected List<MaterialEntity> Materials { get; set; }

        protected MaterialEntity SelectedMaterial { get; private set; }

        protected DisposalSupplierSiteEntity DisposalSite { get; set; }

        private List<ReasonEntity> NoWeightReasons { get; set; }

        private ReasonEntity SelectedNoWeightReason { get; set; }

        private List<PaymentTypeEntity> PaymentTypes { get; set; }

        private PaymentTypeEntity SelectedPaymentType { get; set; }

        #region Constructor, Attach and Activation

        public StreetJobEditorController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
            Materials = new List<MaterialEntity>();
            NoWeightReasons = new List<ReasonEntity>();
            PaymentTypes = new List<PaymentTypeEntity>();
        }

        public override void AttachView(IStreetJobEditorView viewType)
        {
            base.AttachView(viewType);

            // Subscribing here wires the view's submit action to OnSubmitJobs.
            viewType.SubmitJobs += OnSubmitJobs;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            RefreshMaterials();
            // Each selection is looked up right after its refresh call, so it finds a match only
            // if the helper's callback has already filled the list; otherwise it stays null.
            SelectedMaterial = Materials.FirstOrDefault(m => m.MaterialId == StreetJob.DeviceMaterialId);

            RefreshNoWeightReasons();
            SelectedNoWeightReason = NoWeightReasons.FirstOrDefault(m => m.ReasonId == StreetJob.DeviceNoWeightReasonId);

            RefreshPaymentTypes();
            SelectedPaymentType = PaymentTypes.FirstOrDefault(m => m.PaymentTypeId == StreetJob.PaymentTypeId);

            // The disposal site arrives through a callback, so DisposalSite may still be null when
            // OnActivated pushes it to the view.
            SetDisposalSiteById(StreetJob.SupplierSiteId);

        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // refresh order service agreement prices to display submit jobs checkboxes (isadditionaljobenabled)
            RefreshOrderServiceAgreementPrices();

            RefreshMaterials();
            // The selections made on first activation are reapplied after every reload; the
            // payment type selection is kept but not pushed to the view here.
            View.SetSelectedMaterial(SelectedMaterial);

            RefreshNoWeightReasons();
            View.SetSelectedNoWeightReason(SelectedNoWeightReason);

            RefreshPaymentTypes();

            View.SetDisposalSite(DisposalSite);

        }

        private void SetDisposalSiteById(int? disposalSiteId)
        {
            // A null or non-positive ID leaves DisposalSite unchanged and sends no request.
            if (disposalSiteId != null && disposalSiteId > 0)
            {
                Broadcast(new GetEntityByIdMessage<DisposalSupplierSiteEntity>(disposalSiteId.Value, false,
                    loadedDisposalSite =>
                    {
                        this.DisposalSite = loadedDisposalSite;
                    }));
            }
        }

        #endregion

        #region Save and Close

        protected override void OnSave()
        {
            base.OnSave();

            // Close runs only in the save callback, so the editor stays open until the save
            // completes.
            Broadcast(new SaveEntityMessage<CollectionJobEntity>(StreetJob,
                () => Close()));
        }

        #endregion

        private void OnSubmitJobs()
        {
            // A null or non-positive SiteOrderId is rejected here.
            if (Job.SiteOrderId == null || Job.SiteOrderId < 1)
            {
                this.BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.Invalid, strings.JobHasInvalidReferenceToParentOrder));
                return;
            }
            var SelectedOrderServiceAgreementPrices = this.View.GetSelectedOrderServiceAgreementPrices();
            if (SelectedOrderServiceAgreementPrices.Count < 1)
            {
                this.BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.Invalid, strings.PleaseSelectAtLeastOneJobToSubmit));
                return;
            }

            try
            {
                // A price without an ID is sent as 0. Example: selecting prices 12 and 15 gives
                // ServiceAgreementPriceIds [12, 15] and a success message counting 2 jobs.
                var serviceSelectedAgreementPricesIds = SelectedOrderServiceAgreementPrices.Select(p => p.ServiceAgreementPriceId ?? 0);

                var data = new ServiceAgreementPricesForNewJobsEntity()
                {
                    ServiceAgreementPriceIds = serviceSelectedAgreementPricesIds.ToArray()
                };

                if (Job.SiteOrderId != null)

                    data.SiteOrderId = (int)Job.SiteOrderId;

                // The success dialog is shown from the post's callback, once the post completes.
                Broadcast(new PostEntityMessage<ServiceAgreementPricesForNewJobsEntity>(data, () =>
                {
                    //Informs the user that the jobs have been successfully submitted
                    Broadcast(new ShowMessageDialogMessage(this,
                        strings.SubmitJobs,
                        string.Format(strings.NumberOfJobsSubmittedForSite, data.ServiceAgreementPriceIds.Count().ToString(), Job.SiteName),
                        false, () =>
                        {
                        }, true));
                }));
            }
            catch (Exception ex)
            {
                // Only exceptions raised while building or broadcasting the post land here; they
                // become a notification instead of propagating to the view event.
                Broadcast(new NotificationMessage(ex, nameof(OnSubmitJobs)));
            }
        }

        private void RefreshOrderServiceAgreementPrices()
        {
            bool submitJobsvisible = false;
            // When the feature is off, the submit section is hidden at once and no prices are
            // requested.
            if (GarvoTraConfigurationCollection.Instance.AdditionalJobEnabled) //Check on is additionaljobenabled configuration
            {
                Broadcast(new GetAllEntitiesMessage<ServiceAgreementPriceEntity>(orderServiceAgreementPrices =>
                {
                    IList<ServiceAgreementPriceEntity> tmpOrderServiceAgreementPrices;
                    // Only prices whose IDs are listed on the job are kept; a job with no IDs
                    // yields an empty list and hides the submit section.
                    if (this.Job.ServiceAgreementPriceIds!=null && this.Job.ServiceAgreementPriceIds.Count() > 0)
                    {
                        tmpOrderServiceAgreementPrices = orderServiceAgreementPrices.Where(m => this.Job.ServiceAgreementPriceIds.Contains(m.ServiceAgreementPriceId.Value)).ToList();
                    } else
                    {
                        tmpOrderServiceAgreementPrices = new List<ServiceAgreementPriceEntity>();
                    }
                    // One price is kept per (Container, Action) pair, preferring PricingBasisId 1
                    // because descending order on a bool puts true first. Example: two prices for
                    // the same container and action with bases 2 then 1 reduce to the basis-1
                    // price; with no basis-1 price the first in input order is kept.
                    tmpOrderServiceAgreementPrices = tmpOrderServiceAgreementPrices.GroupBy(
                                pr => new { pr.Container, pr.Action },
                                (key, group) => group.OrderByDescending(pr => pr.PricingBasisId == 1).FirstOrDefault())
                            .ToList();

                    submitJobsvisible = tmpOrderServiceAgreementPrices.Count > 0;

                    this.View.SetOrderServiceAgreementPrices(tmpOrderServiceAgreementPrices);
                    View.SetSubmitJobsVisibility(submitJobsvisible);
                }));//get service job prices grids
            }
            else
                this.View.SetSubmitJobsVisibility(submitJobsvisible);
        }

        /// <summary>
        /// The three refresh methods clear and refill the shared list inside the helper callback,
        /// then give the view the same items.
        /// </summary>
        private void RefreshMaterials()
        {
            MaterialHelper.GetMaterials(this, false, false, materials =>
            {
                Materials.Clear();
                Materials.AddRange(materials);

                View.SetMaterials(materials);
            });
        }

        private void RefreshNoWeightReasons()
        {
            ReasonHelper.GetReasons(this, ReasonCategoryEnum.NoWeightReasons, 0, noWeightReasons =>
            {
                NoWeightReasons.Clear();
                NoWeightReasons.AddRange(noWeightReasons);

                View.SetNoWeightReasons(noWeightReasons);
            });
        }

        private void RefreshPaymentTypes()
        {
            PaymentTypeHelper.GetPaymentTypes(this, false, false, paymentTypes =>
            {
                PaymentTypes.Clear();
                PaymentTypes.AddRange(paymentTypes);

                View.SetPaymentTypes(paymentTypes);
            });
        }
    }
}
