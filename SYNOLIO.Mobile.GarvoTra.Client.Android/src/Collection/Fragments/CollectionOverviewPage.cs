/*
 * Shows a read-only summary of a collection job as the first page of the pager: the ticket,
 * customer and site contact, notes, disposal site, and container, action and material. Refresh
 * runs on every resume and fills the text views from DataContext. Container type, action and
 * material descriptions are looked up by id in reference lists, falling back to the description
 * stored on the job. Back is refused, and Next moves on unconditionally.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using System.Collections.Generic;
    using System.Linq;
    public class CollectionOverviewPage : CollectionJobDetailsPage
    {
        #region Constructors
        public CollectionOverviewPage() 
        {
        }
        #endregion

        #region Events

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = inflater.Inflate(Resource.Layout.collection_job_overview, container, false);
            if (layout != null)
            {
                Button nextButton = layout.FindViewById<Button>(Resource.Id.ButtonNext);
                if (nextButton != null)
                {
                    // Next advances straight away without calling IsNextValid, which always passes
                    // here anyway.
                    nextButton.Click += (s, e) =>
                    {
                        this.Next();
                    };
                }
            }
            return layout;
        }
        public override void OnResume()
        {
            base.OnResume();
            // The summary is rebuilt each time the page resumes.
            this.Refresh();
        }

        #endregion

        #region Methods

        public override void Refresh()
        {
            // The DataContext cast depends on the activity, so nothing is drawn until both the
            // view and the activity exist.
            if (this.View != null && this.Activity != null)
            {
                // Each reference list is copied into a new list before the id lookups below.
                List<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();
                containerTypes.AddRange(this.DataContext.GetContainerTypes());
                List<ActionEntity> actions = new List<ActionEntity>();
                actions.AddRange(this.DataContext.GetActions());
                List<MaterialEntity> materials = new List<MaterialEntity>();
                materials.AddRange(this.DataContext.GetMaterials());

                // The job is used without a null check, so Refresh expects DataContext to hold
                // one.
                CollectionJobEntity collectionJob = this.DataContext.CollectionJob;
                DisposalSupplierSiteEntity disposalSite = this.DataContext.GetDisposalSite();

                //Job Ticket Information
                this.View.FindViewById<TextView>(Resource.Id.TicketNumber).Text = collectionJob.TicketNo;

                //Customer Information
                this.View.FindViewById<TextView>(Resource.Id.CustomerName).Text = collectionJob.SiteName;
                this.View.FindViewById<TextView>(Resource.Id.CustomerAddress).Text = collectionJob.Address;
                this.View.FindViewById<TextView>(Resource.Id.CustomerTelephone).Text = collectionJob.TelNo;

                //Site contact information
                this.View.FindViewById<TextView>(Resource.Id.ContractName).Text = collectionJob.ContactName;
                this.View.FindViewById<TextView>(Resource.Id.ContractTelephone).Text = collectionJob.ContactPhoneNumber;
                this.View.FindViewById<TextView>(Resource.Id.ContractMobile).Text = collectionJob.ContactOtherPhoneNumber;

                // Job Notes 
                this.View.FindViewById<TextView>(Resource.Id.Notes).Text = collectionJob.Notes;

                //Disposal site information
                if (disposalSite != null)
                {
                    this.View.FindViewById<TextView>(Resource.Id.DisposalSiteName).Text = disposalSite.SiteName;
                    this.View.FindViewById<TextView>(Resource.Id.DisposalSiteAddress).Text = disposalSite.AddressAsOneLine;

                }

                //Job Information
                var containerType = containerTypes.FirstOrDefault(c => c.ContainerTypeId == collectionJob.ContainerTypeId);
                if (containerType != null)
                {
                    this.View.FindViewById<TextView>(Resource.Id.ContainerType).Text = containerType.Description;
                }
                else
                {
                    this.View.FindViewById<TextView>(Resource.Id.ContainerType).Text = collectionJob.ContainerTypeDescription;
                }

                var action = actions.FirstOrDefault(a => a.ActionId == collectionJob.ActionId);
                if (action != null)
                {
                    this.View.FindViewById<TextView>(Resource.Id.ActionType).Text = action.Description;
                }
                else
                {
                    this.View.FindViewById<TextView>(Resource.Id.ActionType).Text = collectionJob.ActionDescription;
                }

                var material = materials.FirstOrDefault(m => m.MaterialId == collectionJob?.MaterialId);
                if (material != null)
                {
                    this.View.FindViewById<TextView>(Resource.Id.MaterialName).Text = material.Description;
                }
                else
                {
                    this.View.FindViewById<TextView>(Resource.Id.MaterialName).Text = collectionJob.MaterialDescription;
                }
            }
        }

        /// <summary>
        /// The overview is the first page, so going back is always refused.
        /// </summary>
        public override bool IsBackValid()
        {
            return false;
        }
        public override bool IsNextValid()
        {
            return true;
        }
        #endregion
    }
}
