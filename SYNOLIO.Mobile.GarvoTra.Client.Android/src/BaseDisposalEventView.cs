/*
 * Drives an Android screen for recording a disposal trip: picking a disposal site and material,
 * entering weights, volume or quantity, ticket and reference numbers, and capturing a signature or
 * photos. Each edit is written straight into the DisposalTripEntity held in TimedEvent, and public
 * Action callbacks such as FormUpdated, SiteSelected and UnitOfMeasureSelected report it to an
 * outside controller. That controller pushes state back through the public Set, Show, Hide and
 * Refresh methods. SetDisposalTrip must supply the trip before fields are edited, because the text
 * handlers dereference disposalTrip directly. The hasChanged flag decides whether leaving the
 * screen asks to save or discard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Weighing;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using System.Globalization;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client.Android.Widgets.Image;
using Android.Views.InputMethods;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Adapter;
using AndroidX.ViewPager.Widget;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using AndroidX.Activity;
using AlertDialog = Android.App.AlertDialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Abstract screen base: subclasses supply ResourceIds for the header, title, leave-dialog
    /// texts and internal-site warning. It also implements the context interfaces of the EBA
    /// disposal dialog and the site-and-material dialog, and OnItemSelected receives the site,
    /// material and waste flow number chosen in the latter.
    /// </summary>
    public abstract class BaseDisposalEventView : TimedEventsViewBase, EBADisposalEventDialog.IEBADisposalEventDialogContext, SelectSiteAndMaterialDialog.ISelectSiteAndMaterialDialogContext
    {
        public CollectionRouteEntity Route { get; set; }

        public bool IsRouteJobEBAEnabled { get; set; }

        public JobType JobType { get; set; }

        public bool IsRouteJobDisposal { get; set; }

        public bool IsRouteJobTransfer { get; set; }

        public bool IsRouteDisposal { get; set; }

        public bool IsScheduleJobDisposal { get; set; }

        /// <summary>
        /// Passed on as the lock flag when SetDisposalSites calls SetDisposalMaterials.
        /// </summary>
        public bool? IsDisposalMaterialLocked { get; set; }
        /// <summary>
        /// Set by SetDisposalSites to whether any priced material is also offered at the trip's
        /// site; it is only written on the priced-material path.
        /// </summary>
        public bool IsPricedMaterial { get; set; }

        /// <summary>
        /// Invoked when the waste-flow documents menu item is chosen; nothing happens if it is
        /// unset.
        /// </summary>
        public Action DocumentAction { get; set; }
        /// <summary>
        /// Consulted by SetDisposalSites to narrow the material list to priced materials that the
        /// selected site also offers.
        /// </summary>
        public List<MaterialEntity> PricedMaterials { get; set; }

        /// <summary>
        /// Kept as one readonly instance that SetNoSignatureReasons clears and refills. Spinner
        /// positions index into it in the ItemSelected handler, and RefreshNoSignatureReasons hands
        /// it to the adapter when that adapter is first created.
        /// </summary>
        readonly List<ReasonEntity> noSignatureReasons = new List<ReasonEntity>();
        /// <summary>
        /// Set by edits to weights, quantity, volume, ticket number, external reference and by a
        /// site choice in OnItemSelected; DoBack reads it to decide between a save-or-discard
        /// prompt and a direct Cancel.
        /// </summary>
        bool hasChanged;

        bool isExternalReferenceNoEnabled;

        /// <summary>
        /// Last photo passed to SetPhoto; RefreshPhoto decodes it into the single photo view and
        /// RemovePhoto clears it.
        /// </summary>
        byte[] photoBytes;
        /// <summary>
        /// All units supplied by SetDisposalUOMs; filteredUOMs holds the subset for the checked tab
        /// in exactly the order shown in the spinner, so a spinner position is a direct index into
        /// it.
        /// </summary>
        List<UnitOfMeasurement> uoms;
        List<UnitOfMeasurement> filteredUOMs;
        /// <summary>
        /// Two candidate site lists: WasteFlowSites is preferred by DisposalSites whenever it is
        /// non-empty, otherwise sites is used.
        /// </summary>
        List<DisposalSupplierSiteEntity> sites;
        List<DisposalSupplierSiteEntity> WasteFlowSites;
        /// <summary>
        /// Deduplicated list from the last SetDisposalMaterials call; never null after that call.
        /// </summary>
        IList<MaterialEntity> materials;

        /// <summary>
        /// These view properties call FindViewById on every access, so they return null until the
        /// content view is set and whenever the layout lacks the id; most callers check for null
        /// first.
        /// </summary>
        Spinner uomSpinner { get { return FindViewById<Spinner>(Resource.Id.disposal_quantity_spinner); } }
        TextView SiteText { get { return FindViewById<TextView>(Resource.Id.disposal_recyclingfacility); } }
        protected LinearLayout DisposalSiteLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposalSiteSelectionLayout); } }
        protected LinearLayout CustomerSiteLayout { get { return FindViewById<LinearLayout>(Resource.Id.customerSiteSelectionLayout); } }
        EditText materialText { get { return FindViewById<EditText>(Resource.Id.disposal_materialtextview); } }
        ImageButton searchButton { get { return FindViewById<ImageButton>(Resource.Id.disposal_searchbutton); } }
        LinearLayout signatureLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_signaturelayout); } }
        LinearLayout photoLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_photolayout); } }
        EditText ticketNumber { get { return FindViewById<EditText>(Resource.Id.disposal_ticketnumbertextview); } }
        EditText externalReferenceNumber { get { return FindViewById<EditText>(Resource.Id.disposal_external_reference_number_text_view); } }
        View externalReferenceNumberContainer { get { return FindViewById<View>(Resource.Id.disposal_external_reference_number_container); } }
        EditText weightPicker { get { return FindViewById<EditText>(Resource.Id.disposal_grossweighttextview); } }
        EditText tarePicker { get { return FindViewById<EditText>(Resource.Id.disposal_tareweighttextview); } }
        EditText netPicker { get { return FindViewById<EditText>(Resource.Id.disposal_netweighttextview); } }
        TextView collected { get { return FindViewById<TextView>(Resource.Id.disposal_collectedvaluetextview); } }
        TextView grossWeightUOM { get { return FindViewById<TextView>(Resource.Id.disposal_grossweightlabeltextview); } }
        TextView tareWeightUOM { get { return FindViewById<TextView>(Resource.Id.disposal_tareweightlabeltextview); } }
        TextView netWeightUOM { get { return FindViewById<TextView>(Resource.Id.disposal_netweightlabeltextview); } }
        TextView collectedUOM { get { return FindViewById<TextView>(Resource.Id.disposal_collectedunittextview); } }
        TextView volumeUOM { get { return FindViewById<TextView>(Resource.Id.disposal_volumeunittextview); } }

        LinearLayout grossWeightLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_grossweightlayout); } }
        LinearLayout tareWeightLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_tareweightlayout); } }
        LinearLayout netWeightLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_netweightlayout); } }
        LinearLayout quantityLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_quantitylayout); } }
        LinearLayout volumeLayout { get { return FindViewById<LinearLayout>(Resource.Id.disposal_volumelayout); } }
        EditText quantityPicker { get { return FindViewById<EditText>(Resource.Id.disposal_quantitypicker); } }
        EditText volumePicker { get { return FindViewById<EditText>(Resource.Id.disposal_volumepicker); } }
        /// <summary>
        /// Unlike the other view properties, printedName and noSignatureReasonSpinner are looked up
        /// once in OnCreateActivity, and only when the signature layout exists; otherwise they stay
        /// null.
        /// </summary>
        EditText printedName { get; set; }
        Button captureButton { get { return FindViewById<Button>(Resource.Id.disposal_signaturebutton); } }
        Button photoButton { get { return FindViewById<Button>(Resource.Id.disposal_photobutton); } }
        Button takePhotoButton { get { return FindViewById<Button>(Resource.Id.btnTakeDisposalPhoto); } }
        Button completeButton { get { return FindViewById<Button>(Resource.Id.disposal_completebutton); } }
        Spinner noSignatureReasonSpinner { get; set; }
        TextView signatureRequired { get { return FindViewById<TextView>(Resource.Id.disposal_signaturerequired); } }

        #region EBACode

        RadioGroup disposalTabs { get { return FindViewById<RadioGroup>(Resource.Id.event_disposal_tabs); } }
        RadioButton weightTab { get { return FindViewById<RadioButton>(Resource.Id.disposal_weight_radiobutton); } }
        RadioButton volumeTab { get { return FindViewById<RadioButton>(Resource.Id.disposal_volume_radiobutton); } }
        /// <summary>
        /// Casts TimedEvent on every access: it yields null while no trip is set and throws if
        /// TimedEvent holds another event type.
        /// </summary>
        DisposalTripEntity disposalTrip => (DisposalTripEntity)TimedEvent;

        /// <summary>
        /// Outbound notifications for the controller; each is invoked with the null-conditional
        /// operator, so leaving one unset simply drops that notification.
        /// </summary>
        public Action<DisposalTab> DisposalTabSelected { get; set; }
        public Action<UnitOfMeasurement> UnitOfMeasureSelected { get; set; }
        public Action<DisposalSupplierSiteEntity> SiteSelected { get; set; }
        public Action<MaterialEntity> MaterialSelected { get; set; }
        public Action<ReasonEntity> NoSignatureReasonSelected { get; set; }
        public Action CaptureSignature { get; set; }
        public Action TakePhoto { get; set; }
        public Action FormUpdated { get; set; }
        public bool IsDisposalMaterialChangeDisabled { get; set; }
        /// <summary>
        /// Gallery images for the trip, set by SetupImageViewer; RefreshPhoto shows the gallery
        /// layout only when this list has at least one entry.
        /// </summary>
        public IList<ImageFile> DisposalImages { get; set; }
        public Action<IList<ImageFile>> DeleteImages { get; set; }
        private ViewPager DisposalImagePager { get { return FindViewById<ViewPager>(Resource.Id.pager_disposal_photos); } }
        /// <summary>
        /// Plain display names remembered for the EBA dialog, filled by SetDisposalMaterials,
        /// SetDisposalSites and OnItemSelected.
        /// </summary>
        string selectedMaterialName = string.Empty;
        string selectedSiteName = string.Empty;

        /// <summary>
        /// The setter also shows or removes the external reference container, so it may only be
        /// assigned after the content view exists, or the container lookup returns null.
        /// </summary>
        public bool IsExternalReferenceNoEnabled
        {
            get { return isExternalReferenceNoEnabled; }

            set
            {
                isExternalReferenceNoEnabled = value;
                externalReferenceNumberContainer.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public List<DisposalSupplierSiteEntity> DisposalSites
        {
            // Example: with WasteFlowSites empty or null, the sites list is returned; with two
            // waste-flow sites, those two are returned even if sites holds more. It can be null
            // before SetDisposalSites runs.
            get { return WasteFlowSites?.Count > 0 ? WasteFlowSites : sites; }
        }

        #endregion

        #region Options Menu

        /// <summary>
        /// Supplied by each subclass so the shared screen can show its own header, title, leave
        /// dialog and internal-site warning strings.
        /// </summary>
        protected abstract WeighingResourceIds ResourceIds { get; }

        /// <summary>
        /// Menu saved by OnCreateOptionsMenu; RefreshMenuItems and ModifyEBAIndicators look items
        /// up in it.
        /// </summary>
        private IMenu menu;

        /// <summary>
        /// True only while OnCreateOptionsMenu runs RefreshMenuItems, so that refresh does not
        /// invalidate the menu that is still being built.
        /// </summary>
        private bool isCreatingMenu;

        /// <summary>
        /// Handled items and unhandled ones both end in the base implementation's result; the
        /// switch only adds the local action first. Home goes through OnBackPressed, which reaches
        /// DoBack through the callback registered in OnCreateActivity.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.menu_wastetransfer_eba_start_meeting_point:
                    ShowEBADialog(true);
                    break;
                case Resource.Id.menu_wastetransfer_eba_start_disposal:
                    ShowEBADialog(false);
                    break;
                case Resource.Id.menu_wasteflow_documents:
                    DocumentAction?.Invoke();
                    break;
                case Resource.Id.menu_hide_keyboard:
                    HideKeyboard();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Opens the EBA dialog for either the drive to the meeting point (true) or the disposal
        /// start (false), passing the trip's current site and material ids with their display names
        /// and the route's id and GUID. Route must already be set.
        /// </summary>
        private void ShowEBADialog(bool isDrivingToDisposal)
        {
            var dialog = EBADisposalEventDialog.NewInstance(this,
                                                            isDrivingToDisposal,
                                                            disposalTrip.SupplierSiteId,
                                                            selectedSiteName,
                                                            disposalTrip.MaterialId,
                                                            selectedMaterialName,
                                                            Route.RouteId,
                                                            isFromTaskList: false,
                                                            string.Empty,
                                                            string.Empty,
                                                            Route.GUID);
            dialog.Show(this.SupportFragmentManager, "EBADisposalEventDialog");
        }

        /// <summary>
        /// Builds the material list and the material text from the trip. The trip's MaterialId is
        /// looked up among the deduplicated materials; when found, its description becomes the
        /// display name and MaterialSelected is raised. Example: description "Paper" with waste
        /// flow number "WF1" shows "Paper - WF1", while a blank number shows just "Paper". With no
        /// match the text is cleared. In every case the material field is left disabled, so changes
        /// go through the site-and-material dialog.
        /// </summary>
        public void SetDisposalMaterials(IList<MaterialEntity> materials, bool? isLocked)
        {
            // Distinct relies on MaterialEntity equality; a null argument yields an empty list
            // rather than an exception.
            this.materials = materials?.Distinct().ToList() ?? new List<MaterialEntity>();
            string materialDescription = string.Empty;

            if (TimedEvent is DisposalTripEntity timedEvent)
            {
                var material = this.materials.FirstOrDefault(m => m.MaterialId == timedEvent.MaterialId);

                if (material != null)
                {
                    selectedMaterialName = material.Description;
                    materialDescription = string.IsNullOrWhiteSpace(timedEvent.WasteFlowNumber) ? material.Description : material.Description + " - " + timedEvent.WasteFlowNumber;
                    RunOnUiThread(() => MaterialSelected?.Invoke(material));
                }
            }

            // Posted to the UI thread because callers may invoke this off the UI thread; the text
            // and the Enabled state are applied together.
            RunOnUiThread(() =>
            {
                materialText.Text = materialDescription;
                materialText.Enabled = false;
            });

        }

        /// <summary>
        /// Stores both site lists and, when the site label exists and the trip already has a
        /// SupplierSiteId above zero, resolves that site and fills site name and materials from it.
        /// Without a matching site the label is blanked and SiteSelected receives null.
        /// </summary>
        public void SetDisposalSites(List<DisposalSupplierSiteEntity> sites, List<DisposalSupplierSiteEntity> wasteFlowSites, bool? isLocked)
        {
            this.sites = sites ?? new List<DisposalSupplierSiteEntity>();
            WasteFlowSites = wasteFlowSites;
            if (SiteText != null)
            {
                if (TimedEvent is DisposalTripEntity timedEvent && timedEvent.SupplierSiteId > 0)
                {
                    // Waste-flow sites are searched only when present and the trip carries a waste
                    // flow number; otherwise the general list is searched.
                    var siteList = WasteFlowSites?.Count > 0 && !string.IsNullOrEmpty(disposalTrip.WasteFlowNumber) ? WasteFlowSites : this.sites;
                    var site = siteList.FirstOrDefault(p => p.SupplierSiteId == timedEvent.SupplierSiteId);

                    if (site?.SiteMaterials?.Count > 0)
                    {
                        // Priced path: the trip's material is priced, there are no waste-flow
                        // sites, and the trip has a waste flow number. Example: priced A, B, C and
                        // site materials B, C, D give B and C, and IsPricedMaterial becomes true.
                        if (PricedMaterials?.Count > 0 && PricedMaterials.Exists(m => m.MaterialId == timedEvent.MaterialId)
                            && (WasteFlowSites == null || WasteFlowSites.Count <= 0)
                            && !string.IsNullOrEmpty(disposalTrip.WasteFlowNumber))
                        {
                            var selectedMaterials = PricedMaterials.Where(x => site.SiteMaterials.Exists(y => y.MaterialId == x.MaterialId)).ToList();
                            IsPricedMaterial = selectedMaterials.Any();
                            SetDisposalMaterials(selectedMaterials, IsDisposalMaterialLocked);
                        }
                        else
                        {
                            SetDisposalMaterials(site.SiteMaterials, IsDisposalMaterialLocked);
                        }
                    }

                    // The site name is applied and reported even when the site had no materials,
                    // so the materials from an earlier call remain.
                    SiteText.Text = site?.SiteName ?? string.Empty;
                    selectedSiteName = site?.SiteName ?? string.Empty;
                    SiteSelected?.Invoke(site);
                    //Disable searchButton during EBA, because if technician set vehicle site and material in this dialog and final weight is greater than allowed site weight site status will be incorrect.
                    searchButton.Enabled = (!isLocked.HasValue || !isLocked.Value) && !IsDisposalMaterialChangeDisabled && !IsRouteJobEBAEnabled;

                }
            }
        }

        /// <summary>
        /// Disables and enables the complete button.
        /// </summary>
        /// <param name="isEnabled">Determines whether the complete button should be enabled.</param>
        /// <param name="isInternalSiteMessage">Show cannot dispose of at an internal site message.</param>
        /// <param name="isPhotoCaptured">Whether a photo has been captured.</param>
        /// <param name="isSignatureCaptured">Whether a signature has been captured.</param>
        /// <param name="isPhotoRequired">Whether a photo is required.</param>
        /// <param name="isSignatureRequired">Whether a signature is required.</param>
        public void DisableOrEnableComplete(bool isEnabled, bool isInternalSiteMessage = true, bool isPhotoCaptured = false, bool isSignatureCaptured = false, bool isPhotoRequired = false, bool isSignatureRequired = false)
        {
            // The complete button follows isEnabled directly; the warnings below only explain why
            // it is off.
            completeButton.Enabled = isEnabled;

            var siteWarningMessage = FindViewById<TextView>(Resource.Id.disposal_internalsitewarning);
            var signatureOrPhotoWarningMessage = FindViewById<TextView>(Resource.Id.timedevent_eventwarning);

            // When enabled, both warnings are hidden and nothing else is checked.
            if (isEnabled)
            {
                siteWarningMessage.Visibility = ViewStates.Gone;
                signatureOrPhotoWarningMessage.Visibility = ViewStates.Gone;
                return;
            }

            // isInternalSiteMessage defaults to true, so a caller must pass false to reach the
            // photo and signature messages. Example: photo and signature both required and only
            // the signature captured skips the combined and signature branches and shows
            // photoRequired. If no branch matches, both warnings keep their previous state.
            if (isInternalSiteMessage)
            {
                ShowMessage(siteWarningMessage, signatureOrPhotoWarningMessage, this.Resources.GetString(ResourceIds.InternalSiteWarning));
            }
            else if (isPhotoRequired && isSignatureRequired && !isPhotoCaptured && !isSignatureCaptured)
            {
                ShowMessage(signatureOrPhotoWarningMessage, siteWarningMessage, this.Resources.GetString(Resource.String.photoSignatureRequired));
            }
            else if (isSignatureRequired && !isSignatureCaptured)
            {
                ShowMessage(signatureOrPhotoWarningMessage, siteWarningMessage, this.Resources.GetString(Resource.String.signatureRequired));
            }
            else if (isPhotoRequired && !isPhotoCaptured)
            {
                ShowMessage(signatureOrPhotoWarningMessage, siteWarningMessage, this.Resources.GetString(Resource.String.photoRequired));
            }
        }

        /// <summary>
        /// Only enables the weight or volume tab when at least one unit of that category exists; it
        /// never disables a tab and does not fill the spinner, which happens when a tab is checked.
        /// </summary>
        public void SetDisposalUOMs(List<UnitOfMeasurement> uoms)
        {
            this.uoms = uoms;

            if (uoms?.Count(x => x.Category == UnitOfMeasureCategory.Weight) > 0)
            {
                FindViewById<RadioButton>(Resource.Id.disposal_weight_radiobutton).Enabled = true;
            }
            if (uoms?.Count(x => x.Category == UnitOfMeasureCategory.Volume) > 0)
            {
                FindViewById<RadioButton>(Resource.Id.disposal_volume_radiobutton).Enabled = true;
            }
        }

        /// <summary>
        /// Shows one warning and hides the other, so at most one of the two warnings set through
        /// this helper is visible.
        /// </summary>
        private static void ShowMessage(TextView target, TextView other, string text)
        {
            target.Text = text;
            target.Visibility = ViewStates.Visible;
            other.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Refills the unit spinner with the units of one category. Nothing happens without the
        /// spinner or without units.
        /// </summary>
        void FilterSpinnerByCategory(UnitOfMeasureCategory category)
        {
            if (uomSpinner != null)
            {
                if (uoms?.Count > 0)
                {
                    // Default units sort first because false orders before true, then by
                    // description. Example: kg (default), t, lb becomes kg, lb, t.
                    filteredUOMs = uoms.Where(x => x.Category == category).OrderBy(u => !u.IsDefault).ThenBy(u => u.Description).ToList();

                    var filteredUOMDesc = filteredUOMs.Select(x => x.Description).ToList();

                    var uomAdapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, filteredUOMDesc);

                    uomAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                    uomSpinner.Adapter = uomAdapter;

                    switch (category)
                    {
                        case UnitOfMeasureCategory.Weight:

                            // Reselects the unit stored on the trip for this category; without a
                            // stored unit the first entry, the default if any, is selected.
                            if (disposalTrip.UnitOfMeasurementId.GetValueOrDefault() > 0)
                            {
                                uomSpinner.SetSelection(filteredUOMs.FindIndex(x => x.UnitOfMeasurementId == disposalTrip.UnitOfMeasurementId.Value));
                            }
                            else
                            {
                                uomSpinner.SetSelection(0);
                            }
                            break;
                        case UnitOfMeasureCategory.Volume:

                            if (disposalTrip.VolumeUnitOfMeasurementId.GetValueOrDefault() > 0)
                            {
                                uomSpinner.SetSelection(filteredUOMs.FindIndex(x => x.UnitOfMeasurementId == disposalTrip.VolumeUnitOfMeasurementId.Value));
                            }
                            else
                            {
                                uomSpinner.SetSelection(0);
                            }
                            break;
                    }
                    // A single choice disables the spinner so the lone unit stays fixed; otherwise
                    // it is re-enabled.
                    if (filteredUOMs.Count == 1)
                    {
                        uomSpinner.Enabled = false;
                    }
                    else { uomSpinner.Enabled = true; }
                }
            }
        }
        /// <summary>
        /// Checking a radio button changes the RadioGroup's checked id, which runs the
        /// CheckedChange handler from OnCreateActivity; that handler filters units and swaps the
        /// weight and volume layouts. A tab that is already checked raises no change.
        /// </summary>
        public void SetSelectedTab(DisposalTab selectedTab)
        {
            switch (selectedTab)
            {
                case DisposalTab.Weight:

                    weightTab.Checked = true;

                    break;
                case DisposalTab.Volume:

                    volumeTab.Checked = true;

                    break;
            }
        }

        #endregion

        /// <summary>
        /// A null trip is ignored. The header and title work is posted to the UI thread, while
        /// TimedEvent is assigned right away.
        /// </summary>
        public void SetDisposalTrip(DisposalTripEntity trip)
        {
            if (trip == null)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                // load the linked ticket number if available
                if (trip.LinkedItemId.HasValue)
                {
                    FindViewById<LinearLayout>(Resource.Id.disposal_linkedticketlayout).Visibility = ViewStates.Visible;
                }

                if (!string.IsNullOrWhiteSpace(trip.LinkedTicketNumber))
                {
                    FindViewById<TextView>(Resource.Id.disposal_linkedticketnumbertextview).Text = trip.LinkedTicketNumber;
                }

                //Changing the main heading into dispose material
                var disposalTitle = FindViewById<TextView>(Resource.Id.disposal_header);
                disposalTitle.Text = Resources.GetString(ResourceIds.Header);

                // Title choice follows a fixed priority: route job disposal, then route disposal,
                // then schedule job disposal, otherwise the collection-note header. Only route job
                // titles include the job type and the linked ticket number.
                if (IsRouteJobDisposal)
                {
                    Title = Resources.GetString(ResourceIds.Title) + " - " + JobType.ToString() + (!string.IsNullOrEmpty(trip.LinkedTicketNumber) ? " - " + trip.LinkedTicketNumber : string.Empty);
                }
                else if (IsRouteDisposal)
                {
                    Title = Resources.GetString(Resource.String.routejobdisposalnote_disposalheader);

                    // Route must be set when IsRouteDisposal is true, since Route is dereferenced
                    // here.
                    if (Route.IsWasteTransferEnabled)
                    {
                        disposalTitle.Text = Resources.GetString(Resource.String.routejobdisposalnote_wastetransferheader);
                    }
                }
                else if (IsScheduleJobDisposal)
                {
                    Title = Resources.GetString(Resource.String.schedulejobdisposalnote_disposalheader);
                }
                else
                {
                    Title = Resources.GetString(Resource.String.routejobcollectionnote_disposalheader);
                }
            });

            // Assigned last; the field handlers and disposalTrip read this value.
            this.TimedEvent = trip;
        }

        /// <summary>
        /// Fills the collected figure from the statistics' cumulative volume or weight, matching
        /// the checked tab; a missing view or null statistics leave it unchanged.
        /// </summary>
        public void SetVehicleStats(VehicleStatistics statistics)
        {
            if (this.collected == null)
                return;

            if (statistics == null)
                return;

            var tab = GetSelectedTab();
            this.collected.Text = tab == DisposalTab.Volume ? statistics.CumulativeVolume.ToString() : statistics.CumulativeWeight.ToString();
        }

        /// <summary>
        /// Stored directly on the trip; SetNoSignatureReasonSpinnerState later disables the
        /// no-signature spinner once this array has any bytes.
        /// </summary>
        public void SetSignature(byte[] signature)
        {
            disposalTrip.Signature = signature;
        }

        /// <summary>
        /// A null photo keeps the previous bytes; the image is only shown when RefreshPhoto next
        /// runs, such as in OnResume.
        /// </summary>
        public void SetPhoto(byte[] photo)
        {
            if (photo != null)
            {
                photoBytes = photo;
            }
        }

        public void ShowQuantity()
        {
            if (quantityLayout != null)
            {
                quantityLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Shows the signature area and the signature-required label according to the flag; nothing
        /// happens if the layout is absent.
        /// </summary>
        public void ShowSignatureCapture(bool showSignatureAlertMessage)
        {
            if (signatureLayout != null)
            {
                signatureLayout.Visibility = ViewStates.Visible;
                if (showSignatureAlertMessage)
                {
                    signatureRequired.Visibility = ViewStates.Visible;
                }
                else
                {
                    signatureRequired.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Sets the complete and signature buttons together without touching the warning texts.
        /// </summary>
        public void RefreshButtonStates(bool completeButtonEnabled, bool signatureButtonEnabled)
        {
            completeButton.Enabled = completeButtonEnabled;
            captureButton.Enabled = signatureButtonEnabled;
        }

        /// <summary>
        /// Returns whatever text the signature-required label currently holds.
        /// </summary>
        public string GetSigningForTitle()
        {
            return signatureRequired.Text;
        }

        public void HideSignatureCapture()
        {
            if (signatureLayout != null)
            {
                signatureLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Replaces the reason list and rebuilds the spinner state; a null argument makes AddRange
        /// throw ArgumentNullException.
        /// </summary>
        public void SetNoSignatureReasons(IList<ReasonEntity> reasons)
        {
            noSignatureReasons.Clear();
            noSignatureReasons.AddRange(reasons);

            RefreshNoSignatureReasons();
        }

        /// <summary>
        /// Shows the photo area and toggles its photo-required label according to the flag.
        /// </summary>
        public void ShowPhotoCapture(bool showPhotoAlertMessage)
        {
            if (photoLayout != null)
            {
                photoLayout.Visibility = ViewStates.Visible;
                var photoMessage = FindViewById<TextView>(Resource.Id.disposal_photorequired);
                if (showPhotoAlertMessage)
                {
                    photoMessage.Visibility = ViewStates.Visible;
                }
                else
                {
                    photoMessage.Visibility = ViewStates.Gone;
                }
            }
        }

        public void HidePhotoCapture()
        {
            if (photoLayout != null)
            {
                photoLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Order matters: the base setup runs first, and the content view must be set before any
        /// view property is read, since those properties call FindViewById. The back callback is
        /// registered last.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this.SetContentView(Resource.Layout.dialog_timed_event_disposalnote);

            // One handler shared by every text field, so each finished edit raises FormUpdated
            // once for the controller to revalidate.
            EventHandler<global::Android.Text.AfterTextChangedEventArgs> afterTextChangedHandler = (s, e) =>
            {
                FormUpdated?.Invoke();
            };

            // hide the external reference controls, since this is F22 set-up
            var fr22ExternalReferenceButton = FindViewById<Button>(Resource.Id.fr22_externalreference_button);
            if (fr22ExternalReferenceButton != null)
            {
                fr22ExternalReferenceButton.Visibility = ViewStates.Gone;
            }

            #region Button Event Handlers

            // SaveTimedEvent is inherited; the complete button performs no local validation before
            // calling it.
            completeButton.Click += (s, e) => { SaveTimedEvent(); };

            if (disposalTabs != null)
            {
                // Switching tabs notifies the controller first, refills the unit spinner for the
                // new category and swaps the weight and volume layouts; FormUpdated runs after
                // either branch.
                disposalTabs.CheckedChange += (s, e) =>
                {
                    var checkedId = e.CheckedId;

                    if (checkedId == Resource.Id.disposal_volume_radiobutton)
                    {
                        DisposalTabSelected?.Invoke(DisposalTab.Volume);
                        FilterSpinnerByCategory(UnitOfMeasureCategory.Volume);

                        HideWeightControls();
                        ShowVolume();
                    }
                    else if (checkedId == Resource.Id.disposal_weight_radiobutton)
                    {
                        DisposalTabSelected?.Invoke(DisposalTab.Weight);
                        FilterSpinnerByCategory(UnitOfMeasureCategory.Weight);
                        ShowWeightControls();
                        HideVolume();
                    }

                    FormUpdated?.Invoke();
                };
            }

            // Captured once for the quantity and volume handlers, while the weight handlers read
            // CurrentCulture on each change. With a culture that uses a comma decimal, "1,5"
            // parses as 1.5; NumberStyles.Any also accepts group separators, signs and currency
            // symbols.
            var cultureInfo = CultureInfo.CurrentCulture;

            if (weightPicker != null)
            {
                weightPicker.Hint = Resources.GetString(Resource.String.event_disposal_gross_weight);
                weightPicker.TextChanged += OnGrossPickerTextChanged;
                weightPicker.AfterTextChanged += afterTextChangedHandler;
            }

            if (tarePicker != null)
            {
                tarePicker.Hint = Resources.GetString(Resource.String.event_disposal_tare_weight);
                tarePicker.TextChanged += OnTarePickerTextChanged;
                tarePicker.AfterTextChanged += afterTextChangedHandler;
            }

            if (netPicker != null)
            {
                netPicker.Hint = Resources.GetString(Resource.String.event_disposal_net_weight);
                netPicker.TextChanged += OnNetPickerTextChanged;
                netPicker.AfterTextChanged += afterTextChangedHandler;
            }

            if (quantityPicker != null)
            {
                quantityPicker.Hint = Resources.GetString(Resource.String.event_disposal_quantity);
                // Clearing the field sets Quantity to zero and returns before hasChanged is
                // touched; text that fails to parse leaves the previous quantity in place.
                quantityPicker.TextChanged += (s, e) =>
                {
                    var quantity = 0d;
                    if (e.Text.ToString() == string.Empty)
                    {
                        disposalTrip.Quantity = 0;
                        return;
                    }
                    if (double.TryParse(e.Text.ToString(), NumberStyles.Any, cultureInfo, out quantity))
                    {
                        if (TimedEvent != null)
                        {
                            hasChanged = true;
                            disposalTrip.Quantity = quantity;
                        }
                    }
                };
                quantityPicker.AfterTextChanged += afterTextChangedHandler;
            }

            if (volumePicker != null)
            {
                volumePicker.Hint = Resources.GetString(Resource.String.event_disposal_volume);
                // Same rules as the quantity field: empty text sets Volume to zero, unparsable
                // text keeps the old value, and only a parsed value sets hasChanged.
                volumePicker.TextChanged += (s, e) =>
                {
                    var volume = 0d;
                    if (e.Text.ToString() == string.Empty)
                    {
                        disposalTrip.Volume = 0d;
                        return;
                    }
                    if (double.TryParse(e.Text.ToString(), NumberStyles.Any, cultureInfo, out volume))
                    {
                        if (TimedEvent != null)
                        {
                            hasChanged = true;
                            disposalTrip.Volume = volume;
                        }
                    }
                };
                volumePicker.AfterTextChanged += afterTextChangedHandler;
            }

            if (searchButton != null)
            {
                searchButton.Click += (s, e) =>
                {
                    ShowDisposalSiteSelectorDialog();
                };
            }

            if (uomSpinner != null)
            {
                // The bounds check covers a spinner event that arrives before filteredUOMs is
                // filled, or a stale position. A valid choice relabels every unit caption,
                // converts the collected figure and reports the unit; FormUpdated runs either way.
                uomSpinner.ItemSelected += (s, e) =>
                {
                    if (e.Position >= 0 && e.Position < filteredUOMs?.Count)
                    {
                        var uom = filteredUOMs[e.Position];

                        UpdateUnitOfMeasureCode(uom);

                        UpdateCollectedValue(uom);

                        UnitOfMeasureSelected?.Invoke(uom);
                    }

                    FormUpdated?.Invoke();
                };
            }

            if (ticketNumber != null)
            {
                ticketNumber.Hint = Resources.GetString(Resource.String.event_disposal_ticket_number);
                // Every keystroke copies the raw text to the trip and marks the form changed,
                // including when the field is cleared.
                ticketNumber.TextChanged += (s, e) =>
                {
                    hasChanged = true;
                    disposalTrip.TicketNumber = e.Text.ToString();
                };
                ticketNumber.AfterTextChanged += afterTextChangedHandler;
            }

            if (externalReferenceNumber != null)
            {
                externalReferenceNumber.Hint = Resources.GetString(Resource.String.event_disposal_external_reference_number);
                externalReferenceNumber.TextChanged += (s, e) =>
                {
                    hasChanged = true;
                    disposalTrip.ExternalReferenceNumber = e.Text.ToString();
                };
                externalReferenceNumber.AfterTextChanged += afterTextChangedHandler;
            }

            if (signatureLayout != null)
            {
                noSignatureReasonSpinner = FindViewById<Spinner>(Resource.Id.routejobdisposal_nosignspinner);
                printedName = FindViewById<EditText>(Resource.Id.disposalroutejob_noticesignedby);

                if (noSignatureReasonSpinner != null)
                {
                    // A reason whose id is above zero locks the printed-name field and the capture
                    // button; a reason with id zero or less unlocks them. The chosen reason is
                    // then reported to the controller.
                    noSignatureReasonSpinner.ItemSelected += (s, e) =>
                    {
                        if (e.Position >= 0 && e.Position < noSignatureReasons.Count)
                        {
                            var reason = noSignatureReasons[e.Position];

                            if (reason.GetId() > 0)
                            {
                                printedName.Enabled = false;
                                captureButton.Enabled = false;
                            }
                            else
                            {
                                printedName.Enabled = true;
                                captureButton.Enabled = true;
                            }

                            NoSignatureReasonSelected?.Invoke(reason);
                        }
                    };
                }

                if (captureButton != null)
                {
                    captureButton.Click += (s, e) => CaptureSignature?.Invoke();
                }
                if (printedName != null)
                {
                    // Copies the name to the trip on every change; unlike the ticket fields it
                    // does not set hasChanged.
                    printedName.TextChanged += (s, e) =>
                    {
                        disposalTrip.SignatureName = e.Text.ToString();
                    };
                    printedName.AfterTextChanged += afterTextChangedHandler;
                }
            }

            if (photoButton != null)
            {
                photoButton.Click += (s, e) => TakePhoto?.Invoke();
            }

            if (takePhotoButton != null)
            {
                takePhotoButton.Click += (s, e) => TakePhoto?.Invoke();
            }

            var deleteButton = FindViewById<ImageView>(Resource.Id.btnDeleteDisposalPhoto);
            // Deletion needs both the DeleteImages callback and a pager adapter, which
            // SetupImageViewer creates.
            deleteButton.Click += (sender, e) =>
            {
                if (DeleteImages != null && DisposalImagePager.Adapter != null)
                {
                    DeleteImageFromPager();
                }
            };

            #endregion

            SetCommonUI();

            // Back presses go through DoBack, so an unsaved form can prompt before closing.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        /// <summary>
        /// Only the weight tab is converted. The vehicle's cumulative weight is reloaded and
        /// converted from the default weighing unit to the chosen unit; for example, 1500 in
        /// kilograms shown in tonnes reads 1.5 if UOMHelper converts by the usual factor.
        /// </summary>
        private void UpdateCollectedValue(UnitOfMeasurement uom)
        {
            if (GetSelectedTab() != DisposalTab.Weight)
            {
                return;
            }

            var defaultUOM = UnitOfMeasureHelper.GetDefaultWeighingUnitOfMeasurement(ApplicationManager.Instance);
            var vehicleStatisticsHelper = new VehicleStatisticsHelper(this);
            var vehicleStatistics = vehicleStatisticsHelper.LoadStatistics();

            var convertedToUOM = UOMHelper.Convert(vehicleStatistics.CumulativeWeight, defaultUOM, uom);

            this.collected.Text = convertedToUOM.ToString();
        }

        /// <summary>
        /// Empty text sets gross to zero and text that fails to parse keeps the previous value;
        /// either way the form counts as changed and the net field is redrawn from
        /// disposalTrip.NetWeight.
        /// </summary>
        private void OnGrossPickerTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var grossWeight = 0M;
            if (e.Text.ToString() == string.Empty)
            {
                disposalTrip.GrossWeight = 0M;
            }
            else if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out grossWeight))
            {
                if (TimedEvent != null)
                {
                    disposalTrip.GrossWeight = grossWeight;
                }
            }
            hasChanged = true;
            // Update Net Weight
            UpdateNetWeight();
        }

        /// <summary>
        /// Mirror of the gross handler: after storing net weight, the gross field is redrawn from
        /// the trip's GrossWeight.
        /// </summary>
        private void OnNetPickerTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var netWeight = 0M;
            if (e.Text.ToString() == string.Empty)
            {
                disposalTrip.NetWeight = 0M;
            }
            else if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out netWeight))
            {
                if (TimedEvent != null)
                {
                    disposalTrip.NetWeight = netWeight;
                }
            }
            hasChanged = true;
            // Update Gross Weight
            UpdateGrossWeight();
        }

        /// <summary>
        /// After storing tare, the net field is redrawn from the trip, as with gross.
        /// </summary>
        private void OnTarePickerTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var tareWeight = 0M;
            if (e.Text.ToString() == string.Empty)
            {
                disposalTrip.TareWeight = 0M;
            }
            else if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out tareWeight))
            {
                if (TimedEvent != null)
                {
                    disposalTrip.TareWeight = tareWeight;
                }
            }
            hasChanged = true;
            // Update Net Weight
            UpdateNetWeight();
        }

        /// <summary>
        /// The focused view is read before the base dispatch, because the touch itself can move
        /// focus. The raw screen point is shifted by the view's screen position and its Left and
        /// Top, placing it in the same coordinates as Left, Right, Top and Bottom, so a touch
        /// outside the edit field hides the keyboard.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var view = this.CurrentFocus;

            var result = base.DispatchTouchEvent(ev);

            if (view is EditText)
            {
                var screenCoordinates = new int[2];
                view.GetLocationOnScreen(screenCoordinates);

                var x = ev.RawX + view.Left - screenCoordinates[0];
                var y = ev.RawY + view.Top - screenCoordinates[1];

                if (ev.Action == MotionEventActions.Up && x < view.Left || x >= view.Right || y < view.Top || y > view.Bottom)
                {
                    HideKeyboard();
                }
            }

            return result;
        }

        #region EBA Code
        /// <summary>
        /// The flag stops RefreshMenuItems from invalidating the menu while it is being created;
        /// otherwise invalidation would ask the system to rebuild the same menu again.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            MenuInflater.Inflate(Resource.Menu.menu_wastetransfer_workflow_documents_eba, menu);
            this.menu = menu;
            isCreatingMenu = true;
            RefreshMenuItems();
            isCreatingMenu = false;
            return base.OnCreateOptionsMenu(menu);
        }



        /// <summary>
        /// The documents item is shown only when the route has at least one waste-flow entry whose
        /// document has content; with no route or no such document it is hidden. The EBA items are
        /// refreshed next, and outside menu creation the menu is invalidated so the changes are
        /// drawn.
        /// </summary>
        void RefreshMenuItems()
        {
            if (menu != null)
            {
                var wasteflowItem = menu.FindItem(Resource.Id.menu_wasteflow_documents);
                if (Route != null)
                {
                    if (Route.RouteWasteFlowInformations?.Count > 0 && Route.RouteWasteFlowInformations.Any(rw =>
                    {
                        var document = rw.Document;
                        return document != null && document.Content.Count() > 0;
                    }))
                    {
                        wasteflowItem?.SetVisible(true);
                        wasteflowItem.SetIcon(Resource.Drawable.ic_document);
                    }
                    else
                    {
                        wasteflowItem?.SetVisible(false);
                    }
                }
                else
                {
                    wasteflowItem?.SetVisible(false);
                }


                ModifyEBAIndicators();

                if (!isCreatingMenu)
                {
                    this.InvalidateOptionsMenu();
                }

            }
        }

        /// <summary>
        /// Requires the menu to exist. With waste transfer on the route, the meeting-point item is
        /// usable before the waste-transfer event is triggered and the disposal item after it, and
        /// the site search button follows the same flag unless material change or route job EBA
        /// blocks it. Without waste transfer both items are hidden.
        /// </summary>
        public void ModifyEBAIndicators(bool isTriggered = false)
        {
            var startDisposalItem = menu.FindItem(Resource.Id.menu_wastetransfer_eba_start_disposal);
            var startMeetingPointItem = menu.FindItem(Resource.Id.menu_wastetransfer_eba_start_meeting_point);
            if (Route != null && Route.IsWasteTransferEnabled)
            {
                startMeetingPointItem.SetEnabled(!ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered);
                startDisposalItem.SetEnabled(ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered);

                if (!IsDisposalMaterialChangeDisabled && !IsRouteJobEBAEnabled)
                {
                    searchButton.Enabled = !ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered;
                }
                else
                {
                    searchButton.Enabled = false;
                }

                var startMeetingPointIcon = startMeetingPointItem.Icon;
                var startDisposalIcon = startDisposalItem.Icon;

                if (ApplicationManager.Instance.GetConfiguration().IsRouteWasteTransferEventTriggered)
                {
                    if (startMeetingPointIcon != null && startDisposalIcon != null)
                    {
                        // Mutate gives each icon its own drawable state, so the color filter does
                        // not leak into other users of the same drawable. Before the trigger, the
                        // meeting point uses the primary color and disposal the dark font color;
                        // after it, disposal uses the primary color and the meeting point red.
                        startMeetingPointIcon.Mutate();
                        startDisposalIcon.Mutate();
                        startDisposalIcon.SetColorFilter(Resources.GetColor(Resource.Color.colorPrimary), PorterDuff.Mode.SrcAtop);
                        startMeetingPointIcon.SetColorFilter(Resources.GetColor(Resource.Color.synolioPrimaryRed), PorterDuff.Mode.SrcAtop);
                    }
                }
                else
                {
                    if (startMeetingPointIcon != null && startDisposalIcon != null)
                    {
                        startMeetingPointIcon.Mutate();
                        startDisposalIcon.Mutate();
                        startDisposalIcon.SetColorFilter(Resources.GetColor(Resource.Color.fontDarkColor), PorterDuff.Mode.SrcAtop);
                        startMeetingPointIcon.SetColorFilter(Resources.GetColor(Resource.Color.colorPrimary), PorterDuff.Mode.SrcAtop);
                    }
                }

            }
            else
            {
                startMeetingPointItem.SetVisible(false);
                startDisposalItem.SetVisible(false);
            }

        }

        /// <summary>
        /// Builds the EBA dialog without showing it and only uses it to reset the stored EBA
        /// settings for the given parent.
        /// </summary>
        public void ResetEBASettings(bool isRouteJobDisposal, int parentId)
        {
            var dialog = EBADisposalEventDialog.NewInstance(showDialog: false, parentId, isRouteJobDisposal, isEBAReset: true);
            dialog.UpdateEBASettings();
        }

        /// <summary>
        /// When the configuration asks for nearby sites first and a valid location exists, each
        /// site in DisposalSites gets its distance from the current position, in imperial or metric
        /// units per configuration, before the dialog opens.
        /// </summary>
        private void ShowDisposalSiteSelectorDialog()
        {
            var myPosition = LocationManager.Instance.GetCurrentLocation();

            if (ApplicationManager.Instance.GetConfiguration().ReorderNearDisposalSites && LocationManager.Instance.HasValidLocation())
            {
                DisposalSites.ForEach(p => LocationHelper.SetLocationDistance(p, myPosition, GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial, 2));
            }

            var dialog = SelectSiteAndMaterialDialog.NewInstance(this);
            dialog.Show(this.SupportFragmentManager, "SHOW_DISPOSAL_SITES");
        }
        /// <summary>
        /// Applies the names chosen in the site-and-material dialog. Site and material are matched
        /// by name, ignoring case and surrounding spaces, so "Main Yard " matches "main yard".
        /// Waste-flow sites are searched only when the route has waste transfer enabled. The trip's
        /// MaterialId and SupplierSiteId change only on a match, and SiteSelected and
        /// MaterialSelected receive null when nothing matched. Photos are cleared because they
        /// belonged to the previous selection.
        /// </summary>
        public void OnItemSelected(string selectedSiteItem, string selectedMaterialItem, string selectedWorkFlowNumber)
        {
            DisposalSupplierSiteEntity site = null;
            MaterialEntity material = null;
            SiteText.Text = selectedSiteItem;
            materialText.Text = string.IsNullOrWhiteSpace(selectedWorkFlowNumber) ? selectedMaterialItem : selectedMaterialItem + " - " + selectedWorkFlowNumber;
            selectedMaterialName = selectedMaterialItem;
            selectedSiteName = selectedSiteItem;
            // The waste flow number is stored even when no site matches, and before the TimedEvent
            // check, so a trip must already be set.
            disposalTrip.WasteFlowNumber = selectedWorkFlowNumber;
            if (TimedEvent != null)
            {
                var selectedListName = selectedSiteItem;
                hasChanged = true;
                if (WasteFlowSites?.Count > 0 && (Route?.IsWasteTransferEnabled ?? false))
                {
                    site = WasteFlowSites.FirstOrDefault(site => site.SiteName.ToLower().Trim() == selectedListName.ToLower().Trim());

                }
                else if (sites?.Count > 0)
                {
                    site = sites.FirstOrDefault(site => site.SiteName.ToLower().Trim() == selectedListName.ToLower().Trim());
                }

                if (site != null)
                {
                    material = site.SiteMaterials.FirstOrDefault(m => m.Description.ToLower().Trim() == selectedMaterialItem.ToLower().Trim());
                    if (material != null)
                    {
                        disposalTrip.MaterialId = material.MaterialId;
                    }
                    // Update selected disposal site ID in event trip object
                    disposalTrip.SupplierSiteId = site.SupplierSiteId;
                }
            }
            SiteSelected?.Invoke(site);
            MaterialSelected?.Invoke(material);
            //Please do not change this sequence, as when removephoto() method is called data for the photo is not purged.
            RemovePhoto();
            RefreshPhoto();
        }

        #endregion
        /// <summary>
        /// Shows a Yes/No dialog and completes the returned task with true for Yes and false for
        /// No, so callers can await the answer.
        /// </summary>
        public Task<bool> ShowWarning(string title, string message)
        {
            var tcs = new TaskCompletionSource<bool>();

            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);

            alert.SetPositiveButton(Resource.String.commonYESText, (sender, e) => tcs.SetResult(true));
            alert.SetNeutralButton(Resource.String.commonNOText, (sender, e) => tcs.SetResult(false));

            alert.SetCancelable(true);

            alert.Create();
            alert.Show();

            return tcs.Task;
        }

        /// <summary>
        /// With unsaved edits, the user picks Save, which calls SaveTimedEvent, or Discard, which
        /// calls Cancel; without edits Cancel runs directly. The keyboard is hidden in both paths.
        /// </summary>
        private void DoBack()
        {
            if (hasChanged)
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle(ResourceIds.Dialog_CompleteChangesTitle);
                alert.SetMessage(ResourceIds.Dialog_CompleteChanges);

                alert.SetPositiveButton(Resource.String.dialog_save, (sender, e) => { SaveTimedEvent(); });
                alert.SetNegativeButton(Resource.String.dialog_discard, (sender, e) => { if (Cancel != null) Cancel(); });

                alert.Create();
                alert.Show();
            }
            else if (Cancel != null)
            {
                Cancel();
            }

            HideKeyboard();
        }

        /// <summary>
        /// Sets the hint of the customer-site field, not its text, so it shows as placeholder text.
        /// </summary>
        public void SetCustomerSite(string customerSiteName)
        {
            var customerSiteSelector = FindViewById<EditText>(Resource.Id.disposalCustomerSite);
            customerSiteSelector.Hint = customerSiteName;
        }

        /// <summary>
        /// Skipped until a trip is set. On return, for example from signature or photo capture, the
        /// printed name and photo are redrawn and the controller revalidates.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (disposalTrip != null)
            {
                RefreshSignatureName();
                RefreshPhoto();
                FormUpdated?.Invoke();
            }
        }

        /// <summary>
        /// Only the named weight handlers can be detached; the lambda handlers stay attached to
        /// their views.
        /// </summary>
        protected override void OnDestroy()
        {
            if (netPicker != null)
            {
                netPicker.TextChanged -= OnNetPickerTextChanged;
            }

            if (tarePicker != null)
            {
                tarePicker.TextChanged -= OnTarePickerTextChanged;
            }

            if (weightPicker != null)
            {
                weightPicker.TextChanged -= OnGrossPickerTextChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Only a non-blank stored name overwrites the field, so text already typed is not replaced
        /// by an empty value.
        /// </summary>
        private void RefreshSignatureName()
        {
            RunOnUiThread(() =>
            {
                if (printedName != null && !string.IsNullOrWhiteSpace(disposalTrip.SignatureName))
                {
                    printedName.Text = disposalTrip.SignatureName;
                }
            });
        }

        /// <summary>
        /// For route job transfers the reasons area is always hidden. Otherwise it shows when
        /// reasons exist. The adapter is built once and then only notified of changes, and the
        /// spinner selects the trip's stored reason or the first entry.
        /// </summary>
        private void RefreshNoSignatureReasons()
        {
            var reasonsLayout = FindViewById<LinearLayout>(Resource.Id.disposal_nosignreasonslayout);

            if (reasonsLayout != null)
            {
                if (IsRouteJobTransfer)
                {
                    reasonsLayout.Visibility = ViewStates.Gone;
                    return;
                }

                if (noSignatureReasons?.Count > 0)
                {
                    reasonsLayout.Visibility = ViewStates.Visible;

                    if (noSignatureReasonSpinner.Adapter == null)
                    {
                        var noSignatureReasonAdapter = new ObjectToStringArrayAdapter<ReasonEntity>(this, global::Android.Resource.Layout.SimpleSpinnerItem, noSignatureReasons, x => x.Description);
                        noSignatureReasonAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                        noSignatureReasonSpinner.Adapter = noSignatureReasonAdapter;
                    }
                    else
                    {
                        (noSignatureReasonSpinner.Adapter as ObjectToStringArrayAdapter<ReasonEntity>).NotifyDataSetChanged();
                    }

                    if (disposalTrip != null)
                    {
                        if (disposalTrip.NoSignatureReasonId.HasValue)
                        {
                            // FindIndex returns -1 when the stored reason is not in the list.
                            noSignatureReasonSpinner.SetSelection(noSignatureReasons.FindIndex(r => r.GetId() == disposalTrip.NoSignatureReasonId.Value));
                        }
                        else
                        {
                            noSignatureReasonSpinner.SetSelection(0);
                        }
                    }
                    else
                    {
                        noSignatureReasonSpinner.SetSelection(0);
                    }

                    SetNoSignatureReasonSpinnerState();
                }
                else
                {
                    reasonsLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Once a signature has bytes the reason spinner is locked, so a signed trip cannot also
        /// carry a no-signature reason.
        /// </summary>
        private void SetNoSignatureReasonSpinnerState()
        {
            if (disposalTrip?.Signature?.Length > 0)
            {
                noSignatureReasonSpinner.Enabled = false;
            }
            else
            {
                noSignatureReasonSpinner.Enabled = true;
            }
        }

        /// <summary>
        /// Disables the site, material, ticket, unit, gross, tare, quantity, volume, name,
        /// signature, reason and photo controls, skipping any that are null. Net weight, external
        /// reference, search and complete are left as they are.
        /// </summary>
        private void DisableControls()
        {
            if (SiteText != null)
            {
                SiteText.Enabled = false;
            }

            if (materialText != null)
            {
                materialText.Enabled = false;
            }


            if (ticketNumber != null)
            {
                ticketNumber.Enabled = false;
            }

            if (uomSpinner != null)
            {
                uomSpinner.Enabled = false;
            }

            if (weightPicker != null)
            {
                weightPicker.Enabled = false;
            }

            if (tarePicker != null)
            {
                tarePicker.Enabled = false;
            }

            if (quantityPicker != null)
            {
                quantityPicker.Enabled = false;
            }
            if (volumePicker != null)
            {
                volumePicker.Enabled = false;
            }

            if (printedName != null)
            {
                printedName.Enabled = false;
            }

            if (captureButton != null)
            {
                captureButton.Enabled = false;
            }

            if (noSignatureReasonSpinner != null)
            {
                noSignatureReasonSpinner.Enabled = false;
            }

            if (photoButton != null)
            {
                photoButton.Enabled = false;
            }
        }

        /// <summary>
        /// The handler is detached while the text is set; otherwise writing the net field would run
        /// OnNetPickerTextChanged, which rewrites gross, whose handler rewrites net again.
        /// </summary>
        private void UpdateNetWeight()
        {
            if (netPicker != null)
            {
                netPicker.TextChanged -= OnNetPickerTextChanged;
                netPicker.Text = disposalTrip.NetWeight.ToString();
                netPicker.TextChanged += OnNetPickerTextChanged;
            }
        }
        /// <summary>
        /// Detaches the gross handler for the same reason as UpdateNetWeight, so the write does not
        /// cascade back into the net field.
        /// </summary>
        private void UpdateGrossWeight()
        {
            if (netPicker != null)
            {
                weightPicker.TextChanged -= OnGrossPickerTextChanged;
                weightPicker.Text = disposalTrip.GrossWeight.ToString();
                weightPicker.TextChanged += OnGrossPickerTextChanged;
            }
        }

        /// <summary>
        /// The single photo is decoded only when bytes exist, so after RemovePhoto the view stays
        /// blank. The gallery layout is shown or hidden on every call according to DisposalImages.
        /// </summary>
        private void RefreshPhoto()
        {
            if (photoBytes?.Length > 0)
            {
                RunOnUiThread(() =>
                {
                    var bm = BitmapFactory.DecodeByteArray(photoBytes, 0, photoBytes.Length);

                    var imageView = FindViewById<ImageView>(Resource.Id.disposal_photo);

                    imageView.SetImageBitmap(bm);
                });
            }

            FindViewById<LinearLayout>(Resource.Id.layout_disposal_photos).Visibility = DisposalImages != null && DisposalImages.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A null list is stored as an empty DisposalImages list. The pager adapter is created once
        /// and later calls only hand it the new photos.
        /// </summary>
        public void SetupImageViewer(IList<ImageFile> thumbnails)
        {
            DisposalImages = thumbnails;
            if (DisposalImages == null)
            {
                DisposalImages = new List<ImageFile>();
            }

            if (DisposalImagePager.Adapter == null)
            {
                DisposalImagePager.Adapter = new ImageGalleryPagerAdapter(this, thumbnails, this.Resources.GetString(Resource.String.lbl_gallery_empty), false);
            }

            (DisposalImagePager.Adapter as ImageGalleryPagerAdapter).SetPhotos(thumbnails);
        }

        /// <summary>
        /// Asks for confirmation before removing the image shown in the pager. The index check
        /// keeps the position inside the list: with three images, page 2 passes because 2 + 1 &lt;=
        /// 3 and deletes index 2. The gallery is then refreshed.
        /// </summary>
        public void DeleteImageFromPager()
        {
            if (DeleteImages != null)
            {
                RunOnUiThread(() =>
                {
                    var confirmDialog = new AlertDialog.Builder(this);
                    confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                    confirmDialog.SetTitle(this.Resources.GetString(Resource.String.delete_file_confirm));
                    confirmDialog.SetMessage(this.Resources.GetString(Resource.String.delete_file_confirm_message));
                    confirmDialog.SetPositiveButton(Resource.String.dialog_save, (a, b) =>
                    {
                        RunOnUiThread(() =>
                        {
                            var thirdLevelConfirm = confirmDialog.Create();
                            if (DisposalImagePager.CurrentItem + 1 <= DisposalImages.Count)
                            {
                                DeleteImages(new List<ImageFile>() { DisposalImages[DisposalImagePager.CurrentItem] });
                            }
                            RefreshPhoto();
                            thirdLevelConfirm.Dismiss();
                        });
                    });
                    confirmDialog.SetNegativeButton(Resource.String.dialog_discard, (a, b) => { });
                    var secondLevelConfirm = confirmDialog.Create();
                    if (!secondLevelConfirm.IsShowing)
                    {
                        secondLevelConfirm.Show();
                    }
                });
            }
        }


        /// <summary>
        /// Drops the single photo and passes every gallery image to DeleteImages, then clears the
        /// list, so RefreshPhoto afterwards hides the gallery.
        /// </summary>
        private void RemovePhoto()
        {
            photoBytes = null;

            var imageView = FindViewById<ImageView>(Resource.Id.disposal_photo);

            imageView.SetImageBitmap(null);

            if (DisposalImages != null && DisposalImages.Count > 0)
            {
                DeleteImages(DisposalImages);
                DisposalImages = null;
            }
        }

        /// <summary>
        /// Writes the one chosen unit code to all unit captions, including volume, whichever tab is
        /// active.
        /// </summary>
        private void UpdateUnitOfMeasureCode(UnitOfMeasurement uom)
        {
            if (grossWeightUOM != null)
            {
                grossWeightUOM.Text = uom.Code;
            }

            if (tareWeightUOM != null)
            {
                tareWeightUOM.Text = uom.Code;
            }

            if (netWeightUOM != null)
            {
                netWeightUOM.Text = uom.Code;
            }

            if (collectedUOM != null)
            {
                collectedUOM.Text = uom.Code;
            }

            if (volumeUOM != null)
            {
                volumeUOM.Text = uom.Code;
            }
        }

        private void ShowVolume()
        {
            if (volumeLayout != null)
            {
                volumeLayout.Visibility = ViewStates.Visible;
            }
        }

        private void HideVolume()
        {
            if (volumeLayout != null)
            {
                volumeLayout.Visibility = ViewStates.Gone;
            }
        }

        private void ShowWeightControls()
        {
            if (grossWeightLayout != null)
            {
                grossWeightLayout.Visibility = ViewStates.Visible;
            }

            if (tareWeightLayout != null)
            {
                tareWeightLayout.Visibility = ViewStates.Visible;
            }

            if (netWeightLayout != null)
            {
                netWeightLayout.Visibility = ViewStates.Visible;
            }
        }

        private void HideWeightControls()
        {
            if (grossWeightLayout != null)
            {
                grossWeightLayout.Visibility = ViewStates.Gone;
            }

            if (tareWeightLayout != null)
            {
                tareWeightLayout.Visibility = ViewStates.Gone;
            }

            if (netWeightLayout != null)
            {
                netWeightLayout.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Anything other than a checked volume tab counts as weight, including when neither tab is
        /// checked.
        /// </summary>
        private DisposalTab GetSelectedTab()
        {
            if (volumeTab.Checked == true)
            {
                return DisposalTab.Volume;
            }
            else
            {
                return DisposalTab.Weight;
            }
        }
    }
}
