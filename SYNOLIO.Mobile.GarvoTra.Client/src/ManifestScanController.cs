using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Controller for the manifest scan labelView.
    /// This controller handles the logic for scanning manifest barcodes and managing their storage,
    /// including profile selection and container management for site manifests.
    /// </summary>
    public class ManifestScanController : GarvoTraBaseController<IManifestScanView>
    {
        /// <summary>
        /// Holds the barcode across deactivation so the text entered in the view survives
        /// navigation away and back; it is seeded from ManifestLabel on initialisation.
        /// </summary>
        private string _barcode;
        /// <summary>
        /// Set only by a scan event, not by typing, so PerformSave can tell a scanned barcode from
        /// one keyed in by hand.
        /// </summary>
        private string _lastScannedBarcode;
        private List<CustomerSiteManifestMaterialProfileEntity> _profiles = new List<CustomerSiteManifestMaterialProfileEntity>();
        private CustomerSiteManifestMaterialProfileEntity _selectedProfile;

        /// <summary>
        /// Initializes a new instance of the ManifestScanController.
        /// </summary>
        /// <param name="broadcastController">The broadcast controller for message handling.</param>
        /// <param name="toaster">The toaster notification service.</param>
        public ManifestScanController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// Gets or sets the customer site manifest material profile.
        /// This determines which labels will be available for scanning.
        /// </summary>
        public CustomerSiteManifestMaterialProfileEntity CustomerSiteManifestMaterialProfile { get; set; }

        /// <summary>
        /// Gets the job entity that the manifest label will be saved under.
        /// This determines which materials are valid and where labels are stored.
        /// </summary>
        public JobEntity Job { get; set; }

        /// <summary>
        /// Gets or sets the manifest label that was scanned.
        /// </summary>
        public ManifestLabelEntity ManifestLabel { get; set; }

        /// <summary>
        /// Attaches the labelView to this controller and registers all event handlers.
        /// </summary>
        /// <param name="viewType">The type of labelView to attach.</param>
        public override void AttachView(IManifestScanView viewType)
        {
            // += appends to any handler already on the view, so attaching twice
            // would run each handler twice.
            View.Cancel += OnCancel;
            View.BarcodeScanned += OnBarcodeScanned;
            View.SaveAndClose += OnSaveAndClose;
            View.SaveAndReset += OnSaveAndReset;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            // The profile list is replaced inside the broadcast callback, so the next line only
            // sees the new list if that callback has already run; otherwise the previous list is
            // shown.
            LoadManifestProfiles();
            View.SetMaterialProfiles(_profiles);
            // The selection is restored after the list is set so the view can find the profile
            // among the items it holds.
            if (_selectedProfile is not null)
            {
                View.SetMaterialProfile(_selectedProfile);
            }

            if (!string.IsNullOrEmpty(_barcode))
            {
                View.SetBarcode(_barcode);
            }
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            // The selected profile is handed back to the caller as the close result, which can be
            // null if none was chosen.
            CloseResult = _selectedProfile;
            base.OnClosed(sender, e);
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);
            // View state is captured on deactivation so OnActivated can restore it; these fields
            // are what carry it between the two.
            _selectedProfile = View.GetMaterialProfile();
            _barcode = View.GetBarcode();
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            // Editing an existing label pre-fills its barcode; a null label leaves the field empty
            // for a new scan.
            if (ManifestLabel is not null)
            {
                _barcode = ManifestLabel.LabelId;
            }

            if (CustomerSiteManifestMaterialProfile is not null)
            {
                _selectedProfile = CustomerSiteManifestMaterialProfile;
            }
        }

        /// <summary>
        /// Handles the offline scenario where a scanned label could not be found.
        /// Prompts the user to confirm if they want to save the label anyway, as it may have been scanned when offline.
        /// </summary>
        /// <param name="barcode">The barcode that was scanned.</param>
        /// <param name="profile">The selected manifest profile.</param>
        /// <param name="closeAfterSave">Whether to close the labelView after saving.</param>
        private void HandleMissingScannedLabel(string barcode, CustomerSiteManifestMaterialProfileEntity profile, bool closeAfterSave)
        {
            string message = string.Format(strings.ManifestLabelNotFoundSaveAnyway, barcode);
            // Nothing is saved unless the user picks the positive choice; any other choice leaves
            // the barcode in the view untouched.
            Broadcast(new ShowChoiceDialogMessage(this, strings.Warning, message, false, (DialogChoice choice) =>
            {
                if (choice == DialogChoice.Positive)
                {
                    // User confirmed - save the label optimistically
                    ManifestLabelEntity manifestLabelEntity = new ManifestLabelEntity { LabelId = barcode };
                    SaveLabelEntity(manifestLabelEntity, profile);

                    View.ShowSaveSuccess(barcode);

                    if (closeAfterSave)
                    {
                        Close();
                    }
                    else
                    {
                        View.SetBarcode(string.Empty);
                    }
                }
            }, true));
        }

        private void LoadManifestProfiles()
        {
            Broadcast(new GetAllEntitiesMessage<CustomerSiteManifestMaterialProfileEntity>(true, (profiles) =>
            {
                List<CustomerSiteManifestMaterialProfileEntity> customerSiteManifests = new List<CustomerSiteManifestMaterialProfileEntity>();

                // Filter profiles for the specific customer site
                customerSiteManifests.AddRange(profiles.Where(x => x.CustomerSiteId == Job.CustomerSiteId));

                _profiles = customerSiteManifests;
            }));
        }

        private void OnBarcodeScanned()
        {
            _barcode = View.GetBarcode();
            _lastScannedBarcode = _barcode;
        }

        private void OnCancel()
        {
            Close();
        }

        private void OnSaveAndClose()
        {
            PerformSave(closeAfterSave: true);
        }

        private void OnSaveAndReset()
        {
            PerformSave(closeAfterSave: false);
        }

        /// <summary>
        /// Performs the save operation for a manifest label.
        /// </summary>
        /// <param name="closeAfterSave">If true, closes the labelView after saving; otherwise resets for the next scan.</param>
        private void PerformSave(bool closeAfterSave)
        {
            // Trim runs before the empty check, so a barcode of only spaces is rejected as
            // missing.
            string barcode = View.GetBarcode().Trim();
            // The profile is not checked for null here; SaveLabelEntity copies its fields only
            // when one is selected.
            CustomerSiteManifestMaterialProfileEntity profile = View.GetMaterialProfile();

            if (string.IsNullOrEmpty(barcode))
            {
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.ManifestLabelNoBarcode));
                return;
            }

            Broadcast(new GetAllEntitiesMessage<ManifestLabelEntity>(true, (labels) =>
            {
                // Matching ignores case, so "ab12" and "AB12" are the same label; if several
                // match, the first one wins.
                ManifestLabelEntity matchedLabel = labels.FirstOrDefault(x => x.LabelId.Equals(barcode, StringComparison.OrdinalIgnoreCase));

                // Label exists locally and belongs to the current site
                if (matchedLabel is not null && matchedLabel.CustomerSiteId == Job.CustomerSiteId)
                {
                    SaveLabelEntity(matchedLabel, profile);

                    View.ShowSaveSuccess(matchedLabel.LabelId);

                    if (closeAfterSave)
                    {
                        Close();
                    }
                    else
                    {
                        // Clearing the barcode readies the view for the next scan while the
                        // controller stays open.
                        View.SetBarcode(string.Empty);
                    }

                    return;
                }

                // Label exists locally but belongs to a different site
                if (matchedLabel is not null && matchedLabel.CustomerSiteId != Job.CustomerSiteId)
                {
                    string siteMessage = string.Format(strings.ManifestLabelNotSite, matchedLabel.SiteName);
                    Broadcast(new ShowMessageDialogMessage(this, strings.Error, siteMessage));
                    return;
                }

                // Offline scenario: last scanned barcode matches the current barcode in the labelView
                // This means the label could not be found, possibly because it was scanned while offline
                if (_lastScannedBarcode == barcode)
                {
                    HandleMissingScannedLabel(barcode, profile, closeAfterSave);
                    return;
                }

                // Label does not exist and no recent scan history - truly not found
                string notFoundMessage = string.Format(strings.ManifestLabelNotFound, barcode);
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, notFoundMessage));

            }));
        }

        private void SaveLabelEntity(ManifestLabelEntity label, CustomerSiteManifestMaterialProfileEntity profile)
        {
            // The scan time uses local time, unlike the lift events, which use UTC.
            label.ScannedDate = DateTime.Now;
            label.JobId = Job.JobId;
            label.CustomerSiteId = Job.CustomerSiteId;
            label.SiteName = Job.SiteName;
            // The profile's values are copied onto the label, so a later edit to the profile does
            // not change labels already saved.
            if (profile is not null)
            {
                label.ManifestMaterialProfile = profile.Description;
                label.ManifestMaterialProfileId = profile.ManifestMaterialProfileId;
                label.ContainerType = profile.ContainerType;
                label.ContainerTypeId = profile.ContainerTypeId;
                label.Material = profile.Material;
                label.MaterialId = profile.MaterialId;
            }

            Broadcast(new SaveEntityMessage<ManifestLabelEntity>(label));
        }
    }
}
