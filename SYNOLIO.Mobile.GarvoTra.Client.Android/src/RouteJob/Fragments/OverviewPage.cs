/*
 * Shows one route job's details to the driver on a tabbed page and passes the driver's choices
 * back to DataContext through its callback delegates. OnCreateView inflates the layout, caches
 * views in fields and wires the handlers: the yard header toggle, six tab switches, four spinner
 * selections, two text editors, the declaration checkbox and the Next and reclassify buttons.
 * OnResume calls Refresh. Refresh reloads the lookup lists from DataContext, builds or notifies
 * the spinner adapters, fills the labels and shows or hides sections by job type, and it applies
 * read-only mode last. The list fields are shared state: Refresh replaces them, and the selection
 * handlers read them when a selection happens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Driver-facing overview for one route job. OnCreateView finds the views and wires the
    /// handlers; Refresh fills them from DataContext.RouteJob each time the page resumes.
    /// </summary>
    public class OverviewPage : RouteJobDetailsPage
    {
        /// <summary>
        /// PaymentTypes starts as an empty list and Refresh refills it with Clear and AddRange
        /// instead of assigning a new one. Any code holding this list instance therefore sees each
        /// refresh's payment types.
        /// </summary>
        public OverviewPage() => this.PaymentTypes = new List<PaymentTypeEntity>();

        /// <summary>
        /// Looked up by the same id as the paymentLayout local in OnCreateView, so it is the
        /// payment tab's content view. Refresh either fills its status icon, total and method
        /// labels or hides it.
        /// </summary>
        private LinearLayout sourcePayment;
        /// <summary>
        /// The driver declaration. Its checked state drives the Next button through the
        /// CheckedChange handler and through Refresh, and IsNextValid reads it.
        /// </summary>
        private CheckBox checkbox;
        /// <summary>
        /// The visibility of this layout is the only signal IsNextValid uses to decide whether the
        /// declaration must be ticked, so Refresh must set it before Next is checked.
        /// </summary>
        private LinearLayout checkboxLayout;
        /// <summary>
        /// Wraps the container type spinner. SetContainerType hides the whole wrapper for several
        /// job types and only switches the spinner itself for the others.
        /// </summary>
        private LinearLayout containerTypeLayout { get; set; }

        /// <summary>
        /// Starts in whatever state the layout gives it. SetContainerType only ever makes it
        /// Visible, for SwapAndRemove and EmptyAndReplace jobs that have a Swap work item.
        /// </summary>
        private LinearLayout deliveredContainerTypeLayout { get; set; }

        /// <summary>
        /// Made Visible by Refresh when the job has a service description. Nothing in this page
        /// sets it back to Gone.
        /// </summary>
        private LinearLayout serviceDescriptionLayout { get; set; }

        /// <summary>
        /// Made Visible by SetContainerType for EmptyAndReplace and Return jobs that have an Empty
        /// work item. This page never hides it again.
        /// </summary>
        private LinearLayout removedContainerTypeLayout { get; set; }

        /// <summary>
        /// The spinner items follow containerTypes position by position, so a spinner position is
        /// used directly as a list index by the selection handler and by Refresh.
        /// </summary>
        private Spinner containerTypeSpinner { get; set; }
        /// <summary>
        /// Besides being shown or hidden per job type, this field decides whether the yard header
        /// click handler is attached at all.
        /// </summary>
        private LinearLayout yardLocationLayout { get; set; }

        /// <summary>
        /// Shares the tipLocations list with tipLocationSpinner. Refresh presets it from the job's
        /// InventoryStoreId, and a selection is reported through ReturnToLocationSelected.
        /// </summary>
        private Spinner returnToLocationSpinner { get; set; }
        private LinearLayout returnToLocationSpinnerLayout { get; set; }

        /// <summary>
        /// Refresh presets it from the job's TrackingTipLocationId, and a selection is reported
        /// through TipLocationSelected.
        /// </summary>
        private Spinner tipLocationSpinner { get; set; }
        private LinearLayout tipLocationSpinnerLayout { get; set; }

        /// <summary>
        /// Hidden in OnCreateView. SetContainerType makes it Visible for YardToSite and Empty jobs.
        /// Its text comes from the first container work item in Refresh.
        /// </summary>
        private TextView containerTypeDescription { get; set; }

        private TextView deliveredContainerTypeDescription { get; set; }

        private TextView removedContainerTypeDescription { get; set; }
        
        /// <summary>
        /// Position 0 is the "no job reason" entry, and positions from 1 follow jobReasons shifted
        /// by one.
        /// </summary>
        private Spinner jobReasonSpinner { get; set; }
        /// <summary>
        /// Clicks go to DataContext as a listener. Refresh recomputes its visibility and enabled
        /// state every time, and read-only mode can override the enabled state afterwards.
        /// </summary>
        private Button reclassifyButton { get; set; }
        /// <summary>
        /// Editable driver notes. The TextChanged handler reports every change through
        /// DriverNotesChanged.
        /// </summary>
        private EditText driverNotes { get; set; }
        /// <summary>
        /// Editable driver feedback, reported through DriverFeedbackChanged. Refresh hides it
        /// unless the job uses separate driver feedback notes.
        /// </summary>
        private EditText driverFeedback { get; set; }

        /// <summary>
        /// Materials from DataContext. SetMaterial matches the job's MaterialId against it.
        /// </summary>
        private List<MaterialEntity> materials { get; set; }

        /// <summary>
        /// Customer-specific material names. SetMaterial uses them only for Swap jobs, matched on
        /// both material and customer.
        /// </summary>
        private List<CustomerMaterialEntity> customerMaterials { get; set; }

        /// <summary>
        /// Set to an empty list in OnCreateView and replaced on each Refresh. Both the spinner
        /// handler and the container work item lookup index into it.
        /// </summary>
        private List<ContainerTypeEntity> containerTypes { get; set; }

        /// <summary>
        /// Set to an empty list in OnCreateView and replaced on each Refresh. The job reason
        /// spinner shows these behind one leading entry.
        /// </summary>
        private List<ReasonEntity> jobReasons { get; set; }

        /// <summary>
        /// Public and filled from DataContext.GetPaymentTypes on each Refresh. It is used here to
        /// find the description of the job's PaymentTypeId.
        /// </summary>
        public List<PaymentTypeEntity> PaymentTypes { get; set; }

        /// <summary>
        /// The single list behind both location spinners and SetSelectedLocation. Its count also
        /// decides whether the yard section is managed at all.
        /// </summary>
        private List<TipLocationEntity> tipLocations { get; set; }
        
        /// <summary>
        /// Builds the view tree and wires every handler once. The handlers capture locals and read
        /// fields, so their behaviour depends on state that Refresh updates later.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment returns the view and the host attaches
            // it. Attaching here as well would add it to the container twice.
            var view = inflater.Inflate(Resource.Layout.fragment_order_details_overview, container, false);

            // The lists start empty, not null, so a spinner handler that fires before the first
            // Refresh passes its Count check and does nothing.
            materials = new List<MaterialEntity>();
            containerTypes = new List<ContainerTypeEntity>();
            jobReasons = new List<ReasonEntity>();
            customerMaterials = new List<CustomerMaterialEntity>();
            tipLocations = new List<TipLocationEntity>();

            // Without an inflated view nothing is looked up or wired, and the method returns null.
            if (view != null)
            {
                // Each lookup returns null when the id is absent from the inflated layout. Some
                // later steps null-check the result and others use it directly.
                containerTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.container_type_spinner_layout);
                containerTypeDescription = view.FindViewById<TextView>(Resource.Id.container_type_description);
                 containerTypeSpinner = view.FindViewById<Spinner>(Resource.Id.container_type_spinner);
                 jobReasonSpinner = view.FindViewById<Spinner>(Resource.Id.job_reason_spinner);
                reclassifyButton = view.FindViewById<Button>(Resource.Id.reclassify_button);
                driverNotes = view.FindViewById<EditText>(Resource.Id.driverNotesInputText);
                driverFeedback = view.FindViewById<EditText>(Resource.Id.driverFeedbackInputText);

                deliveredContainerTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.delivered_container_type_details);
                removedContainerTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.removed_container_type_details);
                deliveredContainerTypeDescription = view.FindViewById<TextView>(Resource.Id.delivered_container_type_description);
                removedContainerTypeDescription = view.FindViewById<TextView>(Resource.Id.removed_container_type_description);
                serviceDescriptionLayout = view.FindViewById<LinearLayout>(Resource.Id.service_details);

                tipLocationSpinnerLayout = view.FindViewById<LinearLayout>(Resource.Id.tip_location_spinner_layout);
                tipLocationSpinner = view.FindViewById<Spinner>(Resource.Id.tip_location_spinner);

                returnToLocationSpinnerLayout = view.FindViewById<LinearLayout>(Resource.Id.return_to_location_spinner_layout);
                returnToLocationSpinner = view.FindViewById<Spinner>(Resource.Id.return_to_location_spinner);

                yardLocationLayout = view.FindViewById<LinearLayout>(Resource.Id.yardLocationLayout);
                // The header, body and icon are locals captured only by the header click handler
                // below.
                var headerLayout = view.FindViewById<LinearLayout>(Resource.Id.yardLocationHeaderLayout);
                var yardBody = view.FindViewById<LinearLayout>(Resource.Id.yardLocationBodyLayout);
                var yardHeaderImage = view.FindViewById<ImageView>(Resource.Id.yard_location_header_image);

                // detailsLayout and the other content layouts below are locals captured by the six
                // tab handlers. Refresh never touches them, except the payment body through
                // sourcePayment.
                var detailsLayout = view.FindViewById<LinearLayout>(Resource.Id.details_layout);
                checkbox = view.FindViewById<CheckBox>(Resource.Id.overview_driver_declaration_checkbox);
                checkboxLayout = view.FindViewById<LinearLayout>(Resource.Id.bottom_order_details_declaration_layout);
                // This local is captured by the checkbox and click handlers. Refresh finds the
                // same button again by id, because locals are not kept between calls.
                var nextButton = view.FindViewById<Button>(Resource.Id.bottom_order_details_next_button);

                // The header toggles the yard body and swaps the open and close icon to match the
                // body's new state.
                if (yardLocationLayout != null)
                {
                    // The handler is attached only when the yard layout exists, although it works
                    // on the separately looked-up header, body and icon views.
                    headerLayout.Click += delegate 
                    { 
                        Drawable img;

                        // A Gone body means the section is collapsed. Opening it shows the close
                        // icon, and collapsing it shows the open icon, so the icon always offers
                        // the opposite action.
                        if (yardBody.Visibility == ViewStates.Gone)
                        {
                            img = Resources.GetDrawable(Resource.Drawable.close_icon_24px);
                            yardBody.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            img = Resources.GetDrawable(Resource.Drawable.open_icon_24px);
                            yardBody.Visibility = ViewStates.Gone;
                        }

                        yardHeaderImage.SetImageDrawable(img);
                    };
                }

                var paymentLayout = view.FindViewById<LinearLayout>(Resource.Id.paymentLayout);
                var summaryLayout = view.FindViewById<LinearLayout>(Resource.Id.summary_layout);
                var notesLayout = view.FindViewById<LinearLayout>(Resource.Id.notesLayout);
                var driverNotesLayout = view.FindViewById<LinearLayout>(Resource.Id.driverNotesLayout);
                var feedbackLayout = view.FindViewById<LinearLayout>(Resource.Id.feedbackLayout);

                // Each tab handler highlights its own label, shows its own content layout and
                // hides the other five. Layouts without indicator views instead write the tab's
                // name into a single currentlyDisplayedMenuItem label.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForDetails).Click += delegate
                {
                    // The Details tab label gets the active colour and the other five labels get
                    // the inactive colour, so only one label looks selected after the click.
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    // Whether the details indicator exists decides which layout variant is in use.
                    // When it exists, the code also expects the five other indicators and does not
                    // check them for null.
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Visible;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // In the variant without indicators, the single label names the tab now
                        // showing.
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_Detail);
                    }
                    
                    // Exactly one of the six content layouts stays Visible after any tab click,
                    // because each handler sets all six.
                    detailsLayout.Visibility = ViewStates.Visible;
                    paymentLayout.Visibility = ViewStates.Gone;
                    summaryLayout.Visibility = ViewStates.Gone;
                    notesLayout.Visibility = ViewStates.Gone;
                    driverNotesLayout.Visibility = ViewStates.Gone;
                    feedbackLayout.Visibility = ViewStates.Gone;
                };

                // The Payments tab. Refresh hides this header when payment details are not shown,
                // so it can only be clicked when payment info is available.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForPayment).Click += delegate
                {
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Visible;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // Same pattern as the other tabs, with the label set to the payments
                        // title.
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_Payments);
                    }

                    detailsLayout.Visibility = ViewStates.Gone;
                    paymentLayout.Visibility = ViewStates.Visible;
                    summaryLayout.Visibility = ViewStates.Gone;
                    notesLayout.Visibility = ViewStates.Gone;
                    driverNotesLayout.Visibility = ViewStates.Gone;
                    feedbackLayout.Visibility = ViewStates.Gone;
                };

                // The Summary tab. Its label view id is spelled sumaryTextButton, and every
                // handler uses that same id.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForSummary).Click += delegate
                {
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Visible;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_Summary);
                    }
                    
                    detailsLayout.Visibility = ViewStates.Gone;
                    paymentLayout.Visibility = ViewStates.Gone;
                    summaryLayout.Visibility = ViewStates.Visible;
                    notesLayout.Visibility = ViewStates.Gone;
                    driverNotesLayout.Visibility = ViewStates.Gone;
                    feedbackLayout.Visibility = ViewStates.Gone;
                };

                // The Notes tab shows the operative notes content.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForNotes).Click += delegate
                {
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Visible;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_OperativeNotes);
                    }
                    
                    detailsLayout.Visibility = ViewStates.Gone;
                    paymentLayout.Visibility = ViewStates.Gone;
                    summaryLayout.Visibility = ViewStates.Gone;
                    notesLayout.Visibility = ViewStates.Visible;
                    driverNotesLayout.Visibility = ViewStates.Gone;
                    feedbackLayout.Visibility = ViewStates.Gone;
                };

                // The Driver Notes tab. Refresh hides this header and its label when the job does
                // not use separate driver feedback notes.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForDriverNotes).Click += delegate
                {
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Visible;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_DriverNotes);
                    }

                    detailsLayout.Visibility = ViewStates.Gone;
                    paymentLayout.Visibility = ViewStates.Gone;
                    summaryLayout.Visibility = ViewStates.Gone;
                    notesLayout.Visibility = ViewStates.Gone;
                    driverNotesLayout.Visibility = ViewStates.Visible;
                    feedbackLayout.Visibility = ViewStates.Gone;
                };

                // The Feedback tab shows the customer feedback content.
                view.FindViewById<LinearLayout>(Resource.Id.andBottomMForFeedback).Click += delegate
                {
                    view.FindViewById<TextView>(Resource.Id.detailsTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.paymentTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.sumaryTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.notesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.driverNotesTextButton).SetTextColor(Resources.GetColor(Resource.Color.inactiveButtonTextColor));
                    view.FindViewById<TextView>(Resource.Id.feedbackTextButton).SetTextColor(Resources.GetColor(Resource.Color.emptLinkColor));
                    var detailsIndicator = view.FindViewById<View>(Resource.Id.detailsIndicator);
                    if (detailsIndicator != null)
                    {
                        detailsIndicator.Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.paymentIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.summaryIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.notesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.driverNotesIndicator).Visibility = ViewStates.Gone;
                        view.FindViewById<View>(Resource.Id.feedbackIndicator).Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.currentlyDisplayedMenuItem).Text = Resources.GetString(Resource.String.OverviewPage_CustomerFeedback);
                    }
                    
                    detailsLayout.Visibility = ViewStates.Gone;
                    paymentLayout.Visibility = ViewStates.Gone;
                    summaryLayout.Visibility = ViewStates.Gone;
                    notesLayout.Visibility = ViewStates.Gone;
                    driverNotesLayout.Visibility = ViewStates.Gone;
                    feedbackLayout.Visibility = ViewStates.Visible;
                };

                // Looks up the same id as paymentLayout, so the field and the captured local refer
                // to one view.
                sourcePayment = view.FindViewById<LinearLayout>(Resource.Id.paymentLayout);

                // Hidden at creation, so the description appears only when SetContainerType
                // chooses it for the job type.
                if (containerTypeDescription != null)
                {
                    containerTypeDescription.Visibility = ViewStates.Gone;
                }

                // Android also fires ItemSelected for selections set in code, so Refresh's
                // SetSelection calls can reach this handler and invoke ContainerTypeSelected.
                containerTypeSpinner.ItemSelected += (s, e) =>
                {
                    // Container type positions map one-to-one onto containerTypes with no leading
                    // empty item, so the range check only guards against a stale or shorter list.
                    if (e.Position >= 0 && e.Position < containerTypes.Count)
                    {
                        DataContext?.ContainerTypeSelected?.Invoke(containerTypes[e.Position]);
                    }
                };

                jobReasonSpinner.ItemSelected += (s, e) =>
                {
                    // The job reason spinner holds one extra leading "no reason" entry (see
                    // SetJobReasons), so position 0 maps to null and position n maps to
                    // jobReasons[n - 1]. For example, with three reasons, positions 1..3 pick
                    // indexes 0..2.
                    if (e.Position > 0 && e.Position <= jobReasons.Count)
                    {
                        // With reasons A and B, position 2 sends B. Position 0, or any position
                        // past the list, sends null.
                        DataContext?.JobReasonSelected?.Invoke(jobReasons[e.Position - 1]);
                    }
                    else
                    {
                        // Sending null tells DataContext that no reason is chosen. This also
                        // happens when the spinner's labels outnumber the current jobReasons list.
                        DataContext?.JobReasonSelected?.Invoke(null);
                    }
                };

                tipLocationSpinner.ItemSelected += (s, e) =>
                {
                    // The tip location adapter is built with emptyItem: true, yet this handler
                    // indexes tipLocations directly by spinner position with no offset. Both
                    // location handlers share this mapping.
                    if (e.Position >= 0 && e.Position < tipLocations.Count)
                    {
                        DataContext?.TipLocationSelected?.Invoke(tipLocations[e.Position]);
                    }
                };

                // Reads the same tipLocations list with the same direct position mapping as the
                // tip location handler, but reports through ReturnToLocationSelected.
                returnToLocationSpinner.ItemSelected += (s, e) =>
                {
                    if (e.Position >= 0 && e.Position < tipLocations.Count)
                    {
                        DataContext?.ReturnToLocationSelected?.Invoke(tipLocations[e.Position]);
                    }
                };

                // The initial text is written before TextChanged is attached, so this first fill
                // does not call DriverNotesChanged. Refresh's later writes happen after the
                // handler is attached and do call it.
                if (driverNotes != null)
                {
                    if (DataContext != null && DataContext.RouteJob != null)
                    {
                        driverNotes.Text = DataContext.RouteJob.DriverNotes;
                    }

                    // Each edit reports the full current text, not a diff, and only while a route
                    // job is loaded.
                    driverNotes.TextChanged += (s, e) =>
                    {
                        if (DataContext != null && DataContext.RouteJob != null)
                        {
                            // e.Text holds the whole current content, and ToString turns it into
                            // the string passed on.
                            DataContext.DriverNotesChanged?.Invoke(e.Text.ToString());
                        }
                    };
                }

                // The same setup as the driver notes editor: fill first, then report each change
                // through DriverFeedbackChanged while a route job is loaded.
                if (driverFeedback != null)
                {
                    if (DataContext != null && DataContext.RouteJob != null)
                    {
                        driverFeedback.Text = DataContext.RouteJob.DriverFeedback;
                    }

                    driverFeedback.TextChanged += (s, e) =>
                    {
                        if (DataContext != null && DataContext.RouteJob != null)
                        {
                            DataContext.DriverFeedbackChanged?.Invoke(e.Text.ToString());
                        }
                    };
                }

                // Ticking the declaration enables Next directly. Refresh recomputes the button
                // state from checkbox.Checked, so a resumed page keeps a tick the driver already
                // made.
                checkbox.CheckedChange += (s, e) => nextButton.Enabled = e.IsChecked;

                // Next is not defined in this class. The click calls it whatever the declaration
                // state, and the button's Enabled flag is what normally blocks it.
                nextButton.Click += (s, e) => Next();

                // A DataContext that is null at view creation leaves the reclassify button without
                // a click listener, and Refresh does not retry this.
                if (reclassifyButton != null && DataContext != null)
                {
                    // The DataContext is cast to a click listener and must implement
                    // View.IOnClickListener; otherwise the cast throws. This is wired only if
                    // DataContext already exists at view creation.
                    reclassifyButton.SetOnClickListener((View.IOnClickListener)this.DataContext);
                }
            }

            // Returns the inflated view, or null when inflation produced none.
            return view;
        }

        /// <summary>
        /// Refresh runs on every resume, so changes made to the route job while the page was away
        /// are shown when it returns.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.Refresh();
        }

        /// <summary>
        /// Rebuilds all displayed state from DataContext.RouteJob. The order matters: the lists
        /// load first, then the adapters and selections, then the labels and sections, and
        /// read-only mode comes last.
        /// </summary>
        public override void Refresh()
        {
            // Refresh can run before the view exists or after the page is detached, so it returns
            // early and does nothing in those cases.
            if (View == null)
            {
                return;
            }

            if (Activity == null)
            {
                return;
            }

            // Past the following check DataContext is known to be non-null, so the direct
            // DataContext accesses later in this method cannot meet a null DataContext.
            var routeJob = DataContext?.RouteJob;

            if (routeJob == null)
            {
                return;
            }

            // Looked up again here because the instance captured in OnCreateView is a local there.
            var nextButton = this.View.FindViewById<Button>(Resource.Id.bottom_order_details_next_button);

            // The declaration checkbox is required only when waste transfer is not allowed and the
            // job carries a non-empty waste transfer note. In every other case the checkbox is
            // hidden and Next is always enabled. IsNextValid repeats the same rule from
            // checkboxLayout's visibility.
            if (!DataContext.AllowWasteTransfer &&
                routeJob.WasteTransferNote?.Content?.Length > 0)
            {
                // A resumed page keeps an existing tick, so Next stays enabled if the driver
                // ticked before leaving.
                nextButton.Enabled = checkbox.Checked;
                checkboxLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                nextButton.Enabled = true;
                checkboxLayout.Visibility = ViewStates.Gone;
            }

            // These lists are replaced on each refresh. The spinner handlers read the fields at
            // selection time, so they always see the latest lists.
            materials = DataContext?.GetMaterials();
            // The fields take whatever the getters return. The tip location helpers skip a null
            // list, while the container type code below uses its list without a null check.
            containerTypes = DataContext?.GetContainerTypes();
            jobReasons = DataContext?.GetJobReasons();
            customerMaterials = DataContext?.GetCustomerMaterials();
            tipLocations = DataContext?.GetTipLocations();

            // The adapters are created once and keep the list instance they were built with. Later
            // refreshes only call NotifyDataSetChanged on the old adapter while the fields now
            // point at new lists.
            SetReturnToLocations();
            // The adapters are built after the lists load, so on the first Refresh they bind to
            // the freshly loaded lists rather than the empty ones from OnCreateView.
            SetTipLocations();
            SetContainerTypes();
            SetJobReasons();

            //Select Tip Locations Id
            SetSelectedLocation(tipLocationSpinner, DataContext?.RouteJob?.TrackingTipLocationId);

            // The return-to location is matched against the same tipLocations list, using
            // InventoryStoreId.
            SetSelectedLocation(returnToLocationSpinner, DataContext?.RouteJob?.InventoryStoreId);

            // Fills the order number header from the job reference.
            View.FindViewById<TextView>(Resource.Id.bottom_order_details_order_number).Text = routeJob.JobReference;

            // The time range is written only when both ends exist. Otherwise the label keeps its
            // previous text. For example, a start of 09:00 and an end of 11:30 show as "09:00 -
            // 11:30" in a 24-hour culture.
            if (routeJob.StartTimeRequired.HasValue && routeJob.EndTimeRequired.HasValue)
            {
                View.FindViewById<TextView>(Resource.Id.transactionTime).Text = $@"{routeJob.StartTimeRequired.Value.ToShortTimeString()} - {routeJob.EndTimeRequired.Value.ToShortTimeString()}";
            }

            View.FindViewById<TextView>(Resource.Id.customerSiteName).Text = routeJob.CustomerSiteName;

            // The long-format address wins when it is not blank. Otherwise the house number, if
            // present, is followed by one space and the Address field; with no house number,
            // Address is shown alone.
            if (!string.IsNullOrWhiteSpace(routeJob.LongFormatAddress))
            {
                View.FindViewById<TextView>(Resource.Id.customerLocationAddress).Text = routeJob.LongFormatAddress;
            }
            else
            {
                string address = string.Empty;
                if (!string.IsNullOrWhiteSpace(routeJob.HouseNumber))
                {
                    address = $"{routeJob.HouseNumber} ";
                }

                View.FindViewById<TextView>(Resource.Id.customerLocationAddress).Text = $"{address}{routeJob.Address}";
            }

            View.FindViewById<TextView>(Resource.Id.bottom_order_details_customer_telephone).Text = routeJob.TelNo;

            View.FindViewById<TextView>(Resource.Id.contact_name_value).Text = routeJob.ContactName;
            View.FindViewById<TextView>(Resource.Id.contact_phone_number_value).Text = routeJob.ContactPhone;
            View.FindViewById<TextView>(Resource.Id.contact_other_phone_numbers_value).Text = routeJob.ContactOtherPhone;

            // ActionDescription is preferred, and JobTypeDescription is used only when
            // ActionDescription is null or empty.
            this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_job_type_value_lbl).Text = !string.IsNullOrEmpty(routeJob.ActionDescription) ? routeJob.ActionDescription : routeJob.JobTypeDescription;

            // Blank notes hide the whole notes section. Nothing in this page sets the section back
            // to Visible when notes appear on a later refresh.
            if (string.IsNullOrWhiteSpace(routeJob.Notes))
            {
                if (this.View.FindViewById<LinearLayout>(Resource.Id.notesSection) != null)
                {
                    this.View.FindViewById<LinearLayout>(Resource.Id.notesSection).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                View.FindViewById<TextView>(Resource.Id.delivery_info_section_notes_value_lbl).Text = routeJob.Notes;
            }

            // The read-only driver notes label is filled before the visibility step below reads
            // its text to decide whether to hide it.
            View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_value_lbl).Text = routeJob.DriverNotes;

            // Writing Text fires the TextChanged handlers below, which push the same value back
            // through DriverNotesChanged and DriverFeedbackChanged.
            driverNotes.Text = routeJob.DriverNotes;
            driverFeedback.Text = routeJob.DriverFeedback;

            // PONumber fills the service option label and ReleaseNumber fills the how often label.
            View.FindViewById<TextView>(Resource.Id.delivery_info_section_service_option_value_lbl).Text = routeJob.PONumber;
            View.FindViewById<TextView>(Resource.Id.delivery_info_section_how_often_value_lbl).Text = routeJob.ReleaseNumber;

            // The yard section is handled only when all three layouts exist in the inflated
            // layout.
            if (yardLocationLayout != null
                && returnToLocationSpinnerLayout != null
                && tipLocationSpinnerLayout != null)
            {
                // The yard and location sections are shown only when there are at least two tip
                // locations. Otherwise they keep whatever visibility the layout or an earlier
                // refresh gave them.
                if (tipLocations?.Count > 1)
                {
                    // SwapAndRemove shows the tip location only, CollectAndDeliver shows both
                    // locations, YardToSite shows the return location only, and every other job
                    // type hides the yard section.
                    switch (routeJob.JobType)
                    {
                        case JobType.SwapAndRemove:
                            yardLocationLayout.Visibility = ViewStates.Visible;
                            tipLocationSpinnerLayout.Visibility = ViewStates.Visible;
                            returnToLocationSpinnerLayout.Visibility = ViewStates.Gone;
                            break;
                        case JobType.CollectAndDeliver:
                            yardLocationLayout.Visibility = ViewStates.Visible;
                            tipLocationSpinnerLayout.Visibility = ViewStates.Visible;
                            returnToLocationSpinnerLayout.Visibility = ViewStates.Visible;
                            break;
                        case JobType.YardToSite:
                            yardLocationLayout.Visibility = ViewStates.Visible;
                            returnToLocationSpinnerLayout.Visibility = ViewStates.Visible;
                            tipLocationSpinnerLayout.Visibility = ViewStates.Gone;
                            break;
                        default:
                            yardLocationLayout.Visibility = ViewStates.Gone;
                            tipLocationSpinnerLayout.Visibility = ViewStates.Gone;
                            returnToLocationSpinnerLayout.Visibility = ViewStates.Gone;
                            break;
                    }
                }
            }

            // With separate feedback notes, both editors stay and the driver notes editor is
            // hidden, leaving a read-only notes label that is itself hidden when empty. Without
            // them, the feedback editor and the driver notes tab are hidden.
            if (routeJob.UseSeparateDriverFeedbackNotes)
            {
                // The editable driver notes and their input label are hidden, so only the
                // read-only label can show driver notes.
                this.View.FindViewById<EditText>(Resource.Id.driverNotesInputText).Visibility = ViewStates.Gone;
                this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_input_lbl).Visibility = ViewStates.Gone;

                // Checks the text just copied from routeJob.DriverNotes. Blank notes hide both the
                // value and its caption.
                if (string.IsNullOrWhiteSpace(this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_value_lbl).Text))
                {
                    this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_value_lbl).Visibility = ViewStates.Gone;
                    this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_label).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                // Without separate feedback notes, the read-only notes, the feedback editor and
                // the driver notes tab all go, leaving the driver notes editor as the single place
                // to enter notes.
                this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_value_lbl).Visibility = ViewStates.Gone;
                this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_driver_notes_label).Visibility = ViewStates.Gone;
                this.View.FindViewById<EditText>(Resource.Id.driverFeedbackInputText).Visibility = ViewStates.Gone;

                // The tab container may be absent in some layouts, but the tab label below is
                // hidden without a null check.
                var andBottomMForDriverNotes = this.View.FindViewById<LinearLayout>(Resource.Id.andBottomMForDriverNotes);

                if (andBottomMForDriverNotes != null)
                {
                    andBottomMForDriverNotes.Visibility = ViewStates.Gone;
                }

                this.View.FindViewById<TextView>(Resource.Id.driverNotesTextButton).Visibility = ViewStates.Gone;
            }

            // Only Recycling and CollectAndDeliver change the site detail layouts. Every other job
            // type leaves them as the layout defines them.
            switch(routeJob.JobType)
            {
                case JobType.Recycling:
                    this.View.FindViewById<LinearLayout>(Resource.Id.customerSiteDetailsLayout).Visibility = ViewStates.Gone;
                    this.View.FindViewById<LinearLayout>(Resource.Id.destinationSiteDetailsLayout).Visibility = ViewStates.Gone;
                    this.View.FindViewById<LinearLayout>(Resource.Id.siteDetailsLayout).Visibility = ViewStates.Visible;
                    // Recycling swaps the customer and destination blocks for a single site block
                    // built around the disposal site.
                    var disposalSites = DataContext?.GetDisposalSites();
                    var siteName = this.View.FindViewById<TextView>(Resource.Id.site_name_value);
                    // The disposal site is matched on SupplierSiteId against the job's
                    // DefaultDisposalSiteId. The first match wins, and no match leaves
                    // disposalSite null.
                    var disposalSite = disposalSites?.FirstOrDefault(s => s.SupplierSiteId == routeJob.DefaultDisposalSiteId);
                    // Shows the "no site" text when the disposal site list is missing, when no
                    // site matches DefaultDisposalSiteId, or when the matched site has a blank
                    // name.
                    siteName.Text = (disposalSites == null || string.IsNullOrWhiteSpace(disposalSite?.SiteName))
                                    ? Resources.GetString(Resource.String.OverviewPage_NoSite)
                                    : disposalSite?.SiteName;
                    // Always true here, since this case only runs for Recycling jobs.
                    if (routeJob.JobType == JobType.Recycling)
                    {
                        // For recycling, the two waste titles are relabelled with the site eway id
                        // and the site wtn code strings.
                        this.View.FindViewById<TextView>(Resource.Id.wasteAddressTitle).Text = GetString(Resource.String.site_eway_id);
                        this.View.FindViewById<TextView>(Resource.Id.wasteCarrierTitle).Text = GetString(Resource.String.site_wtn_code);
                    }
                    var wasteManagementLicenseNumber = 
                        this.View.FindViewById<TextView>(Resource.Id.waste_management_license_value);
                    // The licence shown comes first from the matched disposal site. If none is
                    // found, it falls back to the destination's own licence for an external
                    // destination, or else to the company outlet's licence.
                    wasteManagementLicenseNumber.Text = disposalSite?.WasteCarrierLicenceNumber 
                                                        ?? (routeJob.IsDestinationSupplierSiteExternal 
                                                            ? routeJob.DestinationWasteManagementLicenseNumber 
                                                            : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense);

                    // With no matched disposal site the address label becomes null, which shows as
                    // empty.
                    this.View.FindViewById<TextView>(Resource.Id.site_address_value).Text = disposalSite?.AddressAsOneLine;
                    // SICCodeDescription fills the site waste code label and EWCCode fills the
                    // waste carrier label below.
                    this.View.FindViewById<TextView>(Resource.Id.site_waste_code_value).Text = routeJob.SICCodeDescription;
                    this.View.FindViewById<TextView>(Resource.Id.waste_carrier_value).Text = routeJob.EWCCode;

                    // The waste producer fields come straight from the job's customer site values.
                    this.View.FindViewById<TextView>(Resource.Id.waste_producer_sic_code_value).Text = routeJob.CustomerSiteSICCode;
                    this.View.FindViewById<TextView>(Resource.Id.waste_producer_sic_code_description_value).Text = routeJob.CustomerSiteSICDescription;
                    this.View.FindViewById<TextView>(Resource.Id.waste_producer_epa_id_value).Text = routeJob.CustomerEPAId;
                    this.View.FindViewById<TextView>(Resource.Id.waste_producer_waste_carrier_number_value).Text = routeJob.CustomerSiteWasteCarrierLicense;
                    break;
                case JobType.CollectAndDeliver:
                    // Destination details replace the customer site details only when a
                    // destination site name is present. Without one, the layout is left untouched.
                    if (!string.IsNullOrWhiteSpace(routeJob.DestinationSiteName))
                    {
                        // The destination and site blocks are shown, and the customer site and
                        // transport blocks are hidden, so the page shows where the load goes.
                        this.View.FindViewById<LinearLayout>(Resource.Id.destinationSiteDetailsLayout).Visibility = ViewStates.Visible;
                        this.View.FindViewById<LinearLayout>(Resource.Id.siteDetailsLayout).Visibility = ViewStates.Visible;
                        this.View.FindViewById<LinearLayout>(Resource.Id.customerSiteDetailsLayout).Visibility = ViewStates.Gone;
                        this.View.FindViewById<LinearLayout>(Resource.Id.overviewTransportDetailsLayout).Visibility = ViewStates.Gone;

                        this.View.FindViewById<TextView>(Resource.Id.delivery_site_name_value).Text = routeJob.DestinationSiteName;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_address_value).Text = routeJob.DestinationLocation?.FullAddress;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_contact_name_value).Text = routeJob.DestinationLocation?.Contact?.Name;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_contact_number_value).Text = routeJob.DestinationLocation?.Contact?.PhoneNumber;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_secondary_contact_number_value).Text = routeJob.DestinationLocation?.Contact?.OtherPhoneNumber;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_sic_code_value).Text = routeJob.DestinationSiteSICCode;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_sic_description_value).Text = routeJob.DestinationSiteSICCodeDescription;
                        // An external destination shows its own licence number. Otherwise the
                        // company outlet's licence is shown, the same rule used as the recycling
                        // fallback.
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_waste_management_license_number_value).Text = routeJob.IsDestinationSupplierSiteExternal ? routeJob.DestinationWasteManagementLicenseNumber : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense;
                        this.View.FindViewById<TextView>(Resource.Id.destination_site_waste_carrier_licence_number_value).Text = routeJob.DestinationWasteCarrierLicenseNumber;

                        this.View.FindViewById<TextView>(Resource.Id.source_site_sic_code_value).Text = routeJob.SourceSiteSICCode;
                        this.View.FindViewById<TextView>(Resource.Id.source_site_sic_description_value).Text = routeJob.SourceSiteSICCodeDescription;
                        // The source side uses the same external or company outlet choice, based
                        // on IsSourceSupplierSiteExternal.
                        this.View.FindViewById<TextView>(Resource.Id.source_site_waste_management_license_number_value).Text = routeJob.IsSourceSupplierSiteExternal ? routeJob.SourceWasteManagementLicenseNumber : DataContext?.RouteJobCompanyOutlet?.CompanyOutletWasteManagementLicense;
                        this.View.FindViewById<TextView>(Resource.Id.source_site_waste_carrier_licence_number_value).Text = routeJob.SourceWasteCarrierLicenseNumber;
                    }

                    break;
            }

            // Requires both a non-empty service description and an existing layout before the
            // section is shown and filled.
            if (!string.IsNullOrEmpty(routeJob.ServiceDescription)
                && serviceDescriptionLayout != null)
            {
                serviceDescriptionLayout.Visibility = ViewStates.Visible;
                this.View.FindViewById<TextView>(Resource.Id.delivery_info_section_service_option_lbl).Text = routeJob.ServiceDescription;
            }            

            // Only the first container work item drives the container type description and the
            // spinner's selection. The entity's own Description is used when its type is not in
            // the list.
            if (routeJob.ContainerWorkItems?.Count > 0)
            {
                // The first work item is used even when several exist.
                var container = routeJob.ContainerWorkItems[0];
                // Container types are matched on GetId against the work item's ContainerTypeId. If
                // the description view is missing from the layout, this assignment throws.
                var containerType = containerTypes.FirstOrDefault(x => x.GetId() == container.ContainerTypeId);
                containerTypeDescription.Text = containerType != null ? containerType.Description : container.Description;

                // A second lookup finds the position, which maps straight to a spinner position
                // because the container type adapter has no leading entry. A miss leaves the
                // current selection unchanged.
                var index = containerTypes.FindIndex(x => x.GetId() == container.ContainerTypeId);
                if (index >= 0 && index < containerTypes.Count)
                {
                    containerTypeSpinner.SetSelection(index);
                }
            }

            // Payment types are reloaded before the payment section reads them to resolve the
            // job's PaymentTypeId.
            this.PaymentTypes.Clear();
            this.PaymentTypes.AddRange(DataContext.GetPaymentTypes());

            // The payment section appears only when three things hold: the job shows payment
            // details, it has an intended price, and the app configuration enables payment info on
            // mobile. If any of these fails, both the payment tab header and its body are hidden.
            if (DataContext.RouteJob.ShowPaymentDetails
                && DataContext.RouteJob.PriceIntendedIncVAT != null
                && ApplicationManager.Instance.GetConfiguration().ShowPaymentInfoOnMobile)
            {
                // A null IsPaid counts as unpaid and shows the inactive payment icon.
                if (DataContext.RouteJob.IsPaid ?? false)
                {
                    sourcePayment.FindViewById<ImageView>(Resource.Id.paymentStatusIconImage).SetImageResource(Resource.Drawable.payment_icon_active_24px);
                }
                else
                {
                    sourcePayment.FindViewById<ImageView>(Resource.Id.paymentStatusIconImage).SetImageResource(Resource.Drawable.payment_icon_inactive_24px);
                }

                // Balance is cast to double and formatted as currency in the device culture. For
                // example, 12.5 in en-GB shows as £12.50.
                sourcePayment.FindViewById<TextView>(Resource.Id.totalValueToPayLabel).Text = ((double)DataContext.RouteJob.Balance).ToString("C", CultureInfo.CurrentCulture);

                // A missing or unknown payment type shows the error string instead of a blank
                // description.
                if (DataContext.RouteJob.PaymentTypeId != null)
                {
                    // The first payment type with a matching id gives the description. An id with
                    // no match falls to the error string below.
                    var paymentType = this.PaymentTypes.FirstOrDefault(m => m.PaymentTypeId == DataContext.RouteJob.PaymentTypeId);
                    if (paymentType != null)
                    {
                        sourcePayment.FindViewById<TextView>(Resource.Id.paymentMethodDescriptionLabel).Text = paymentType.Description;
                    }
                    else
                    {
                        sourcePayment.FindViewById<TextView>(Resource.Id.paymentMethodDescriptionLabel).Text = Resources.GetString(Resource.String.AccountSettingsPage_Error);
                    }
                }
                else
                {
                    sourcePayment.FindViewById<TextView>(Resource.Id.paymentMethodDescriptionLabel).Text = Resources.GetString(Resource.String.AccountSettingsPage_Error);
                }
            }
            else
            {
                // The header may be missing in some layouts. The body is hidden without a check,
                // and nothing in this page makes either Visible again on a later refresh.
                LinearLayout paymentMethodHeader = this.View.FindViewById<LinearLayout>(Resource.Id.andBottomMForPayment);
                if (paymentMethodHeader != null)
                {
                    paymentMethodHeader.Visibility = ViewStates.Gone;
                }

                sourcePayment.Visibility = ViewStates.Gone;
            }

            // These helpers run after the lists load, because SetMaterial and SetJobReason look up
            // materials, customer materials and reasons from the fields set above.
            SetContainerType(routeJob);

            SetMaterial(routeJob);

            SetJobReason(routeJob);

            // Visibility is set before the enabled state. Both apply only to Empty and
            // EmptyAndReplace jobs, and read-only mode comes after them.
            ShowOrHideReclassify(routeJob);

            EnableOrDisableReclassify(routeJob);
            
            // Runs last so the read-only state also covers the views enabled earlier in this
            // refresh, including the reclassify button.
            this.SetReadOnlyMode();
        }

        /// <summary>
        /// Going back from this page is never valid.
        /// </summary>
        public override bool IsBackValid() => false;

        /// <summary>
        /// The declaration is required only while its layout is Visible. For example, a Visible
        /// layout with an unticked box returns false, while a Gone layout returns true whatever the
        /// box holds.
        /// </summary>
        public override bool IsNextValid()
        {
            if (checkboxLayout.Visibility == ViewStates.Visible && !checkbox.Checked)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The page is read-only until the job has started, and again once the job is not
        /// actionable, has a valid customer signature, or its route group is read-only.
        /// </summary>
        public override bool IsReadOnly() 
            => !this.DataContext.RouteJob.StartTime.HasValue 
               || !this.DataContext.RouteJob.IsActionable 
               || this.DataContext.RouteJob.IsCustomerSignatureValid
               || this.DataContext.RouteJob.IsRouteGroupReadonly;

        /// <summary>
        /// Runs when the driver moves on from this page.
        /// </summary>
        public override void DoPageNextSpecificOperations()
        {
            // The container location action is updated before the page-next event is tracked under
            // this page's class name.
            this.DataContext.UpdateContainerLocationAction();
            // The tracked name is the runtime type name, so a subclass is tracked under its own
            // name.
            this.DataContext.TrackedPageNext?.Invoke(this.GetType().Name);
        }

        /// <summary>
        /// No page-specific work is needed on back, and IsBackValid already refuses it.
        /// </summary>
        public override void DoPageBackSpecificOperations()
        {
        }

        /// <summary>
        /// IsReadOnly is evaluated on every call, so the page follows the job's current start time,
        /// actionable, signature and route group state.
        /// </summary>
        protected override void SetReadOnlyMode()
        {
            // Only views inside nestedContent are enabled or disabled by the helper. Views outside
            // it keep their own state.
            var pageContent = this.View.FindViewById<LinearLayout>(Resource.Id.nestedContent);
            ReadOnlyModeHelper.EnableDisablePage(pageContent, this.IsReadOnly());
        }

        /// <summary>
        /// The adapter binds to the containerTypes instance it is given. Later calls only notify
        /// it, so a replaced list is not picked up.
        /// </summary>
        protected void SetContainerTypes()
        {
            // The adapter is created only on the first call, and later calls go to the notify
            // branch.
            if (containerTypeSpinner.Adapter == null)
            {
                // The adapter uses the parent fragment's activity as its context, so the page must
                // be hosted inside a parent fragment. Each item shows the container type's
                // Description.
                var containerTypeTextAdapter = new ObjectToStringArrayAdapter<ContainerTypeEntity>(this.ParentFragment.Activity, global::Android.Resource.Layout.SimpleSpinnerItem, containerTypes, x => x.Description);
                containerTypeTextAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                containerTypeSpinner.Adapter = containerTypeTextAdapter;
            }
            else 
            {
                (this.containerTypeSpinner.Adapter as ObjectToStringArrayAdapter<ContainerTypeEntity>).NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// A null list skips both creating and notifying the adapter, so the spinner keeps whatever
        /// adapter and items it already had.
        /// </summary>
        protected void SetTipLocations()
        {
            if (tipLocations != null)
            {
                if (tipLocationSpinner.Adapter == null)
                {
                    // emptyItem: true asks the adapter for an extra empty entry alongside the
                    // locations.
                    var locationTextAdapter = new ObjectToStringArrayAdapter<TipLocationEntity>(this.ParentFragment.Activity, global::Android.Resource.Layout.SimpleSpinnerItem, tipLocations, x => x.Description, emptyItem: true);

                    locationTextAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    tipLocationSpinner.Adapter = locationTextAdapter;
                }
                else
                {
                    (this.tipLocationSpinner.Adapter as ObjectToStringArrayAdapter<TipLocationEntity>).NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// The return-to spinner gets its own adapter over the same tipLocations list, built the
        /// same way as the tip location adapter.
        /// </summary>
        protected void SetReturnToLocations()
        {
            if (tipLocations != null)
            {
                if (returnToLocationSpinner.Adapter == null)
                {
                    var locationTextAdapter = new ObjectToStringArrayAdapter<TipLocationEntity>(this.ParentFragment.Activity, global::Android.Resource.Layout.SimpleSpinnerItem, tipLocations, x => x.Description, emptyItem: true);

                    locationTextAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    returnToLocationSpinner.Adapter = locationTextAdapter;
                }
                else
                {
                    (this.returnToLocationSpinner.Adapter as ObjectToStringArrayAdapter<TipLocationEntity>).NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Picks the spinner position for a location id by searching tipLocations with GetId. Both
        /// location spinners use it with different ids.
        /// </summary>
        private void SetSelectedLocation(Spinner spinner, int? locationSpinnerId)
        {
            // With no locations or no id, the spinner falls back to position 0.
            if(tipLocations != null && locationSpinnerId != null)
            {
                // FindIndex returns -1 when no location matches the id, and that -1 is passed
                // straight to SetSelection.
                var index = tipLocations.FindIndex(x => x.GetId() == locationSpinnerId.Value);
                spinner.SetSelection(index);
            }
            else
            {
                // Position 0 is chosen when there is no list or no id to look for.
                spinner.SetSelection(0);
            }
        }

        /// <summary>
        /// Builds a separate list of strings for the adapter on the first call only. Later calls
        /// notify that adapter, which still shows the strings copied at creation.
        /// </summary>
        private void SetJobReasons()
        {
            if (jobReasonSpinner.Adapter == null)
            {
                // The "no job reason" text always comes first, which gives the offset of one used
                // by the selection handler and by SetJobReason.
                var strJobReasons = new List<string>();
                strJobReasons.Add(this.Resources.GetString(Resource.String.OverviewPage_NoJobReason));
                if (jobReasons?.Count > 0)
                {
                    strJobReasons.AddRange(jobReasons.Select(r => r.Description));
                }

                // A plain string ArrayAdapter is used, so the spinner knows only the labels, and
                // the selection handler maps positions back to jobReasons.
                var jobReasonTextAdapter = new ArrayAdapter<string>(this.ParentFragment.Activity, global::Android.Resource.Layout.SimpleSpinnerItem, strJobReasons);
                jobReasonTextAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                jobReasonSpinner.Adapter = jobReasonTextAdapter;
            }
            else
            {
                (this.jobReasonSpinner.Adapter as ArrayAdapter<string>).NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Reclassify is enabled only for Empty and EmptyAndReplace jobs that have started, are
        /// actionable, are not in a read-only route group, and have neither a valid customer
        /// signature nor a valid driver signature.
        /// </summary>
        private void EnableOrDisableReclassify(RouteJobEntity routeJob)
        {
            // Refresh passes DataContext.RouteJob as routeJob, so the conditions mixing the two
            // read the same job.
            if (routeJob.StartTime.HasValue
                && this.DataContext.RouteJob.IsActionable
                && !this.DataContext.RouteJob.IsRouteGroupReadonly
                && (routeJob.JobType == JobType.EmptyAndReplace || routeJob.JobType == JobType.Empty)
                && !routeJob.IsCustomerSignatureValid
                && !routeJob.IsDriverSignatureValid)
            {
                this.reclassifyButton.Enabled = true;
            }
            else
            {
                this.reclassifyButton.Enabled = false;
            }
        }

        private void ShowOrHideReclassify(RouteJobEntity routeJob)
        {
            // The reclassify button is visible only for Empty and EmptyAndReplace jobs, the same
            // two types for which EnableOrDisableReclassify can enable it.
            if (routeJob.JobType == JobType.EmptyAndReplace || routeJob.JobType == JobType.Empty)
            {
                this.reclassifyButton.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible, not Gone, so the button keeps its space in the layout.
                this.reclassifyButton.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Chooses how the container type is shown for each job type: the editable spinner, a fixed
        /// description, or separate delivered and removed descriptions taken from the matching work
        /// items.
        /// </summary>
        private void SetContainerType(RouteJobEntity routeJob)
        {
            // Every branch only sets visibility or text, and none undoes what another branch did.
            // A view hidden for one job type stays hidden if the same page later shows another
            // type.
            switch (routeJob.JobType)
            {
                case JobType.YardToSite:
                    this.containerTypeSpinner.Visibility = ViewStates.Gone;
                    this.containerTypeDescription.Visibility = ViewStates.Visible;
                    break;
                case JobType.CollectAndDeliver:
                    this.containerTypeLayout.Visibility = ViewStates.Gone;
                    break;
                case JobType.Swap:
                case JobType.Other:
                case JobType.WalkBy:
                case JobType.Yard:
                    this.containerTypeLayout.Visibility = ViewStates.Gone;
                    break;
                case JobType.SwapAndRemove:
                    this.containerTypeLayout.Visibility = ViewStates.Gone;
                    if (routeJob.ContainerWorkItems?.Count > 0)
                    {
                        // The first Swap work item, compared with Equals on its work type,
                        // provides the delivered container's description.
                        var container =
                            routeJob.ContainerWorkItems.FirstOrDefault(c => c.WorkType.Equals(ContainerWorkEntity
                                .ContainerWorkType.Swap));
                        if (container != null && deliveredContainerTypeLayout != null)
                        {
                            deliveredContainerTypeLayout.Visibility = ViewStates.Visible;
                            deliveredContainerTypeDescription.Text = container.Description;
                        }
                    }
                    break;
                case JobType.EmptyAndReplace:
                    this.containerTypeLayout.Visibility = ViewStates.Gone;
                    if (routeJob.ContainerWorkItems?.Count > 0)
                    {
                        var container =
                            routeJob.ContainerWorkItems.FirstOrDefault(c => c.WorkType.Equals(ContainerWorkEntity
                                .ContainerWorkType.Swap));
                        if (container != null && deliveredContainerTypeLayout != null)
                        {
                            deliveredContainerTypeLayout.Visibility = ViewStates.Visible;
                            deliveredContainerTypeDescription.Text = container.Description;
                        }


                        // The first Empty work item provides the removed container's description.
                        // An EmptyAndReplace job can show both the delivered and removed sections.
                        var removedContainer = routeJob.ContainerWorkItems.FirstOrDefault(c =>
                            c.WorkType.Equals(ContainerWorkEntity.ContainerWorkType.Empty));
                        if (removedContainer != null && removedContainerTypeLayout != null)
                        {
                            removedContainerTypeLayout.Visibility = ViewStates.Visible;
                            removedContainerTypeDescription.Text = removedContainer.Description;
                        }
                    }
                    break;
                case JobType.Return:
                    this.containerTypeLayout.Visibility = ViewStates.Gone;
                    if (routeJob.ContainerWorkItems?.Count > 0)
                    {
                        // Return jobs show only the removed container, taken from the first Empty
                        // work item.
                        var container = routeJob.ContainerWorkItems.FirstOrDefault(c =>
                            c.WorkType.Equals(ContainerWorkEntity.ContainerWorkType.Empty));
                        if (container != null && removedContainerTypeLayout != null)
                        {
                            removedContainerTypeLayout.Visibility = ViewStates.Visible;
                            removedContainerTypeDescription.Text = container.Description;
                        }
                    }
                    break;
                // Empty jobs show the fixed description instead of the spinner, the same as
                // YardToSite, but keep the surrounding layout.
                case JobType.Empty:
                    this.containerTypeSpinner.Visibility = ViewStates.Gone;
                    this.containerTypeDescription.Visibility = ViewStates.Visible;
                    break;
                // Only job types not listed above get the editable container type spinner.
                default:
                    this.containerTypeSpinner.Visibility = ViewStates.Visible;
                    this.containerTypeDescription.Visibility = ViewStates.Gone;
                    break;
            }
        }

        private void SetJobReason(RouteJobEntity routeJob)
        {
            // The job reason section is handled only when the layout contains it.
            LinearLayout containerJobReasonSection = this.View.FindViewById<LinearLayout>(Resource.Id.containerJobReasonSection);
            if (containerJobReasonSection != null)
            {
                switch (routeJob.JobType)
                {
                    case JobType.Empty:
                    case JobType.Return:
                    case JobType.SwapAndRemove:
                    case JobType.EmptyAndReplace:
                    {
                        // For example, two reasons on a container job show an enabled spinner, a
                        // single reason shows it disabled, and no reasons or a job that is not a
                        // container job hide the section.
                        bool showJobReason = this.jobReasons != null &&
                                             this.jobReasons.Count > 0 &&
                                             routeJob.IsContainerJob;

                        // Visibility is set from the flag here, and set again to Visible inside
                        // the branch below.
                        containerJobReasonSection.Visibility = showJobReason.ToVisibility();
                        if (showJobReason)
                        {
                            containerJobReasonSection.Visibility = ViewStates.Visible;

                            // jobReasons is indexed from 0, but the spinner has a leading "no
                            // reason" entry, hence the +1 below. A job whose JobReasonId is not in
                            // the list leaves the current selection as it is.
                            var jobReasonIndex =
                                this.jobReasons.FindIndex(x => x.ReasonId == routeJob.JobReasonId);

                            if (jobReasonIndex >= 0)
                            {
                                this.jobReasonSpinner.SetSelection(jobReasonIndex + 1);
                            }

                            // With a single reason the spinner is disabled. The driver can still
                            // see that reason but cannot change it.
                            this.jobReasonSpinner.Enabled = this.jobReasons.Count > 1;
                        }
                        
                        break;
                    }

                    // These types hide the section. A job type in neither group, such as
                    // Recycling, leaves it as it was.
                    case JobType.WalkBy:
                    case JobType.Yard:
                    case JobType.Swap:
                    case JobType.YardToSite:
                    case JobType.Other:
                    case JobType.CollectAndDeliver:
                        containerJobReasonSection.Visibility = ViewStates.Gone;
                        break;
                }
            }
        }

        private void SetMaterial(RouteJobEntity routeJob)
        {
            // The material section is handled only when the layout contains it.
            LinearLayout materialSection = this.View.FindViewById<LinearLayout>(Resource.Id.materialSection);
            if (materialSection != null)
            {
                switch (routeJob.JobType)
                {
                    case JobType.Swap:
                    case JobType.Return:
                    case JobType.SwapAndRemove:
                    case JobType.EmptyAndReplace:
                    case JobType.Empty:
                    case JobType.YardToSite:
                    case JobType.CollectAndDeliver:
                        {
                            // The material is matched by MaterialId, and the first match is used.
                            // A null materials list behaves like no match.
                            var material = materials?.FirstOrDefault(m => m.MaterialId == routeJob.MaterialId);
                            // The section is hidden only when the material is not in the list and
                            // the job has no free-text material description.
                            materialSection.Visibility = material == null && string.IsNullOrWhiteSpace(routeJob.MaterialDescription) ? ViewStates.Gone : ViewStates.Visible;
                            if (material != null)
                            {
                                var customerMaterial = customerMaterials?.FirstOrDefault(x =>
                                    x.MaterialId == material.MaterialId && x.CustomerId == routeJob.CustomerId);
                                // The customer-specific material name is prefixed only for Swap
                                // jobs. Every other type shows the plain material description.
                                this.View.FindViewById<TextView>(Resource.Id.material).Text =
                                    customerMaterial != null && routeJob.JobType == JobType.Swap
                                    ? customerMaterial.MaterialDescription + " - " + material.Description
                                    : material.Description;
                            }
                            else
                            {
                                // Without a matching material, the free-text description is shown,
                                // and that happens only when the section was kept Visible above.
                                this.View.FindViewById<TextView>(Resource.Id.material).Text = routeJob.MaterialDescription;
                            }

                            break;
                        }
                    // These types, and any type not listed here such as Recycling, leave the
                    // material section and its text as they were.
                    case JobType.WalkBy:
                    case JobType.Yard:
                    case JobType.Other:
                        break;
                }
            }
        }
    }
}
