/*
 * Shows the review page of an installation job and keeps it up to date. OnCreateView lets the base
 * class build the page, inflates parts, charges and payment sections into three placeholder
 * frames, and hands print-button clicks to the parent fragment's activity. OnEntered recalculates
 * the job charges, rebuilds the part and charge rows from the data context, shows or hides the
 * payment section, and refreshes the print button. Between OnResume and OnPause the fragment also
 * handles the context's PaymentDetailsChanged and UpdatePrintStatus events, so payment and print
 * state refresh when the context raises them.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;
using SYNOLIO.Mobile.GarvoTra.Entity;
using GalaSoft.MvvmLight.Helpers;
using static Android.Views.View;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;
    public class InstallationReviewPageFragment : ReviewPageFragment
    {
        /// <summary>
        /// These are set in OnCreateView and stay null until then; OnEntered skips any section
        /// whose field is null. Inflate is called with attachToRoot true, so it returns the
        /// container frame rather than the inflated layout, and changing Visibility on these fields
        /// shows or hides the whole frame.
        /// </summary>
        protected View PaymentReviewContent;
        protected View ChargesReviewContent;
        protected View PartsReviewContent;

        /// <summary>
        /// Null when the layout has no printTicket view, so every use checks for null first.
        /// </summary>
        protected Button printButton;

        /// <summary>
        /// The cast runs on every access and throws InvalidCastException if DataContext is some
        /// other type.
        /// </summary>
        public IInstallationContainerJobContext InstallationDataContext => (IInstallationContainerJobContext)DataContext;

        /// <summary>
        /// Gives the new fragment an empty Bundle as Arguments before passing it to the base
        /// factory with the title. The as-cast yields null instead of throwing if the base factory
        /// returns an object of another type.
        /// </summary>
        public new static InstallationReviewPageFragment NewInstallationReviewPageInstance(string title)
        {
            var fragment = new InstallationReviewPageFragment()
                           {
                               Arguments = new Bundle()
                           };
            fragment = NewReviewPageInstance(fragment, title) as InstallationReviewPageFragment;
            return fragment;
        }

        /// <summary>
        /// Variant for callers that build the fragment instance themselves; it creates no Arguments
        /// bundle, so that is left to the caller.
        /// </summary>
        protected static new InstallationReviewPageFragment NewInstallationReviewPageInstance(InstallationReviewPageFragment fragment, string title)
        {
            fragment = NewReviewPageInstance(fragment, title) as InstallationReviewPageFragment;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            {
                // Each section is inflated into its own FrameLayout slot in the base layout, in
                // the order parts, charges, payment.
                var partsContainer = view.FindViewById<FrameLayout>(Resource.Id.partsContainer);
                PartsReviewContent = inflater.Inflate(Resource.Layout.container_job_review_confirm_parts_content, partsContainer, true);
                var chargesContainer = view.FindViewById<FrameLayout>(Resource.Id.chargesContainer);
                ChargesReviewContent = inflater.Inflate(Resource.Layout.container_job_review_confirm_charges_content, chargesContainer, true);
                var paymentContainer = view.FindViewById<FrameLayout>(Resource.Id.paymentContainer);
                PaymentReviewContent = inflater.Inflate(Resource.Layout.container_job_review_confirm_payment_content, paymentContainer, true);

                printButton = view.FindViewById<Button>(Resource.Id.printTicket);
                if (printButton != null)
                {
                    // The click goes to the activity of the parent fragment. ParentFragment must
                    // be non-null here, and its activity must implement View.IOnClickListener or
                    // the cast throws.
                    printButton.SetOnClickListener((IOnClickListener)ParentFragment.Activity);
                }
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // These handlers are removed again in OnPause, so they run only while the fragment is
            // resumed. Without the matching removal each resume would add another subscription,
            // and every event would update the views several times.
            InstallationDataContext.PaymentDetailsChanged += OnPaymentDetailsChanged;
            InstallationDataContext.UpdatePrintStatus += UpdatePrintStatus;
        }

        public override void OnEntered()
        {
            base.OnEntered();

            // Charges are recalculated first so that the charge list and payment totals read below
            // reflect the current job data.
            InstallationDataContext?.CalculateJobCharges();

            // The parts section is shown only when the list has at least one entry. Its rows are
            // removed and rebuilt on each entry, so entering the page again does not duplicate
            // them.
            if (PartsReviewContent != null)
            {
                var parts = InstallationDataContext.GetParts();
                if (parts != null && parts.Count > 0)
                {
                    PartsReviewContent.Visibility = ViewStates.Visible;

                    var partsView = PartsReviewContent.FindViewById<LinearLayout>(Resource.Id.partsInstalled);
                    partsView.RemoveAllViews();
                    // One LayoutParams instance is shared by every row: full width, height
                    // wrapping its content.
                    var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                    foreach (var part in parts)
                    {
                        // A LinearLayout is horizontal by default. Each row holds a name and a
                        // quantity, each 0 wide with weight 1, so they split the row evenly; a
                        // part with Quantity 3 shows its description on the left and "3" aligned
                        // right.
                        var itemView = new LinearLayout(Context)
                        {
                            LayoutParameters = layoutParams
                        };

                        var itemNameView = new TextView(Context)
                        {
                            Text = part.ContainerTypeDescription,
                            LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                                               {
                                                   Weight = 1
                                               }
                        };
                        itemNameView.SetTextAppearance(Context, Resource.Style.AMTextComponentFontNoSize);
                        itemView.AddView(itemNameView);

                        var itemQuantityView = new TextView(Context)
                        {
                            Text = part.Quantity.ToString(),
                            LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                                               {
                                                   Weight = 1
                                               }
                        };
                        itemQuantityView.Gravity = GravityFlags.Right;
                        itemView.AddView(itemQuantityView);

                        partsView.AddView(itemView);
                    }
                }
                else
                {
                    PartsReviewContent.Visibility = ViewStates.Gone;
                }
            }

            if (ChargesReviewContent != null)
            {
                // The charges section follows the same rebuild pattern as the parts section.
                var charges = InstallationDataContext.GetCharges();
                if (charges != null && charges.Count > 0)
                {
                    ChargesReviewContent.Visibility = ViewStates.Visible;
                    var chargesView = ChargesReviewContent.FindViewById<LinearLayout>(Resource.Id.chargesInstalled);
                    chargesView.RemoveAllViews();
                    var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                    foreach (var charge in charges)
                    {
                        // Charges without an ActualQuantity get no row. If every charge lacks one,
                        // the section stays visible but has no rows.
                        if (charge.ActualQuantity != null)
                        {
                            var itemView = new LinearLayout(Context)
                            {
                                LayoutParameters = layoutParams
                            };

                            var itemNameView = new TextView(Context)
                            {
                                Text = charge.Name,
                                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                                                   {
                                                       Weight = 1
                                                   }
                            };
                            itemNameView.SetTextAppearance(Context, Resource.Style.AMTextComponentFontNoSize);
                            itemView.AddView(itemNameView);

                            var itemQuantityView = new TextView(Context)
                            {
                                Text = $"{charge.ActualQuantity.Value} - {charge.UOMName}",
                                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                                                   {
                                                       Weight = 1
                                                   }
                            };
                            itemQuantityView.Gravity = GravityFlags.Right;
                            itemView.AddView(itemQuantityView);

                            chargesView.AddView(itemView);
                        }
                    }
                }
                else
                {
                    ChargesReviewContent.Visibility = ViewStates.Gone;
                }
            }

            if (PaymentReviewContent != null)
            {
                // Payment is shown only when the job allows payment input. OnPaymentDetailsChanged
                // then fills the section, and it hides it again if there are no payment details.
                var allowPayment = InstallationDataContext.ContainerJob.AllowPaymentInput;
                if (allowPayment)
                {
                    PaymentReviewContent.Visibility = ViewStates.Visible;
                    OnPaymentDetailsChanged();
                }
                else
                {
                    PaymentReviewContent.Visibility = ViewStates.Gone;
                }
            }

            // The print button is refreshed on every entry as well as whenever the context raises
            // UpdatePrintStatus.
            UpdatePrintStatus();
        }

        public override void OnPause()
        {
            base.OnPause();

            InstallationDataContext.PaymentDetailsChanged -= OnPaymentDetailsChanged;
            InstallationDataContext.UpdatePrintStatus -= UpdatePrintStatus;
        }

        /// <summary>
        /// Called on entry and by the PaymentDetailsChanged event. With details present it first
        /// hides the cash and both cheque rows, fills every text field, then shows only the rows
        /// whose amount is above zero. Without details it hides the whole payment section.
        /// </summary>
        private void OnPaymentDetailsChanged()
        {
            var paymentDetail = InstallationDataContext.GetPaymentDetails();
            if (paymentDetail != null)
            {
                PaymentReviewContent.Visibility = ViewStates.Visible;

                {
                    var notApplicableCashView = PaymentReviewContent.FindViewById<TableRow>(Resource.Id.reviewNotApplicableCashRow);
                    notApplicableCashView.Visibility = ViewStates.Gone;
                    var chequeOneView = PaymentReviewContent.FindViewById<TableRow>(Resource.Id.reviewChequeOneRow);
                    chequeOneView.Visibility = ViewStates.Gone;
                    var chequeTwoView = PaymentReviewContent.FindViewById<TableRow>(Resource.Id.reviewChequeTwoRow);
                    chequeTwoView.Visibility = ViewStates.Gone;

                    var cashAmountView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.reviewNotApplicableCashText);
                    // "N2" gives two decimals with group separators from the current culture;
                    // 1234.5 shows as "1,234.50" under en-US.
                    cashAmountView.Text = paymentDetail.CashAmount.ToString("N2");
                    var chequeNumberOneView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.reviewChequeNumberOneText);
                    chequeNumberOneView.Text = paymentDetail.ChequeOneNumber;
                    var chequeOneAmountView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.reviewChequeOneAmountText);
                    chequeOneAmountView.Text = paymentDetail.ChequeOneAmount.ToString("N2");
                    var chequeNumberTwoView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.reviewChequeNumberTwoText);
                    chequeNumberTwoView.Text = paymentDetail.ChequeTwoNumber;
                    var chequeTwoAmountView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.reviewChequeTwoAmountText);
                    chequeTwoAmountView.Text = paymentDetail.ChequeTwoAmount.ToString("N2");

                    var totalReceivedView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.paymentTotalReceived);
                    totalReceivedView.Text = paymentDetail.TotalReceived.ToString("N2");

                    var totalChargeView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.paymentTotalCharged);
                    totalChargeView.Text = paymentDetail.TotalCharge.ToString("N2");

                    // Amount due is amount received minus amount charged. With TotalCharge 150.00
                    // and TotalReceived 100.00 it is -50.00, meaning money is still owed.
                    var amountDue = -paymentDetail.TotalCharge + paymentDetail.TotalReceived;
                    var amountDueView = PaymentReviewContent.FindViewById<TextView>(Resource.Id.paymentDue);
                    amountDueView.Text = amountDue.ToString("N2");

                    // A row is shown only for a strictly positive amount, so zero or negative
                    // amounts leave it hidden.
                    if (paymentDetail.CashAmount > 0)
                    {
                        notApplicableCashView.Visibility = ViewStates.Visible;
                    }

                    if (paymentDetail.ChequeOneAmount > 0)
                    {
                        chequeOneView.Visibility = ViewStates.Visible;
                    }

                    if (paymentDetail.ChequeTwoAmount > 0)
                    {
                        chequeTwoView.Visibility = ViewStates.Visible;
                    }

                    // A negative amount due is red. Zero or overpayment is black; the colour is
                    // set in both branches because the same view is reused each time the method
                    // runs.
                    if (amountDue < 0)
                    {
                        amountDueView.SetTextColor(global::Android.Graphics.Color.Red);
                    }
                    else
                    {
                        amountDueView.SetTextColor(global::Android.Graphics.Color.Black);
                    }
                }
            }
            else
            {
                PaymentReviewContent.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The update is posted to the UI thread, so the method can be called from any thread. It
        /// does nothing while the fragment has no Activity.
        /// </summary>
        private void UpdatePrintStatus()
        {
            Activity?.RunOnUiThread(() =>
                                    {
                                        // The button is shown only when printing is enabled. Its
                                        // label reads "reprint" once the job's docket has been
                                        // printed and "print" before that. In every other case the
                                        // button is hidden.
                                        if (printButton != null && InstallationDataContext.GetPrintingEnabled())
                                        {
                                            if (InstallationDataContext.ContainerJob.IsDocketPrinted)
                                            {
                                                printButton.Text = Resources.GetString(Resource.String.container_job_review_confirm_reprint_docket_action);
                                            }
                                            else
                                            {
                                                printButton.Text = Resources.GetString(Resource.String.container_job_review_confirm_print_docket_action);
                                            }

                                            printButton.Visibility = ViewStates.Visible;
                                        }
                                        else
                                        {
                                            if (printButton != null)
                                            {
                                                printButton.Visibility = ViewStates.Gone;
                                            }
                                        }
                                    });
        }
    }
}
