/*
 * Shows a read-only summary of one route job and lets the user go back, complete the job or print
 * it. OnCreateView inflates a fixed layout and wires three buttons to Back and to the Complete and
 * Print delegates on DataContext. OnResume repaints through Refresh and subscribes to
 * DataContext.OnDataChanged, and OnPause unsubscribes, so data-change events repaint the page only
 * while it is resumed. Refresh reloads the lookup lists into fields, fills the fixed fields, then
 * calls per-job-type helpers that read those fields, so the lists must be loaded before any helper
 * runs. Signature blocks, read-only button state and the print button label are handled last.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    /// <summary>
    /// Review page of the route job details flow. It reports back navigation as valid and next as
    /// invalid, and hands completing and printing to delegates on DataContext rather than doing
    /// that work itself.
    /// </summary>
    public class ReviewPage : RouteJobDetailsPage
    {
        /// <summary>
        /// Repair parts whose Actual count is above zero, rebuilt in ShowContainerDetails for
        /// Repair jobs and read only by ShowParts. It stays null until a Repair job with parts is
        /// shown, which ShowParts allows for through its parts?.Count check.
        /// </summary>
        private List<IConsumable> parts;
        /// <summary>
        /// Lookup lists start empty in OnCreateView and are replaced from DataContext at the top of
        /// each Refresh that has a route job, before SetMaterial, SetJobReason and the container
        /// helpers search them.
        /// </summary>
        private List<MaterialEntity> materials { get; set; }
        private List<ContainerTypeEntity> containerTypes { get; set; }
        private List<ReasonEntity> jobReasons { get; set; }
        /// <summary>
        /// Searched by id to turn a customer or driver no-signature reason id into display text
        /// when no signature image exists.
        /// </summary>
        private List<ReasonEntity> noSignatureReasons { get; set; }
        /// <summary>
        /// Pairs a material with a customer; SetMaterial uses a match only to prefix the material
        /// text for FlexiblePrePricedCombination jobs.
        /// </summary>
        private List<CustomerMaterialEntity> customerMaterials { get; set; }
        /// <summary>
        /// Disabled by SetReadOnlyMode when the job is read-only; nothing in this class enables it
        /// again.
        /// </summary>
        private Button completeButton { get; set; }
        /// <summary>
        /// Its visibility is set once in OnCreateView, while UpdatePrintStatus switches its label
        /// between Print and Reprint on every refresh.
        /// </summary>
        protected Button printButton { get; set; }
        /// <summary>
        /// Looked up again on each Refresh and shown only when the job has a service description.
        /// </summary>
        private LinearLayout serviceDescriptionLayout { get; set; }
        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so the page
        /// takes all job data from DataContext instead of from constructor arguments.
        /// </summary>
        public ReviewPage() : base()
        {

        }
        /// <summary>
        /// Inflates the review layout, resets the lookup lists and wires the buttons, and returns
        /// the inflated view. Data is filled later by Refresh from OnResume, not here.
        /// </summary>
        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs first, but its returned view is not used; this page returns its
            // own inflated layout instead.
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself; passing true would add it twice.
            var view = inflater.Inflate(Resource.Layout.fragment_jdp_review, container, false);

            // Empty lists mean the lookups in the helpers find nothing instead of throwing if a
            // helper runs before Refresh has loaded real data.
            materials = new List<MaterialEntity>();
            containerTypes = new List<ContainerTypeEntity>();
            jobReasons = new List<ReasonEntity>();
            noSignatureReasons = new List<ReasonEntity>();
            customerMaterials = new List<CustomerMaterialEntity>();

            if (view != null)
            {
                completeButton = view.FindViewById<Button>(Resource.Id.button_complete);

                var backButton = view.FindViewById<Button>(Resource.Id.back_button);
                // Back is inherited from the base page; the back button is not disabled in
                // read-only mode.
                backButton.Click += (s, e) => Back();

                // DataContext and Complete are read when the button is clicked, not when it is
                // wired, so a DataContext set after creation is still used, and a null at click
                // time makes the click do nothing.
                completeButton.Click += (s, e) => DataContext?.Complete?.Invoke();

                printButton = view.FindViewById<Button>(Resource.Id.print_button);
                printButton.Click += (s, e) => DataContext?.Print?.Invoke();

                // Printing availability is decided only here; Refresh and UpdatePrintStatus never
                // change the button's visibility, so a change to GetPrintingEnabled is picked up
                // only when the view is created again.
                printButton.Visibility = (DataContext != null && DataContext.GetPrintingEnabled()) ? ViewStates.Visible : ViewStates.Gone;

            }

            return view;
        }


        /// <summary>
        /// Refresh runs before subscribing so changes made while the page was paused are shown at
        /// once, even if no further data-change event arrives.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Refresh();

            if (DataContext != null)
            {
                // Pairs with the unsubscribe in OnPause, which keeps a paused page from repainting
                // and keeps DataContext from holding an active handler for a page that is not
                // visible.
                DataContext.OnDataChanged += OnDataChanged;
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (DataContext != null)
            {
                DataContext.OnDataChanged -= OnDataChanged;
            }
        }

        /// <summary>
        /// Every data change repaints the whole page; the sender and arguments are ignored.
        /// </summary>
        public void OnDataChanged(object sender, EventArgs args)
        {
            Refresh();
        }

        /// <summary>
        /// Repaints every section from DataContext.RouteJob. Nothing happens unless both the view
        /// and the hosting activity exist. With no route job, only the print button label is
        /// updated.
        /// </summary>
        public override void Refresh()
        {
            if (View != null && Activity != null)
            {
                var routeJob = DataContext?.RouteJob;
                // Only the first disposal is used; when present, its SupplierSiteId and MaterialId
                // take priority over the route job's default disposal site and material in the
                // lookups below.
                var disposal = routeJob?.Disposals?.FirstOrDefault();
                if (routeJob != null)
                {
                    // The lists are reloaded on each refresh so lookup data changed in DataContext
                    // appears; SetMaterial, SetJobReason, the container helpers and the signature
                    // blocks all read these fields afterwards.
                    materials = DataContext?.GetMaterials();
                    containerTypes = DataContext?.GetContainerTypes();
                    jobReasons = DataContext?.GetJobReasons();
                    noSignatureReasons = DataContext?.GetNoSignatureReasons();
                    customerMaterials = DataContext?.GetCustomerMaterials();
                    serviceDescriptionLayout = View.FindViewById<LinearLayout>(Resource.Id.serviceDescriptionLayout);
                    View.FindViewById<TextView>(Resource.Id.txtJobReference).Text = routeJob.JobReference;
                    View.FindViewById<TextView>(Resource.Id.txtSiteName).Text = routeJob.CustomerSiteName;
                    // The long-format address is preferred; otherwise the house number, if not
                    // blank, is put before Address with one space, so HouseNumber "12" and Address
                    // "X" give "12 X", and a blank house number gives "X".
                    if (!string.IsNullOrWhiteSpace(routeJob.LongFormatAddress))
                    {
                        View.FindViewById<TextView>(Resource.Id.txtSiteAddress).Text = routeJob.LongFormatAddress;
                    }
                    else
                    {
                        // carriageReturn holds the house-number prefix with its trailing space, or
                        // an empty string when there is no house number.
                        var carriageReturn = string.Empty;
                        if (!string.IsNullOrWhiteSpace(routeJob.HouseNumber))
                        {
                            carriageReturn = routeJob.HouseNumber + " ";
                        }
                        View.FindViewById<TextView>(Resource.Id.txtSiteAddress).Text = carriageReturn + routeJob.Address;
                    }
                    View.FindViewById<TextView>(Resource.Id.txtTelephone).Text = routeJob.TelNo;
                    View.FindViewById<TextView>(Resource.Id.txtContactName).Text = routeJob.ContactName;
                    View.FindViewById<TextView>(Resource.Id.txtContactPhone).Text = routeJob.ContactPhone;
                    View.FindViewById<TextView>(Resource.Id.txtContactOtherPhone).Text = routeJob.ContactOtherPhone;

                    // IsNullOrEmpty is used here, so a whitespace-only ActionDescription is still
                    // shown as is, and only a null or empty one falls back to the job type
                    // description.
                    View.FindViewById<TextView>(Resource.Id.txtAction).Text = !string.IsNullOrEmpty(routeJob.ActionDescription) ? routeJob.ActionDescription : routeJob.JobTypeDescription;

                    // The quantity rows are only ever made visible here; when quantity is disabled
                    // they keep whatever visibility the layout or an earlier refresh left them
                    // with.
                    if (routeJob.IsQuantityEnabled)
                    {
                        View.FindViewById<LinearLayout>(Resource.Id.plannedQuantityLayout).Visibility = ViewStates.Visible;
                        View.FindViewById<TextView>(Resource.Id.txtPlannedQuantity).Text = routeJob.PlannedQuantity.ToString();
                        View.FindViewById<LinearLayout>(Resource.Id.actualQuantityLayout).Visibility = ViewStates.Visible;
                        View.FindViewById<TextView>(Resource.Id.txtActualQuantity).Text = routeJob.ActualQuantity.ToString();
                    }

                    // Non-Waste jobs use the single-destination block. Waste jobs with a
                    // destination site name use the block with separate source and destination
                    // details. A Waste job with a blank DestinationSiteName falls into neither
                    // branch and leaves both blocks as they were.
                    if (routeJob.JobType != JobType.Waste)
                    {
                        View.FindViewById<LinearLayout>(Resource.Id.wasteDestinationLayout_WTS).Visibility = ViewStates.Gone;
                        View.FindViewById<LinearLayout>(Resource.Id.additionalSiteDetHeader).Visibility = ViewStates.Gone;
                        var disposalSites = DataContext?.GetDisposalSites();
                        // With a disposal, the site is matched by the disposal's SupplierSiteId;
                        // without one, by the route job's DefaultDisposalSiteId. Either search
                        // returns null when nothing matches.
                        var disposalSite = disposal != null ? disposalSites?.FirstOrDefault(s => s.SupplierSiteId == disposal.SupplierSiteId) : disposalSites?.FirstOrDefault(s => s.SupplierSiteId == routeJob.DefaultDisposalSiteId);
                        // The unknown-item text is shown when the site list is null, no site
                        // matched, or the matched site's name is blank.
                        View.FindViewById<TextView>(Resource.Id.txtDestination).Text = (disposalSites == null || string.IsNullOrWhiteSpace(disposalSite?.SiteName)) ? Resources.GetString(PlatformTextResource.UnknownItemDescription) : disposalSite?.SiteName;
                        // The ?? falls back only when the site or its licence number is null, not
                        // when it is an empty string. The fallback is the destination licence for
                        // external supplier sites and the company outlet licence otherwise.
                        View.FindViewById<TextView>(Resource.Id.txtWML).Text = disposalSite?.WasteCarrierLicenceNumber ?? (routeJob.IsDestinationSupplierSiteExternal ? routeJob.DestinationWasteManagementLicenseNumber : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense);
                        View.FindViewById<TextView>(Resource.Id.txtDestinationAddress).Text = disposalSite?.AddressAsOneLine;
                        View.FindViewById<TextView>(Resource.Id.txtSIC).Text = routeJob.SICCodeDescription;
                        View.FindViewById<TextView>(Resource.Id.txtWidth).Text = routeJob.EWCCode;
                    }
                    else if (!string.IsNullOrWhiteSpace(routeJob.DestinationSiteName))
                    {
                        // Shows the source and destination block and hides the single-destination
                        // block, which is the reverse of the non-Waste branch.
                        View.FindViewById<LinearLayout>(Resource.Id.wasteDestinationLayout_WTS).Visibility = ViewStates.Visible;
                        View.FindViewById<LinearLayout>(Resource.Id.wasteDestinationLayout_IFlex).Visibility = ViewStates.Gone;
                        View.FindViewById<LinearLayout>(Resource.Id.additionalSiteDetHeader).Visibility = ViewStates.Visible;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSite_WTS).Text = routeJob.DestinationSiteName;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteAddress_WTS).Text = routeJob.DestinationLocation?.FullAddress;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteContactName_WTS).Text = routeJob.DestinationLocation?.Contact?.Name;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteContactTel_WTS).Text = routeJob.DestinationLocation?.Contact?.PhoneNumber;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteContactTelMobile_WTS).Text = routeJob.DestinationLocation?.Contact?.OtherPhoneNumber;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteSIC_WTS).Text = routeJob.DestinationSiteSICCode;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteSIC_WTS_Text).Text = routeJob.DestinationSiteSICCodeDescription;
                        // External destination sites show their own management licence; other
                        // sites show the company outlet licence from DataContext.
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteWML_WTS).Text = routeJob.IsDestinationSupplierSiteExternal ? routeJob.DestinationWasteManagementLicenseNumber : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense;
                        View.FindViewById<TextView>(Resource.Id.txtDestinationSiteWCL_WTS).Text = routeJob.DestinationWasteCarrierLicenseNumber;
                        View.FindViewById<TextView>(Resource.Id.txtSourceSiteSIC_WTS).Text = routeJob.SourceSiteSICCode;
                        View.FindViewById<TextView>(Resource.Id.txtSourceSiteSIC_WTS_Text).Text = routeJob.SourceSiteSICCodeDescription;
                        // Same choice as for the destination, driven by
                        // IsSourceSupplierSiteExternal.
                        View.FindViewById<TextView>(Resource.Id.txtSourceSiteWML_WTS).Text = routeJob.IsSourceSupplierSiteExternal ? routeJob.SourceWasteManagementLicenseNumber : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense;
                        View.FindViewById<TextView>(Resource.Id.txtSourceSiteWCL_WTS).Text = routeJob.SourceWasteCarrierLicenseNumber;
                    }

                    // The section is only shown here; when the description is empty, its
                    // visibility is left as the layout or an earlier refresh set it.
                    if (!string.IsNullOrEmpty(routeJob.ServiceDescription) && serviceDescriptionLayout != null)
                    {
                        serviceDescriptionLayout.Visibility = ViewStates.Visible;
                        View.FindViewById<TextView>(Resource.Id.txtServiceDescription).Text = routeJob.ServiceDescription;
                    }

                    // With container work items, ShowContainerDetails picks the view for the job
                    // type, and for Delivery, Collection and CollectionDelivery it hides
                    // containerDetailsLayout itself. With no items, the whole container section is
                    // hidden.
                    if (routeJob.ContainerWorkItems.Any())
                    {
                        ShowContainerDetails(routeJob);
                    }
                    else
                    {
                        View.FindViewById<LinearLayout>(Resource.Id.containerDetailsLayout).Visibility = ViewStates.Gone;
                    }

                    // Both helpers rely on the lookup lists loaded at the top of this method.
                    SetMaterial(routeJob, disposal);
                    SetJobReason(routeJob);

                    // When Photos is null the whole expression is null, so the field is left
                    // without text rather than showing 0.
                    View.FindViewById<TextView>(Resource.Id.txtPhotoNumber).Text = DataContext.Photos?.Count.ToString();
                    View.FindViewById<TextView>(Resource.Id.txtCSRNotes).Text = routeJob.Notes;
                    View.FindViewById<TextView>(Resource.Id.txtDriverNotes).Text = routeJob.DriverNotes;
                    View.FindViewById<TextView>(Resource.Id.txtDriverFeedback).Text = routeJob.DriverFeedback;
                    // CSR notes are hidden when DataContext.HideCSRNotes is set.
                    View.FindViewById<LinearLayout>(Resource.Id.csrNotesLayout).Visibility = DataContext.HideCSRNotes ? ViewStates.Gone : ViewStates.Visible;

                    // The driver feedback header and text are hidden when separate feedback notes
                    // are not used; this method never shows them again, so they keep the layout's
                    // own visibility otherwise.
                    if (!routeJob.UseSeparateDriverFeedbackNotes)
                    {
                        View.FindViewById<TextView>(Resource.Id.driverFeedbackHeader).Visibility = ViewStates.Gone;
                        View.FindViewById<TextView>(Resource.Id.txtDriverFeedback).Visibility = ViewStates.Gone;
                    }

                    // The not-collected section appears only for Installation jobs that record
                    // tyres not collected.
                    var notCollectedSection = View.FindViewById<LinearLayout>(Resource.Id.notCollectedSection);
                    notCollectedSection.Visibility = (routeJob.JobType == JobType.Installation && routeJob.RecordTyresNotCollected).ToVisibility();
                    // A missing NotCollectedQuantity is shown as the value type's default instead
                    // of an empty field.
                    View.FindViewById<TextView>(Resource.Id.txtNotCollected).Text = routeJob.NotCollectedQuantity.GetValueOrDefault().ToString();

                    // Only these three job types add a type-specific summary; other job types add
                    // nothing here.
                    switch (routeJob.JobType)
                    {
                        case JobType.Installation:
                            SetInstallationJobDetails(routeJob);
                            break;
                        case JobType.FlexiblePrePricedCombination:
                            SetFlexiblePrePricedCombinationDetails(routeJob);
                            break;
                        case JobType.ItemScanned:
                            SetScannedItemSummary(routeJob);
                            break;
                    }

                    var customerSignatureLayout = View.FindViewById<LinearLayout>(Resource.Id.customerSignatureLayout);
                    var driverSignatureLayout = View.FindViewById<LinearLayout>(Resource.Id.driverSignatureLayout);

                    // Both signature blocks are hidden first so each refresh starts from a known
                    // state, and are then shown only when their requirement level is not Hidden.
                    customerSignatureLayout.Visibility = ViewStates.Gone;
                    driverSignatureLayout.Visibility = ViewStates.Gone;

                    if (routeJob.CustomerSignatureRequirement != RequirementLevelEnum.Hidden)
                    {
                        customerSignatureLayout.Visibility = ViewStates.Visible;
                        customerSignatureLayout.FindViewById<TextView>(Resource.Id.header).Text = Resources.GetString(PlatformTextResource.CustomerLabel);

                        // A signature image takes priority over a no-signature reason. With no
                        // image, the reason is shown only when an id is set and found in
                        // noSignatureReasons; otherwise the image and reason views keep their
                        // previous state.
                        if (routeJob.CustomerSignature != null && routeJob.CustomerSignature.Length > 0)
                        {
                            customerSignatureLayout.FindViewById<LinearLayout>(Resource.Id.noSignNeededLayout).Visibility = ViewStates.Gone;
                            ImageView image = customerSignatureLayout.FindViewById<ImageView>(Resource.Id.image);
                            image.Visibility = ViewStates.Visible;
                            // BitmapFactory.DecodeByteArray returns null for bytes it cannot
                            // decode, and the image view is then set to a null bitmap.
                            var bmp = BitmapFactory.DecodeByteArray(routeJob.CustomerSignature, 0, routeJob.CustomerSignature.Length);
                            image.SetImageBitmap(bmp);
                            image.ContentDescription = Resources.GetString(PlatformTextResource.CustomerSignature);
                        }
                        else
                        {
                            if (routeJob.CustomerNoSignatureReasonId.HasValue)
                            {
                                // GetId() is compared with a nullable id, so only an equal value
                                // matches; with duplicate ids, the first reason in the list wins.
                                var noSignReason = noSignatureReasons.FirstOrDefault(x => x.GetId() == routeJob.CustomerNoSignatureReasonId);

                                if (noSignReason != null)
                                {
                                    customerSignatureLayout.FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Gone;
                                    customerSignatureLayout.FindViewById<LinearLayout>(Resource.Id.noSignNeededLayout).Visibility = ViewStates.Visible;
                                    customerSignatureLayout.FindViewById<TextView>(Resource.Id.txtNoSignReason).Text = noSignReason.Description;
                                }
                            }
                        }
                    }

                    // The driver block follows the same rules as the customer block, using the
                    // driver signature, the driver reason id and the driver label.
                    if (routeJob.DriverSignatureRequirement != RequirementLevelEnum.Hidden)
                    {
                        driverSignatureLayout.Visibility = ViewStates.Visible;
                        driverSignatureLayout.FindViewById<TextView>(Resource.Id.header).Text = Resources.GetString(PlatformTextResource.DriverLabel);

                        if (routeJob.DriverSignature != null && routeJob.DriverSignature.Length > 0)
                        {
                            driverSignatureLayout.FindViewById<LinearLayout>(Resource.Id.noSignNeededLayout).Visibility = ViewStates.Gone;
                            ImageView image = driverSignatureLayout.FindViewById<ImageView>(Resource.Id.image);
                            image.Visibility = ViewStates.Visible;
                            var bmp = BitmapFactory.DecodeByteArray(routeJob.DriverSignature, 0, routeJob.DriverSignature.Length);
                            image.SetImageBitmap(bmp);
                            image.ContentDescription = Resources.GetString(PlatformTextResource.DriverSignature);
                        }
                        else
                        {
                            if (routeJob.DriverNoSignatureReasonId.HasValue)
                            {
                                var noSignReason = noSignatureReasons.FirstOrDefault(x => x.GetId() == routeJob.DriverNoSignatureReasonId);

                                if (noSignReason != null)
                                {
                                    driverSignatureLayout.FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Gone;
                                    driverSignatureLayout.FindViewById<LinearLayout>(Resource.Id.noSignNeededLayout).Visibility = ViewStates.Visible;
                                    driverSignatureLayout.FindViewById<TextView>(Resource.Id.txtNoSignReason).Text = noSignReason.Description;
                                }
                            }
                        }
                    }

                    // Runs after all fields are filled, so the buttons are disabled once the
                    // content is in place.
                    SetReadOnlyMode();

                }
                // Sits outside the route job check, so the print label is updated even when there
                // is no route job.
                UpdatePrintStatus();
            }
        }

        /// <summary>
        /// Back navigation is accepted from this page without any checks.
        /// </summary>
        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Returns false, so this page reports that there is no valid next step.
        /// </summary>
        public override bool IsNextValid()
        {
            return false;
        }

        /// <summary>
        /// True when the job has no start time, is not actionable, or belongs to a read-only route
        /// group. DataContext and its RouteJob must be non-null here because neither is checked.
        /// </summary>
        public override bool IsReadOnly()
        {
            return !DataContext.RouteJob.StartTime.HasValue || !DataContext.RouteJob.IsActionable || DataContext.RouteJob.IsRouteGroupReadonly;
        }

        /// <summary>
        /// Only disables the print and complete buttons; when the job is editable, their current
        /// state is left unchanged.
        /// </summary>
        protected override void SetReadOnlyMode()
        {
            if (IsReadOnly())
            {
                printButton.Enabled = false;
                completeButton.Enabled = false;
            }
        }

        /// <summary>
        /// Fills the material row for the job types listed in the switch; for any other job type
        /// the row is left untouched. The material is looked up by the disposal's MaterialId when
        /// there is a disposal, otherwise by the route job's MaterialId.
        /// </summary>
        private void SetMaterial(RouteJobEntity routeJob, Disposal disposal)
        {
            var materialInfoLayout = View.FindViewById<LinearLayout>(Resource.Id.materialInfoLayout);

            if (materialInfoLayout != null)
            {
                switch (routeJob.JobType)
                {
                    case JobType.Delivery:
                    case JobType.Collection:
                    case JobType.CollectionDelivery:
                    case JobType.Repair:
                    case JobType.MultiCollect:
                    case JobType.FlexiblePrePricedCombination:
                    case JobType.Waste:
                        var material = disposal != null
                            ? materials.FirstOrDefault(m => m.MaterialId == disposal.MaterialId)
                            : materials.FirstOrDefault(m => m.MaterialId == routeJob.MaterialId);

                        // The row is hidden only when no material matched and the route job has no
                        // material description to fall back on.
                        materialInfoLayout.Visibility = (material == null && string.IsNullOrWhiteSpace(routeJob.MaterialDescription)) ? ViewStates.Gone : ViewStates.Visible;

                        if (material != null)
                        {
                            // A customer material is matched on both material id and customer id;
                            // with several matches, the first one is used.
                            var materialTypeCombination = customerMaterials.FirstOrDefault(x => x.MaterialId == material.MaterialId && x.CustomerId == routeJob.CustomerId);

                            // Only FlexiblePrePricedCombination jobs with a customer material get
                            // the combined text: customer description "A" and material description
                            // "B" give "A - B". All other cases show the material description
                            // alone.
                            View.FindViewById<TextView>(Resource.Id.txtMaterial).Text = (materialTypeCombination != null && routeJob.JobType == JobType.FlexiblePrePricedCombination) ?
                                materialTypeCombination.MaterialDescription + " - " + material.Description : material.Description;
                        }
                        else
                        {
                            View.FindViewById<TextView>(Resource.Id.txtMaterial).Text = routeJob.MaterialDescription;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Sets the job reason text from the reason list, or from the route job's own description
        /// when the id is not found, and then sets the row's visibility by job type.
        /// </summary>
        private void SetJobReason(RouteJobEntity routeJob)
        {
            // The row container is looked up under the id txtJobReason as a LinearLayout; the
            // reason text goes into the separate txtReason view.
            var jobReasonInfoLayout = View.FindViewById<LinearLayout>(Resource.Id.txtJobReason);

            if (jobReasonInfoLayout != null)
            {
                var jobReason = jobReasons.FirstOrDefault(jr => jr.ReasonId == routeJob.JobReasonId);

                if (jobReason != null)
                {
                    View.FindViewById<TextView>(Resource.Id.txtReason).Text = jobReason.Description;
                }
                else
                {
                    View.FindViewById<TextView>(Resource.Id.txtReason).Text = routeJob.JobReasonDescription;
                }
                // Delivery, Collection, CollectionDelivery and Repair jobs show the reason only
                // for container jobs, Installation jobs always show it, and every other type hides
                // it.
                switch (routeJob.JobType)
                {
                    case JobType.Delivery:
                    case JobType.Collection:
                    case JobType.CollectionDelivery:
                    case JobType.Repair:
                        jobReasonInfoLayout.Visibility = routeJob.IsContainerJob.ToVisibility();
                        break;
                    case JobType.Installation:
                        jobReasonInfoLayout.Visibility = ViewStates.Visible;
                        break;
                    default:
                        jobReasonInfoLayout.Visibility = ViewStates.Gone;
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the container view by job type. Refresh calls this only when ContainerWorkItems
        /// has at least one entry, which is what makes the [0] index in the default branch valid.
        /// </summary>
        private void ShowContainerDetails(RouteJobEntity routeJob)
        {
            switch (routeJob.JobType)
            {
                case JobType.Delivery:
                    SetDeliveredContainerDetails(routeJob);
                    // Delivery and Collection details appear in their own blocks, so the general
                    // container section is hidden for these types.
                    View.FindViewById<LinearLayout>(Resource.Id.containerDetailsLayout).Visibility = ViewStates.Gone;
                    break;
                case JobType.Collection:
                    SetRemovedContainerDetails(routeJob);
                    View.FindViewById<LinearLayout>(Resource.Id.containerDetailsLayout).Visibility = ViewStates.Gone;
                    break;
                case JobType.CollectionDelivery:
                    // Removed is filled before delivered; each fills its own block, so both appear
                    // together.
                    SetRemovedContainerDetails(routeJob);
                    SetDeliveredContainerDetails(routeJob);
                    View.FindViewById<LinearLayout>(Resource.Id.containerDetailsLayout).Visibility = ViewStates.Gone;
                    break;
                case JobType.Repair:
                    SetRepairedContainerDetails(routeJob);
                    // parts is replaced only when there are repair parts; otherwise ShowParts is
                    // not called and any earlier parts list stays in the field.
                    if (routeJob.ContainerRepairParts?.Count > 0)
                    {
                        parts = new List<IConsumable>();
                        // Parts with a null Actual count as 0 and are dropped, so three parts with
                        // Actual 2, 0 and null leave a single part.
                        parts.AddRange(routeJob.ContainerRepairParts.Where(p => p.Actual.GetValueOrDefault(0) > 0));
                        ShowParts();
                    }
                    break;
                default:
                    // Other job types show only the container type of the first work item; with no
                    // matching type, the text is left as it was.
                    var containerType = containerTypes.FirstOrDefault(x => x.ContainerTypeId == routeJob.ContainerWorkItems[0].ContainerTypeId);

                    if (containerType != null)
                    {
                        View.FindViewById<TextView>(Resource.Id.txtContainerType).Text = containerType.Description;
                    }

                    break;
            }
        }

        /// <summary>
        /// Rebuilds one row per part in consumableLayout, or hides the part section when parts is
        /// null or empty, for example when every repair part had an Actual of 0.
        /// </summary>
        private void ShowParts()
        {
            var partDetailsLayout = View.FindViewById<LinearLayout>(Resource.Id.partDetailsLayout);
            if (partDetailsLayout != null)
            {
                var consumableLayout = View.FindViewById<LinearLayout>(Resource.Id.consumableLayout);
                if (consumableLayout != null && parts?.Count > 0)
                {
                    partDetailsLayout.Visibility = ViewStates.Visible;
                    // Old rows are removed first so repeated refreshes do not add the same parts
                    // again.
                    consumableLayout.RemoveAllViews();

                    var layoutParams = new LinearLayout.LayoutParams(
                            ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent);
                    foreach (var consumable in parts)
                    {
                        var consumableItemOuterLayout = new LinearLayout(Context);
                        consumableItemOuterLayout.LayoutParameters = layoutParams;
                        var consumableDescriptionLbl = new TextView(Context);
                        consumableDescriptionLbl.Text = consumable.Description;
                        // Width 0 with weight 1 on both text views splits each row into two equal
                        // columns, description and quantity.
                        consumableDescriptionLbl.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                        consumableDescriptionLbl.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                        consumableItemOuterLayout.AddView(consumableDescriptionLbl);
                        var consumableQtyTxt = new TextView(Context);
                        // Parts kept by ShowContainerDetails always have an Actual value, so the
                        // "0" fallback applies only to lists built some other way.
                        consumableQtyTxt.Text = consumable.Actual.HasValue ? consumable.Actual.ToString() : "0";
                        consumableQtyTxt.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                        consumableItemOuterLayout.AddView(consumableQtyTxt);
                        consumableLayout.AddView(consumableItemOuterLayout);
                    }
                }
                else
                {
                    partDetailsLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Fills the delivered block from the route job's Delivery work item. The block stays as it
        /// was when the layout or the work item is missing, and each child view is set only if it
        /// exists.
        /// </summary>
        private void SetDeliveredContainerDetails(RouteJobEntity routeJob)
        {
            var containerWork = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Delivery);
            var delivered = View.FindViewById<LinearLayout>(Resource.Id.deliveredLayout);

            if (delivered != null && containerWork != null)
            {
                delivered.Visibility = ViewStates.Visible;
                // Child views are looked up inside the delivered block because the removed block
                // uses the same ids, and a page-wide lookup could return the other block's view.
                var deliveredType = delivered.FindViewById<LinearLayout>(Resource.Id.layoutContainerType);

                // The container type row is shown only when the work item has a description.
                if (deliveredType != null && containerWork.Description != null)
                {
                    deliveredType.Visibility = ViewStates.Visible;
                    var containerTypeText = deliveredType.FindViewById<TextView>(Resource.Id.txtContainerType1);

                    if (containerTypeText != null)
                    {
                        containerTypeText.Text = containerWork.Description;
                    }
                }

                var detailLabel = delivered.FindViewById<TextView>(Resource.Id.workDescriptionLabel);

                if (detailLabel != null)
                {
                    detailLabel.Text = Resources.GetString(PlatformTextResource.Delivered);
                }

                var tag = delivered.FindViewById<TextView>(Resource.Id.textViewTag);

                if (tag != null)
                {
                    tag.Text = containerWork.Tag;
                }

                var serialNumber = delivered.FindViewById<TextView>(Resource.Id.textViewDeliverySerialNumber);

                if (serialNumber != null)
                {
                    serialNumber.Text = containerWork.SerialNumber;
                }

                var notes = delivered.FindViewById<TextView>(Resource.Id.textViewNotes);

                if (notes != null)
                {
                    notes.Text = containerWork.Notes;
                }
            }
        }

        /// <summary>
        /// Fills the removed block from the Collection work item in the same way as the delivered
        /// block, and adds the storage location.
        /// </summary>
        private void SetRemovedContainerDetails(RouteJobEntity routeJob)
        {
            var containerWork = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Collection);
            var removed = View.FindViewById<LinearLayout>(Resource.Id.removedLayout);

            if (removed != null && containerWork != null)
            {
                removed.Visibility = ViewStates.Visible;
                var removedType = removed.FindViewById<LinearLayout>(Resource.Id.layoutContainerType);

                if (removedType != null && containerWork.Description != null)
                {
                    removedType.Visibility = ViewStates.Visible;
                    var containerTypeText = removedType.FindViewById<TextView>(Resource.Id.txtContainerType1);

                    if (containerTypeText != null)
                    {
                        containerTypeText.Text = containerWork.Description;
                    }
                }

                var detailLabel = removed.FindViewById<TextView>(Resource.Id.workDescriptionLabel);

                if (detailLabel != null)
                {
                    detailLabel.Text = Resources.GetString(PlatformTextResource.Removed);
                }

                var tag = removed.FindViewById<TextView>(Resource.Id.textViewTag);

                if (tag != null)
                {
                    tag.Text = containerWork.Tag;
                }

                var serialNumber = removed.FindViewById<TextView>(Resource.Id.textViewDeliverySerialNumber);

                if (serialNumber != null)
                {
                    serialNumber.Text = containerWork.SerialNumber;
                }

                // The storage header and text are shown only when both views exist and
                // InventoryStoreId has a value above zero; a store id of 0 or null leaves them as
                // they were.
                var storageHeader = removed.FindViewById<LinearLayout>(Resource.Id.textViewStorageHeader);
                var storage = removed.FindViewById<TextView>(Resource.Id.textViewStorage);

                if (storageHeader != null && storage != null)
                {
                    if (routeJob.InventoryStoreId.HasValue)
                    {
                        if (routeJob.InventoryStoreId.Value > 0)
                        {
                            storageHeader.Visibility = ViewStates.Visible;
                            storage.Text = routeJob.InventoryStoreDescription;
                        }
                    }
                }

                var notes = removed.FindViewById<TextView>(Resource.Id.textViewNotes);

                if (notes != null)
                {
                    notes.Text = containerWork.Notes;
                }
            }
        }

        /// <summary>
        /// Fills the repaired block from the Repair work item, shows the warranty row, and sets the
        /// general container type text from the first work item.
        /// </summary>
        private void SetRepairedContainerDetails(RouteJobEntity routeJob)
        {
            var containerWork = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Repair);

            var repaired = View.FindViewById<LinearLayout>(Resource.Id.repairedLayout);

            if (repaired != null && containerWork != null)
            {
                repaired.Visibility = ViewStates.Visible;
                var detailLabel = repaired.FindViewById<TextView>(Resource.Id.workDescriptionLabel);

                if (detailLabel != null)
                {
                    detailLabel.Text = Resources.GetString(PlatformTextResource.Repaired);
                }

                var tag = repaired.FindViewById<TextView>(Resource.Id.textViewTag);

                if (tag != null)
                {
                    tag.Text = containerWork.Tag;
                }

                var serialNumber = repaired.FindViewById<TextView>(Resource.Id.textViewDeliverySerialNumber);

                if (serialNumber != null)
                {
                    serialNumber.Text = containerWork.SerialNumber;
                }

                var warrantyLayout = repaired.FindViewById<LinearLayout>(Resource.Id.warrantyLayout);
                var warrantyCheckBox = repaired.FindViewById<CheckBox>(Resource.Id.warrantyCheckBox);

                if (warrantyLayout != null)
                {
                    warrantyLayout.Visibility = ViewStates.Visible;
                }

                // The checkbox is set only when IsInWarranty has a value; with null it keeps its
                // previous state.
                if (warrantyCheckBox != null)
                {
                    if (containerWork.IsInWarranty.HasValue)
                    {
                        warrantyCheckBox.Checked = containerWork.IsInWarranty.Value;
                    }
                }

                var notes = repaired.FindViewById<TextView>(Resource.Id.textViewNotes);

                if (notes != null)
                {
                    notes.Text = containerWork.Notes;
                }

                // Unlike the default branch of ShowContainerDetails, this guards the [0] index
                // itself with a count check.
                if (routeJob.ContainerWorkItems?.Count > 0)
                {
                    var containerType = containerTypes.FirstOrDefault(x => x.ContainerTypeId == routeJob.ContainerWorkItems[0].ContainerTypeId);

                    if (containerType != null)
                    {
                        View.FindViewById<TextView>(Resource.Id.txtContainerType).Text = containerType.Description;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Installation summary in three parts: charges through ChargeBreakdownGrid, a
        /// row per actual consumable, and payments with totals. Each part is shown or hidden on its
        /// own, depending on its data and whether its layout exists.
        /// </summary>
        private void SetInstallationJobDetails(RouteJobEntity routeJob)
        {
            var installationDetailsSummarySection = View.FindViewById<LinearLayout>(Resource.Id.InstallationJobDetailsSummarySectionLayout);

            if (installationDetailsSummarySection != null)
            {
                installationDetailsSummarySection.Visibility = ViewStates.Visible;

                var chargesLayout = View.FindViewById<LinearLayout>(Resource.Id.chargesLayout);

                if (chargesLayout != null)
                {
                    // Charges are shown when either the breakdowns or the actual charges are
                    // non-empty; null collections count as empty.
                    if (routeJob.ChargeBreakdowns?.Count > 0 || routeJob.ActualCharges?.Count > 0)
                    {
                        chargesLayout.Visibility = ViewStates.Visible;
                        var actualChargesLayout = chargesLayout.FindViewById<LinearLayout>(Resource.Id.actualChargesLayout);

                        if (actualChargesLayout != null)
                        {
                            // Rendering the charge grid is handed to ChargeBreakdownGrid, which is
                            // given this page and the route job.
                            ChargeBreakdownGrid grid = new ChargeBreakdownGrid(this);
                            grid.AddGridToContainer(actualChargesLayout, routeJob);
                        }
                    }
                    else
                    {
                        chargesLayout.Visibility = ViewStates.Gone;
                    }
                }

                var actualConsumablesLayout = View.FindViewById<LinearLayout>(Resource.Id.actualConsumablesLayout);

                if (actualConsumablesLayout != null)
                {
                    if (routeJob.ActualConsumables.Any())
                    {
                        actualConsumablesLayout.Visibility = ViewStates.Visible;

                        var consumableLayout = actualConsumablesLayout.FindViewById<LinearLayout>(Resource.Id.consumableLayout);

                        if (consumableLayout != null)
                        {
                            // Rows are cleared before rebuilding so a refresh does not duplicate
                            // consumables.
                            consumableLayout.RemoveAllViews();

                            var layoutParams = new LinearLayout.LayoutParams(
                                     ViewGroup.LayoutParams.MatchParent,
                                     ViewGroup.LayoutParams.WrapContent);

                            foreach (var consumable in routeJob.ActualConsumables)
                            {
                                var consumableItemOuterLayout = new LinearLayout(Context);
                                consumableItemOuterLayout.LayoutParameters = layoutParams;

                                var consumableDescriptionLbl = new TextView(Context);
                                consumableDescriptionLbl.Text = consumable.Name;
                                consumableDescriptionLbl.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                consumableDescriptionLbl.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                                consumableItemOuterLayout.AddView(consumableDescriptionLbl);

                                var consumableQtyTxt = new TextView(Context);
                                // A consumable with no actual quantity is shown as "0".
                                consumableQtyTxt.Text = consumable.ActualQuantity.HasValue ? consumable.ActualQuantity.Value.ToString() : "0";
                                consumableQtyTxt.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                consumableQtyTxt.Gravity = GravityFlags.End;
                                consumableItemOuterLayout.AddView(consumableQtyTxt);

                                consumableLayout.AddView(consumableItemOuterLayout);
                            }
                        }
                    }
                    else
                    {
                        actualConsumablesLayout.Visibility = ViewStates.Gone;
                    }
                }

                var actualPaymentsLayout = View.FindViewById<LinearLayout>(Resource.Id.actualPaymentsLayout);
                var totalAmountLayout = View.FindViewById<LinearLayout>(Resource.Id.totalAmountLayout);

                if (actualPaymentsLayout != null && totalAmountLayout != null)
                {
                    // Payments and totals appear only when there is at least one payment and
                    // payment input is allowed for the job; otherwise both layouts are hidden.
                    if (routeJob.Payments.Any() && routeJob.AllowPaymentInput)
                    {
                        actualPaymentsLayout.Visibility = ViewStates.Visible;
                        totalAmountLayout.Visibility = ViewStates.Visible;

                        var actualPaymentsDetailLayout = actualPaymentsLayout.FindViewById<LinearLayout>(Resource.Id.actualPaymentsDetailLayout);

                        if (actualPaymentsDetailLayout != null)
                        {
                            actualPaymentsDetailLayout.RemoveAllViews();

                            var layoutParams = new LinearLayout.LayoutParams(
                                     ViewGroup.LayoutParams.MatchParent,
                                     ViewGroup.LayoutParams.WrapContent);

                            foreach (var payment in routeJob.Payments)
                            {
                                var paymentItemOuterLayout = new LinearLayout(Context);
                                paymentItemOuterLayout.LayoutParameters = layoutParams;

                                var detailsLabel = new TextView(Context);
                                // The payment type is shown through its ToString, followed by the
                                // details centred and the amount right-aligned, in three equal
                                // columns.
                                detailsLabel.Text = payment.Type.ToString();
                                detailsLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                detailsLabel.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                                paymentItemOuterLayout.AddView(detailsLabel);

                                var paymentDetailsView = new TextView(Context);
                                paymentDetailsView.Text = payment.Details;
                                paymentDetailsView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                paymentDetailsView.Gravity = GravityFlags.Center;
                                paymentItemOuterLayout.AddView(paymentDetailsView);

                                var paymentAmountView = new TextView(Context);
                                // FormatWithCurrency is inherited from the base page and is used
                                // for every amount in this section.
                                paymentAmountView.Text = FormatWithCurrency(payment.Amount);
                                paymentAmountView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                paymentAmountView.Gravity = GravityFlags.End;
                                paymentItemOuterLayout.AddView(paymentAmountView);

                                actualPaymentsDetailLayout.AddView(paymentItemOuterLayout);
                            }
                        }

                        var totalAmountTextView = totalAmountLayout.FindViewById<TextView>(Resource.Id.textViewTotalAmount);

                        if (totalAmountTextView != null)
                        {
                            totalAmountTextView.Text = FormatWithCurrency(routeJob.TotalReceivedAmount);
                        }

                        var totalChargeTextView = totalAmountLayout.FindViewById<TextView>(Resource.Id.textViewTotalCharge);

                        if (totalChargeTextView != null)
                        {
                            totalChargeTextView.Text = FormatWithCurrency(routeJob.TotalChargeAmount);
                        }

                        // Change due is received minus charged: a charge of 30 with 50 received
                        // gives 20, and with 25 received gives -5.
                        var totalChangeDue = (-routeJob.TotalChargeAmount) + routeJob.TotalReceivedAmount;
                        var totalChangeDueTextView = totalAmountLayout.FindViewById<TextView>(Resource.Id.textViewChangeDue);

                        if (totalChangeDueTextView != null)
                        {
                            totalChangeDueTextView.Text = FormatWithCurrency(totalChangeDue);
                            // A negative change due, meaning less was received than charged, is
                            // shown in red; zero or more is shown in black.
                            if (totalChangeDue < 0)
                            {
                                totalChangeDueTextView.SetTextColor(global::Android.Graphics.Color.Red);
                            }
                            else
                            {
                                totalChangeDueTextView.SetTextColor(global::Android.Graphics.Color.Black);
                            }
                        }
                    }
                    else
                    {
                        actualPaymentsLayout.Visibility = ViewStates.Gone;
                        totalAmountLayout.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /// <summary>
        /// Lists expected scanned items whose quantity is above zero in a table with a bold header
        /// row and columns for description, quantity and weight. When no item qualifies, the
        /// section's visibility is left as it was.
        /// </summary>
        private void SetScannedItemSummary(RouteJobEntity routeJob)
        {
            var items = routeJob.ExpectedScannedItems.Where(x => x.Quantity > 0).ToList();
            if (items.Any())
            {
                var section = View.FindViewById<LinearLayout>(Resource.Id.ScannedItemSummarySectionLayout);
                if (section != null)
                {
                    section.Visibility = ViewStates.Visible;

                    // itemTypesSummarySection is looked up page-wide, while the rows container
                    // below is looked up inside the scanned-item section.
                    var layout = View.FindViewById<LinearLayout>(Resource.Id.itemTypesSummarySection);
                    if (layout != null)
                    {
                        layout.Visibility = ViewStates.Visible;
                        var itemsLayout = section.FindViewById<LinearLayout>(Resource.Id.summaryItems);
                        // Rows are cleared first, so each refresh rebuilds the header and all item
                        // rows.
                        itemsLayout.RemoveAllViews();

                        var layoutParams = new LinearLayout.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.WrapContent);

                        var outerLayout = new LinearLayout(Context);
                        outerLayout.LayoutParameters = layoutParams;

                        var headerDescriptionLabel = new TextView(Context);
                        headerDescriptionLabel.Text = Resources.GetString(PlatformTextResource.ScannedItem);
                        headerDescriptionLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                        headerDescriptionLabel.SetTypeface(null, TypefaceStyle.Bold);
                        outerLayout.AddView(headerDescriptionLabel);

                        var headerExpectedLabel = new TextView(Context);
                        headerExpectedLabel.Text = Resources.GetString(PlatformTextResource.Quantity);
                        headerExpectedLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                        headerExpectedLabel.SetTypeface(null, TypefaceStyle.Bold);
                        outerLayout.AddView(headerExpectedLabel);

                        var headerWeightLabel = new TextView(Context);
                        headerWeightLabel.Text = Resources.GetString(PlatformTextResource.Weight);
                        headerWeightLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                        headerWeightLabel.SetTypeface(null, TypefaceStyle.Bold);
                        outerLayout.AddView(headerWeightLabel);

                        itemsLayout.AddView(outerLayout);

                        foreach (var item in items)
                        {
                            var innerLayout = new LinearLayout(Context);
                            innerLayout.LayoutParameters = layoutParams;

                            var descriptionLabel = new TextView(Context);
                            descriptionLabel.Text = item.Description;
                            descriptionLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            descriptionLabel.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                            innerLayout.AddView(descriptionLabel);

                            var expectedLabel = new TextView(Context);
                            expectedLabel.Text = item.Quantity.ToString();
                            expectedLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            expectedLabel.Gravity = GravityFlags.End;
                            innerLayout.AddView(expectedLabel);

                            var weightLabel = new TextView(Context);
                            // Weight is shown with one decimal place, so 5 becomes "5.0" and 2.34
                            // becomes "2.3".
                            weightLabel.Text = item.Weight.ToString("0.0");
                            weightLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            weightLabel.Gravity = GravityFlags.End;
                            innerLayout.AddView(weightLabel);

                            itemsLayout.AddView(innerLayout);
                        }
                    }
                }
                else
                {
                    section.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Shows the FlexiblePrePricedCombination summary with one row per actual container type
        /// and material combination, or hides the list when there are none.
        /// </summary>
        private void SetFlexiblePrePricedCombinationDetails(RouteJobEntity routeJob)
        {
            var flexiblePrePricedCombinationSummary = View.FindViewById<LinearLayout>(Resource.Id.FlexiblePrePricedCombinationSummaryLayout);

            if (flexiblePrePricedCombinationSummary != null)
            {
                flexiblePrePricedCombinationSummary.Visibility = ViewStates.Visible;

                var actualContainerTypeMaterialCombinationsLayout = View.FindViewById<LinearLayout>(Resource.Id.actualContainerTypeMaterialCombinationsLayout);

                if (actualContainerTypeMaterialCombinationsLayout != null)
                {
                    if (routeJob.ActualContainerTypeMaterialCombinations.Any())
                    {
                        actualContainerTypeMaterialCombinationsLayout.Visibility = ViewStates.Visible;

                        var actualContainerTypeMaterialCombinations = flexiblePrePricedCombinationSummary.FindViewById<LinearLayout>(Resource.Id.actualContainerTypeMaterialCombinations);

                        // Existing rows are removed so a refresh does not duplicate combinations.
                        actualContainerTypeMaterialCombinations.RemoveAllViews();

                        var layoutParams = new LinearLayout.LayoutParams(
                                ViewGroup.LayoutParams.MatchParent,
                                ViewGroup.LayoutParams.WrapContent);

                        foreach (var actualContainerTypeMaterialCombination in routeJob.ActualContainerTypeMaterialCombinations)
                        {
                            var actualContainerTypeMaterialCombinationOuterLayout = new LinearLayout(Context);
                            actualContainerTypeMaterialCombinationOuterLayout.LayoutParameters = layoutParams;

                            var containerTypeLbl = new TextView(Context);
                            containerTypeLbl.Text = actualContainerTypeMaterialCombination.ContainerTypeDescription;
                            containerTypeLbl.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            containerTypeLbl.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                            actualContainerTypeMaterialCombinationOuterLayout.AddView(containerTypeLbl);

                            var materialTxt = new TextView(Context);
                            materialTxt.Text = actualContainerTypeMaterialCombination.MaterialDescription;
                            materialTxt.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            materialTxt.Gravity = GravityFlags.Center;
                            materialTxt.SetTextAppearance(Context, Resource.Style.CheckboxTextAppearance);
                            actualContainerTypeMaterialCombinationOuterLayout.AddView(materialTxt);

                            var quantityTxt = new TextView(Context);
                            // A combination with no actual quantity is shown as "0".
                            quantityTxt.Text = actualContainerTypeMaterialCombination.ActualQuantity.HasValue
                                ? actualContainerTypeMaterialCombination.ActualQuantity.Value.ToString()
                                : "0";
                            quantityTxt.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                            quantityTxt.Gravity = GravityFlags.End;
                            actualContainerTypeMaterialCombinationOuterLayout.AddView(quantityTxt);

                            actualContainerTypeMaterialCombinations.AddView(actualContainerTypeMaterialCombinationOuterLayout);
                        }
                    }
                    else
                    {
                        actualContainerTypeMaterialCombinationsLayout.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the print button label to Reprint when the docket has been printed, and to Print
        /// otherwise, including when there is no route job. The work is posted through
        /// RunOnUiThread, so nothing happens if the page has no activity.
        /// </summary>
        private void UpdatePrintStatus()
        {
            Activity?.RunOnUiThread(() =>
            {
                if (printButton != null)
                {
                    if (DataContext?.RouteJob != null && DataContext.RouteJob.IsDocketPrinted)
                    {
                        printButton.Text = Resources.GetString(PlatformTextResource.Reprint);
                    }
                    else
                    {
                        printButton.Text = Resources.GetString(PlatformTextResource.Print);
                    }
                }
            });
        }
        /// <summary>
        /// Leaving this page forward needs no extra work.
        /// </summary>
        public override void DoPageNextSpecificOperations()
        {

        }

        /// <summary>
        /// Leaving this page backward needs no extra work.
        /// </summary>
        public override void DoPageBackSpecificOperations()
        {

        }
    }
}
