/*
 * Shows the details of one street job and lets the user edit its container tags, quantity, weight,
 * material and no-weight reason. The hosting activity, cast to IStreetJobContext, holds the shared
 * state: the job, the disposal site, the material and reason lists and the current selections.
 * OnCreateView fills the layout once, decides which sections are visible from the job's flags and
 * action type, and attaches text handlers that write edits straight back into the job object.
 * OnResume loads both spinners and subscribes to the spinners and to the context's change
 * callbacks, and OnPause removes those same subscriptions. Selections therefore flow both ways: a
 * spinner pick is pushed to the context, and a context change moves the spinner.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Street
{
    using Fragment = AndroidX.Fragment.App.Fragment;

    /// <summary>
    /// Implements the same context and view interfaces it reads from; the material and reason
    /// getters and setters pass through to DataContext, so this fragment keeps no selection state
    /// of its own beyond the lists behind the spinners.
    /// </summary>
    public class StreetJobDetailsFragment : Fragment, IStreetJobContext, IMaterialView, INoWeightReasonView
    {
        /// <summary>
        /// Casts the host activity on every access, so the host must implement IStreetJobContext or
        /// the cast throws InvalidCastException; while the fragment is detached, Activity is null
        /// and so is this.
        /// </summary>
        protected IStreetJobContext DataContext => (IStreetJobContext)this.Activity;
        /// <summary>
        /// Looked up on the fragment's root View by a raw numeric id on each access, so it can only
        /// be used after OnCreateView has produced a view.
        /// </summary>
        private Spinner MaterialSpinner => View.FindViewById<Spinner>(2131363607);
        /// <summary>
        /// Spinner positions index straight into this list in OnMaterialSelected, so it has to stay
        /// the list that the spinner is showing.
        /// </summary>
        private IList<MaterialEntity> Materials { get; set; }
        private Spinner NoWeightReasonSpinner => View.FindViewById<Spinner>(2131363609);
        private IList<ReasonEntity> NoWeightReasons { get; set; }
        /// <summary>
        /// Read through the context on each access; the text handlers below mutate this object, so
        /// edits land in the context's copy of the job.
        /// </summary>
        public CollectionJobEntity StreetJob => DataContext.StreetJob;
        public DisposalSupplierSiteEntity DisposalSite => DataContext.DisposalSite;

        public Action<MaterialEntity> SelectedMaterialChanged { get; set; }

        public Action<ReasonEntity> SelectedNoWeightReasonChanged { get; set; }
        /// <summary>
        /// Used only for the payment-method lookup in OnCreateView; unless it is filled before the
        /// view is created, the lookup finds nothing and the unknown-method label is shown.
        /// </summary>
        public IList<PaymentTypeEntity> PaymentTypes { get; set; }

        /// <summary>
        /// Starts every list empty so that lookups made before any data arrives find nothing
        /// instead of hitting a null list.
        /// </summary>
        public StreetJobDetailsFragment()
        {
            Materials = new List<MaterialEntity>();
            NoWeightReasons = new List<ReasonEntity>();
            PaymentTypes = new List<PaymentTypeEntity>();
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            global::Android.Views.View view = inflater.Inflate(Resource.Layout.fragment_streetjob_details, container, false);
            // With no job, the layout is returned unfilled; OnResume returns early in the same
            // case, so no spinners are loaded and no handlers are attached.
            if (StreetJob == null) return view;

            view.FindViewById<TextView>(Resource.Id.job_ticketno).Text = StreetJob.TicketNo;
            view.FindViewById<TextView>(Resource.Id.job_action).Text = StreetJob.ActionDescription;
            view.FindViewById<TextView>(Resource.Id.job_container).Text = StreetJob.ContainerTypeDescription;

            // The payment block needs all three: the job asks for payment details, it has an
            // intended price, and the app configuration allows payment info on mobile; otherwise
            // the whole block is hidden.
            if (StreetJob.ShowPaymentDetails && StreetJob.PriceIntendedIncVAT != null
                                       && ApplicationManager.Instance.GetConfiguration().ShowPaymentInfoOnMobile)
            {
                LinearLayout paymentInfoLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjoblist_payment_info);
                // The amount below reads Balance.Value, so Balance must have a value whenever this
                // branch runs; it is formatted as currency in the device's current culture.
                if (StreetJob.IsPaid)
                {
                    (paymentInfoLayout).FindViewById<ImageView>(Resource.Id.streetjoblist_payment_icon).SetImageResource(Resource.Drawable.ic_paid);
                }
                else
                {
                    (paymentInfoLayout).FindViewById<ImageView>(Resource.Id.streetjoblist_payment_icon).SetImageResource(Resource.Drawable.ic_notpaid);
                }

                (paymentInfoLayout).FindViewById<TextView>(Resource.Id.streetjoblist_payment_amount).Text = ((double)StreetJob.Balance
                    .Value).ToString("C", CultureInfo.CurrentCulture);
                // A missing PaymentTypeId and an id with no match in PaymentTypes both end in the
                // same unknown-payment-method label.
                if (StreetJob.PaymentTypeId != null)
                {
                    // FirstOrDefault takes the first payment type with a matching id if the list
                    // holds duplicates.
                    var paymentType = PaymentTypes.FirstOrDefault(m => m.PaymentTypeId == StreetJob.PaymentTypeId);
                    if (paymentType != null)
                    {
                        (paymentInfoLayout).FindViewById<TextView>(Resource.Id.streetjoblist_payment_method).Text = paymentType.Description;
                    }
                    else
                    {
                        (paymentInfoLayout).FindViewById<TextView>(Resource.Id.streetjoblist_payment_method).Text = GetString(Resource.String.label_unknownpaymentmethod);
                    }
                }
                else
                {
                    (paymentInfoLayout).FindViewById<TextView>(Resource.Id.streetjoblist_payment_method).Text = GetString(Resource.String.label_unknownpaymentmethod);
                }
            }
            else
            {
                LinearLayout paymentInfoLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjoblist_payment_info);
                paymentInfoLayout.Visibility = ViewStates.Gone;
            }

            // The action type decides which tag editors are used: Deliver edits only the delivered
            // tag, Exchange edits both tags, Collection edits only the removed tag, and any other
            // action hides the whole tags block.
            if (StreetJob.ActionTypeEnum == ActionType.Deliver)
            {
                view.FindViewById<EditText>(Resource.Id.streetjob_delivered_container_tag).Text = StreetJob.DeliveredTag;
                view.FindViewById<EditText>(Resource.Id.streetjob_delivered_container_tag).TextChanged += (s, deliveredTagChangedEventArgs) =>
                {
                    // Each keystroke stores the delivered tag and copies it into
                    // DeviceContainerTag, so the device tag follows whatever was typed last.
                    StreetJob.DeliveredTag = deliveredTagChangedEventArgs.Text.ToString();

                    StreetJob.DeviceContainerTag = StreetJob.DeliveredTag;
                };

                // Hides the layout with this raw numeric id, which is not used by the other action
                // branches.
                view.FindViewById<LinearLayout>(2131363622).Visibility = ViewStates.Gone;
            }
            else if (StreetJob.ActionTypeEnum == ActionType.Exchange)
            {
                view.FindViewById<EditText>(Resource.Id.streetjob_delivered_container_tag).Text = StreetJob.DeliveredTag;
                view.FindViewById<EditText>(Resource.Id.streetjob_delivered_container_tag).TextChanged += (s, deliveredTagChangedEventArgs) =>
                {
                    StreetJob.DeliveredTag = deliveredTagChangedEventArgs.Text.ToString();

                    // In an exchange the device container tag follows the delivered tag; the
                    // removed-tag handler below updates only RemovedTag.
                    StreetJob.DeviceContainerTag = StreetJob.DeliveredTag;
                };

                view.FindViewById<EditText>(Resource.Id.streetjob_removed_container_tag).Text = StreetJob.RemovedTag;
                view.FindViewById<EditText>(Resource.Id.streetjob_removed_container_tag).TextChanged += (s, removedTagChangedEventArgs) =>
                {
                    StreetJob.RemovedTag = removedTagChangedEventArgs.Text.ToString();
                };
            }
            else if (StreetJob.ActionTypeEnum == ActionType.Collection)
            {
                view.FindViewById<EditText>(Resource.Id.streetjob_removed_container_tag).Text = StreetJob.RemovedTag;
                view.FindViewById<EditText>(Resource.Id.streetjob_removed_container_tag).TextChanged += (s, removedTagChangedEventArgs) =>
                {
                    StreetJob.RemovedTag = removedTagChangedEventArgs.Text.ToString();

                    // In a collection the device container tag follows the removed tag instead.
                    StreetJob.DeviceContainerTag = StreetJob.RemovedTag;
                };

                // Hides the layout with this raw numeric id, the counterpart of the one hidden in
                // the Deliver branch.
                view.FindViewById<LinearLayout>(2131363603).Visibility = ViewStates.Gone;
            }
            else
            {
                LinearLayout tagsLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_container_tags);
                tagsLayout.Visibility = ViewStates.Gone;
            }

            LinearLayout quantityLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_quantity_layout);
            TextView quantityStatic = view.FindViewById<TextView>(Resource.Id.streetjob_quantity);
            TextView quantityEditable = view.FindViewById<TextView>(Resource.Id.streetjob_quantity_editable);

            // The read-only field uses the device culture, while the editable field uses en-US so
            // that the parse in its TextChanged handler reads the same format back; for example,
            // 2.5 shows as "2,5" under a German culture but as "2.5" in the editor.
            quantityStatic.Text = StreetJob.Quantity.ToString();
            quantityEditable.Text = Convert.ToString(StreetJob.Quantity, CultureInfo.GetCultureInfo("en-US"));

            // Visibility rules: CanAmendQuantity shows the editor; otherwise CanViewQuantity shows
            // the static value only when Quantity is above zero; in every other case the row is
            // hidden.
            if (StreetJob.CanViewQuantity || StreetJob.CanAmendQuantity)
            {
                quantityLayout.Visibility = ViewStates.Visible;
                if (StreetJob.CanAmendQuantity)
                {
                    quantityStatic.Visibility = ViewStates.Gone;
                    quantityEditable.Visibility = ViewStates.Visible;
                    quantityEditable.TextChanged += (s, quantityChangedEventArgs) =>
                    {
                        // The TryParse result is not checked, so text that fails to parse, such as
                        // an empty field or "abc", leaves quantity at 0 and Quantity is set to 0.
                        Double.TryParse(quantityChangedEventArgs.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var quantity);
                        StreetJob.Quantity = quantity;
                    };
                }
                else if (StreetJob.CanViewQuantity)
                {
                    if (StreetJob.Quantity > 0)
                    {
                        quantityStatic.Visibility = ViewStates.Visible;
                        quantityEditable.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        quantityLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    quantityLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                quantityLayout.Visibility = ViewStates.Gone;
            }

            LinearLayout weightStaticLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_weight_layout);
            LinearLayout weightEditableLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_unknown_weight_layout);
            TextView weightStatic = view.FindViewById<TextView>(Resource.Id.streetjob_weight);
            TextView weightEditable = view.FindViewById<TextView>(Resource.Id.streetjob_weight_editable);

            // Both fields show the weight rounded to two decimals, for example 12.3456 becomes
            // 12.35; with a null weight, both fields keep the text they had in the layout.
            if (StreetJob.DeviceWeight != null)
            {
                var trimmedWeight = Math.Round((double)StreetJob.DeviceWeight, 2);
                weightStatic.Text = trimmedWeight.ToString();
                weightEditable.Text = trimmedWeight.ToString(CultureInfo.GetCultureInfo("en-US"));
            }

            // CanAmendWeight shows the editor, CanViewWeight alone shows the static value only for
            // a positive weight, and with neither flag both weight rows are hidden.
            if (StreetJob.CanAmendWeight)
            {
                weightStaticLayout.Visibility = ViewStates.Gone;
                weightEditableLayout.Visibility = ViewStates.Visible;
                // Three outcomes for each edit: parseable text is stored rounded, empty text
                // clears the weight to null, and any other text is replaced with the last stored
                // weight. NumberStyles.Any also accepts thousands separators and currency symbols,
                // so "1,000" parses as 1000.
                weightEditable.TextChanged += (s, weightChangedEventArgs) =>
                {
                    var weightEditableString = weightChangedEventArgs.Text.ToString();
                    if (Decimal.TryParse(weightEditableString, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"),
                        out var weight))
                    {
                        // Decimal rounding to two places, for example 3.14159 becomes 3.14; the
                        // field itself keeps what the user typed.
                        StreetJob.DeviceWeight = Math.Round(weight, 2);
                    }
                    else if (String.IsNullOrEmpty(weightEditableString))
                    {
                        StreetJob.DeviceWeight = null;
                    }
                    else
                    {
                        ((global::Android.App.Activity)this.Activity).RunOnUiThread(() =>
                        {
                            // Rewriting the field fires TextChanged again, this time with text
                            // that parses or is empty, so the stored weight stays unchanged. For
                            // example, after "1.2" is stored, typing "1.2x" puts "1.2" back.
                            weightEditable.Text = StreetJob.DeviceWeight != null
                                ? Math.Round((double)StreetJob.DeviceWeight, 2).ToString(CultureInfo.GetCultureInfo("en-US"))
                                : String.Empty;
                        });
                    }
                    // Runs after every weight edit so that the no-weight-reason section appears or
                    // disappears as the weight crosses zero or is cleared.
                    this.ToggleNoWeightReasonsVisibility();
                };
            }
            else if (StreetJob.CanViewWeight)
            {
                weightEditableLayout.Visibility = ViewStates.Gone;
                // A weight of null or zero hides the static row even when viewing is allowed.
                if (StreetJob.DeviceWeight != null && StreetJob.DeviceWeight > 0)
                {
                    weightStaticLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    weightStaticLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                weightStaticLayout.Visibility = ViewStates.Gone;
                weightEditableLayout.Visibility = ViewStates.Gone;
            }

            LinearLayout containerTagLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_container_tag_layout);
            TextView containerTagStatic = view.FindViewById<TextView>(Resource.Id.streetjob_container_tag);
            // Set once, when the view is created, so the tag mirroring done by the editors above
            // does not refresh this label until the view is built again.
            containerTagStatic.Text = StreetJob.DeviceContainerTag;
            // Shown only when the job allows viewing the tag and the tag is not empty.
            if (StreetJob.CanViewContainerTag && !String.IsNullOrEmpty(StreetJob.DeviceContainerTag))
            {
                containerTagLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                containerTagLayout.Visibility = ViewStates.Gone;
            }

            LinearLayout locationLayout = view.FindViewById<LinearLayout>(Resource.Id.job_location);
            locationLayout.FindViewById<TextView>(Resource.Id.job_location_name).Text = StreetJob.SiteName;
            locationLayout.FindViewById<TextView>(Resource.Id.job_location_address).Text = StreetJob.Address;
            locationLayout.FindViewById<TextView>(Resource.Id.job_location_phonenumber).Text = StreetJob.TelNo;
            locationLayout.FindViewById<TextView>(Resource.Id.job_contact_name).Text = StreetJob.ContactName;
            locationLayout.FindViewById<TextView>(Resource.Id.job_contact_telephone).Text = StreetJob.ContactPhoneNumber;
            locationLayout.FindViewById<TextView>(Resource.Id.job_contact_mobile).Text = StreetJob.ContactOtherPhoneNumber;

            // For a Move, the primary location is relabelled as the collection address and the
            // destination section is filled; every other action hides the destination section.
            if (StreetJob.ActionTypeEnum == ActionType.Move)
            {
                LinearLayout destinationLayout = view.FindViewById<LinearLayout>(Resource.Id.street_job_destination_layout);
                locationLayout.FindViewById<TextView>(Resource.Id.street_job_location_type).Text = Resources.GetString(Resource.String.label_collectionaddress);
                destinationLayout.FindViewById<TextView>(Resource.Id.job_location_name).Text = StreetJob.DestinationSiteName;
                // Without a destination location, only the destination site name remains; the
                // address, phone and contact rows are all hidden.
                if (StreetJob.DestinationLocation != null)
                {
                    // The address text comes from StreetJob.DestinationAddress, while the phone
                    // number and contact come from the DestinationLocation object.
                    if (!String.IsNullOrEmpty(StreetJob.DestinationAddress))
                    {
                        destinationLayout.FindViewById<TextView>(Resource.Id.job_location_address).Text = StreetJob.DestinationAddress;
                    }
                    else
                    {
                        LinearLayout addressLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_location_address_layout);
                        addressLayout.Visibility = ViewStates.Gone;
                    }

                    if (!String.IsNullOrEmpty(StreetJob.DestinationLocation.TelNo))
                    {
                        destinationLayout.FindViewById<TextView>(Resource.Id.job_location_phonenumber).Text =
                        StreetJob.DestinationLocation.TelNo;
                    }
                    else
                    {
                        LinearLayout telNoLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_location_phonenumber_layout);
                        telNoLayout.Visibility = ViewStates.Gone;
                    }

                    if (StreetJob.DestinationLocation.Contact != null)
                    {
                        destinationLayout.FindViewById<TextView>(Resource.Id.job_contact_name).Text = StreetJob.DestinationLocation.Contact.Name;
                        destinationLayout.FindViewById<TextView>(Resource.Id.job_contact_telephone).Text = StreetJob.DestinationLocation.Contact.PhoneNumber;
                        destinationLayout.FindViewById<TextView>(Resource.Id.job_contact_mobile).Text = StreetJob.DestinationLocation.Contact.OtherPhoneNumber;
                    }
                    else
                    {
                        LinearLayout contactLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_contact_info_layout);
                        contactLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    LinearLayout addressLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_location_address_layout);
                    addressLayout.Visibility = ViewStates.Gone;

                    LinearLayout telNoLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_location_phonenumber_layout);
                    telNoLayout.Visibility = ViewStates.Gone;

                    LinearLayout contactLayout = destinationLayout.FindViewById<LinearLayout>(Resource.Id.job_contact_info_layout);
                    contactLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                LinearLayout destinationLayout = view.FindViewById<LinearLayout>(Resource.Id.street_job_destination_layout);
                destinationLayout.Visibility = ViewStates.Gone;
            }

            // The SIC row shows FormattedSICCode, but whether it is shown depends on the raw
            // SICCode.
            view.FindViewById<TextView>(Resource.Id.job_arcode).Text = StreetJob.ARAccountCode;
            view.FindViewById<TextView>(Resource.Id.job_ewccode).Text = StreetJob.EWCCode;
            view.FindViewById<TextView>(Resource.Id.job_siccode).Text = StreetJob.FormattedSICCode;
            view.FindViewById<TextView>(Resource.Id.job_sicdescription).Text = StreetJob.SICCodeDescription;
            LinearLayout arcodeLayout = view.FindViewById<LinearLayout>(Resource.Id.job_arcode_layout);
            LinearLayout ewccodeLayout = view.FindViewById<LinearLayout>(Resource.Id.job_ewccode_layout);
            LinearLayout siccodeLayout = view.FindViewById<LinearLayout>(Resource.Id.job_siccode_layout);

            // These rows are only ever switched to Visible here; when a code is empty, the row
            // keeps the visibility given by the layout.
            if (!string.IsNullOrEmpty(StreetJob.ARAccountCode))
                arcodeLayout.Visibility = ViewStates.Visible;

            if (!string.IsNullOrEmpty(StreetJob.EWCCode))
                ewccodeLayout.Visibility = ViewStates.Visible;

            if (!string.IsNullOrEmpty(StreetJob.SICCode))
                siccodeLayout.Visibility = ViewStates.Visible;

            view.FindViewById<TextView>(Resource.Id.job_notes).Text = StreetJob.Notes;

            if (!string.IsNullOrEmpty(StreetJob.Notes))
                view.FindViewById<LinearLayout>(Resource.Id.job_notes_layout).Visibility = ViewStates.Visible;

            LinearLayout disposalSiteLayout = view.FindViewById<LinearLayout>(Resource.Id.streetjob_disposalsite);
            // The disposal section is only made visible, never hidden, here; with no disposal site
            // it keeps the layout's visibility.
            if (DisposalSite != null)
            {
                disposalSiteLayout.Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.streetjob_disposal_sitename).Text = DisposalSite.SiteName;
                view.FindViewById<TextView>(Resource.Id.streetjob_disposal_address).Text = DisposalSite.AddressAsOneLine;
            }

            return view;
        }

        /// <summary>
        /// Loads both spinners and then subscribes on every resume; OnPause removes the same
        /// handlers, so they do not pile up across pause and resume cycles.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (StreetJob == null) return;

            // SetMaterials needs StreetJob for its fallback selection, which is why the null check
            // above comes first.
            SetMaterials(DataContext.GetMaterials());
            DataContext.SelectedMaterialChanged += OnSelectedMaterialChanged;
            MaterialSpinner.ItemSelected += OnMaterialSelected;

            SetNoWeightReasons(GetNoWeightReasons());
            DataContext.SelectedNoWeightReasonChanged += OnSelectedNoWeightReasonChanged;
            NoWeightReasonSpinner.ItemSelected += OnNoWeightReasonSelected;
            // Sets the initial visibility of the no-weight-reason section from the current weight,
            // before any edit has happened.
            this.ToggleNoWeightReasonsVisibility();
        }

        /// <summary>
        /// Removes exactly the four subscriptions added in OnResume, before calling the base pause.
        /// </summary>
        public override void OnPause()
        {
            DataContext.SelectedMaterialChanged -= OnSelectedMaterialChanged;
            MaterialSpinner.ItemSelected -= OnMaterialSelected;

            DataContext.SelectedNoWeightReasonChanged -= OnSelectedNoWeightReasonChanged;
            NoWeightReasonSpinner.ItemSelected -= OnNoWeightReasonSelected;
            base.OnPause();
        }

        /// <summary>
        /// The first call creates the spinner adapter over the given list; later calls only ask the
        /// existing adapter to refresh. Selection priority: the context's selected material, then
        /// the job's MaterialId if exactly one material matches it, otherwise position 0.
        /// </summary>
        public void SetMaterials(IList<MaterialEntity> materials)
        {
            Materials = materials;

            if (MaterialSpinner.Adapter == null)
            {
                ObjectToStringArrayAdapter<MaterialEntity> materialAdapter = new ObjectToStringArrayAdapter<MaterialEntity>(this.Activity, global::Android.Resource.Layout.SimpleSpinnerItem,
                    Materials, x => x.Description, null, false);

                materialAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                MaterialSpinner.Adapter = materialAdapter;
            }
            else
            {
                (MaterialSpinner.Adapter as ObjectToStringArrayAdapter<MaterialEntity>).NotifyDataSetChanged();
            }

            var selected = DataContext.GetSelectedMaterial();
            if (selected == null)
            {
                // A MaterialId that is missing from the list or appears more than once falls
                // through to the first item.
                if (Materials.Count(x => x.MaterialId == StreetJob.MaterialId) == 1)
                {
                    MaterialSpinner.SetSelection(Materials.ToList().FindIndex(x => x.MaterialId == StreetJob.MaterialId));
                }
                else
                {
                    MaterialSpinner.SetSelection(0);
                }
            }
            else
            {
                MaterialSpinner.SetSelection(Materials.ToList().FindIndex(x => x.MaterialId == selected.MaterialId));
            }
        }

        /// <summary>
        /// Moves the spinner to the material when it is in the list, and enables the spinner only
        /// when the job's CanAmendMaterial is true; with no job, the spinner is disabled.
        /// </summary>
        private void SetMaterial(int materialId)
        {
            int index = Materials.ToList().FindIndex(x => x.MaterialId == materialId);
            if (index >= 0)
            {
                MaterialSpinner.SetSelection(index);
            }

            if (StreetJob != null && StreetJob.CanAmendMaterial == true)
            {
                MaterialSpinner.Enabled = true;
            }
            else
            {
                MaterialSpinner.Enabled = false;
            }
        }

        /// <summary>
        /// The spinner position indexes Materials directly; a negative position clears the
        /// context's selection by passing null.
        /// </summary>
        private void OnMaterialSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position >= 0)
            {
                var material = Materials[e.Position];
                DataContext.SetSelectedMaterial(material);
            }
            else
            {
                DataContext.SetSelectedMaterial(null);
            }
        }

        /// <summary>
        /// Handles changes that come from the context. If the context raises this after a spinner
        /// pick, SetMaterial selects the index that is already current, and an Android spinner
        /// raises no new item-selected callback for an unchanged position, which ends the round
        /// trip.
        /// </summary>
        private void OnSelectedMaterialChanged(MaterialEntity material)
        {
            SetMaterial(material.MaterialId);
        }

        /// <summary>
        /// Pass-through so that other code holding this fragment as a material view reaches the
        /// shared context selection.
        /// </summary>
        public void SetSelectedMaterial(MaterialEntity material)
        {
            DataContext.SetSelectedMaterial(material);
        }

        public MaterialEntity GetSelectedMaterial()
        {
            return DataContext.GetSelectedMaterial();
        }

        public IList<MaterialEntity> GetMaterials()
        {
            return DataContext.GetMaterials();
        }

        /// <summary>
        /// Finds the section through the activity rather than the fragment's own view, and does
        /// nothing if the section is not found. It is hidden when the weight is positive or cannot
        /// be amended; otherwise it is shown. For example, a null weight on an amendable job shows
        /// it, because the lifted comparison null &gt; 0 is false.
        /// </summary>
        private void ToggleNoWeightReasonsVisibility()
        {
            {
                LinearLayout noWeightReasonsLayout = ((global::Android.App.Activity)this.Activity).FindViewById<LinearLayout>(Resource.Id.streetjob_noWeightReasons);
                if (noWeightReasonsLayout != null)
                {
                    ((global::Android.App.Activity)this.Activity).RunOnUiThread(() =>
                    {
                        if (StreetJob.DeviceWeight > 0 || StreetJob.CanAmendWeight == false)
                            noWeightReasonsLayout.Visibility = ViewStates.Gone;
                        else
                            noWeightReasonsLayout.Visibility = ViewStates.Visible;
                    });
                }
            }
        }

        /// <summary>
        /// Pass-through to the context's reason list; OnResume feeds the result into
        /// SetNoWeightReasons.
        /// </summary>
        public IList<ReasonEntity> GetNoWeightReasons()
        {
            return DataContext.GetNoWeightReasons();
        }

        public ReasonEntity GetSelectedNoWeightReason()
        {
            return DataContext.GetSelectedNoWeightReason();
        }

        /// <summary>
        /// Same adapter pattern as SetMaterials, but the fallback is always position 0, because the
        /// job carries no preferred reason.
        /// </summary>
        public void SetNoWeightReasons(IList<ReasonEntity> reasons)
        {
            NoWeightReasons = reasons;

            if (NoWeightReasonSpinner.Adapter == null)
            {
                ObjectToStringArrayAdapter<ReasonEntity> reasonsAdapter = new ObjectToStringArrayAdapter<ReasonEntity>(this.Activity, global::Android.Resource.Layout.SimpleSpinnerItem,
                    NoWeightReasons, x => x.Description, null, false);

                reasonsAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                NoWeightReasonSpinner.Adapter = reasonsAdapter;
            }
            else
            {
                (NoWeightReasonSpinner.Adapter as ObjectToStringArrayAdapter<ReasonEntity>).NotifyDataSetChanged();
            }

            var selected = GetSelectedNoWeightReason();
            if (selected == null)
            {
                NoWeightReasonSpinner.SetSelection(0);
            }
            else
            {
                NoWeightReasonSpinner.SetSelection(NoWeightReasons.ToList().FindIndex(x => x.ReasonId == selected.ReasonId));
            }
        }

        /// <summary>
        /// The reason must be non-null because its ReasonId is read; a reason that is not in the
        /// current list leaves the spinner where it is.
        /// </summary>
        public void SetSelectedNoWeightReason(ReasonEntity reason)
        {
            int index = NoWeightReasons.ToList().FindIndex(x => x.ReasonId == reason.ReasonId);
            if (index >= 0)
            {
                NoWeightReasonSpinner.SetSelection(index);
            }
        }

        /// <summary>
        /// Handles changes that come from the context; it stops at the same point as the material
        /// round trip, because re-selecting the current index raises no new callback.
        /// </summary>
        private void OnSelectedNoWeightReasonChanged(ReasonEntity reason)
        {
            SetSelectedNoWeightReason(reason);
        }

        /// <summary>
        /// The position indexes NoWeightReasons directly, mirroring OnMaterialSelected; a negative
        /// position clears the context's reason.
        /// </summary>
        private void OnNoWeightReasonSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position >= 0)
            {
                var noWeightReason = NoWeightReasons[e.Position];
                DataContext.SetSelectedNoWeightReason(noWeightReason);
            }
            else
            {
                DataContext.SetSelectedNoWeightReason(null);
            }
        }
    }
}
