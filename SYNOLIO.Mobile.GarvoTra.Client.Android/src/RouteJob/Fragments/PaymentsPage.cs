/*
 * Shows a route job's charges, consumables and payments, and lets the user add, edit or delete
 * payments, using the parent fragment's activity as the data context. OnCreateView wires up the
 * add, Next and Back buttons. OnResume subscribes to PaymentsChanged and refreshes, and OnPause
 * unsubscribes, so context changes redraw the page only while it is resumed. Refresh reloads all
 * three lists, rebuilds the charges, consumables and payments panels, fills in the totals, and
 * applies the read-only state last. Adding or tapping a payment opens RouteJobPaymentDialog, while
 * each row's delete button, tagged with its payment GUID, passes its click to the activity.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class PaymentsPage: RouteJobDetailsPage
    {
        private Button? addButton;
        #region data context

        /// <summary>
        /// Despite the nullable type, the hard cast throws if the activity does not implement
        /// IRouteJobPaymentsContext; only a null activity yields null.
        /// </summary>
        public IRouteJobPaymentsContext? DataContext
        {
            get
            {
                return (IRouteJobPaymentsContext)this.ParentFragment
                    .Activity;
            }
        }

        #endregion

        #region private properties

        /// <summary>
        /// These lists are replaced with new instances on every Refresh and remain unassigned until
        /// the first call.
        /// </summary>
        List<RouteJobCharge> charges { get; set; }

        List<RouteJobConsumable> consumables { get; set; }
        List<RouteJobPayment> payments { get; set; }

        #endregion

        #region overrides

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container,
            global::Android.OS.Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_routejob_payments, container, false);

            if (view != null)
            {
                this.addButton = view.FindViewById<Button>(Resource.Id.fragmentrouteJobPayments_addButton);

                if (this.addButton != null)
                {
                    // Event handling for the add button.
                    this.addButton.Click += (S, e) =>
                        {
                            // Bring up the dialog to add a new payment.
                            var newPayment = new RouteJobPayment
                                {
                                GUID = Guid.NewGuid() // Generate the payment's GUID here.
                                };
                        this.ShowPaymentDialog(newPayment);
                    };
                }
            
                var nextButton = view.FindViewById<Button>(Resource.Id.fragmentrouteJobPayments_next);
                nextButton.Click += (s, e) =>
                {
                    if(this.IsNextValid())
                        this.Next();
                };

                var backButton = view.FindViewById<Button>(Resource.Id.fragmentrouteJobPayments_back);
                backButton.Click += (s, e) =>
                {
                    if(this.IsBackValid())
                        this.Back();
                };
            }
            return view;
        }
        
        public override void OnResume()
        {
            base.OnResume();
            // Each subscription here is paired with one removal in OnPause, so repeated resume and
            // pause cycles do not stack handlers, and a paused page is not redrawn.
            if (this.DataContext != null)
            {
                this.DataContext.PaymentsChanged += this.OnPaymentsChanged;
            }
            
            this.Refresh();
        }

        public override void OnPause()
        {
            if (this.DataContext != null)
            {
                this.DataContext.PaymentsChanged -= this.OnPaymentsChanged;
            }
            base.OnPause();
        }

        #endregion

        #region overrides
        public override void Refresh()
        {
            // The lists are recreated before loading, so earlier results are not repeated. Without
            // a data context they stay empty, and none of the views, totals or read-only state are
            // touched.
            this.charges = new List<RouteJobCharge>();
            this.consumables = new List<RouteJobConsumable>();
            this.payments = new List<RouteJobPayment>();

            if (this.DataContext != null)
            {
                this.charges.AddRange(this.DataContext.GetRouteJobCharges());
                this.consumables.AddRange(this.DataContext.GetConsumables());
                this.payments.AddRange(this.DataContext.GetPayments());

                var chargesPanel = this.View.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_chargesContainer);
                if (chargesPanel != null)
                {
                    // A null collection makes the lifted comparison false, so null and empty are
                    // both treated as no charges. The panel is shown if either collection has at
                    // least one entry.
                    if ((this.DataContext.RouteJob.ChargeBreakdowns?.Count > 0)
                        || (this.DataContext.RouteJob.ActualCharges?.Count > 0))
                    {
                        // We have charges, so make the panel visible, and populate it.
                        chargesPanel.Visibility = ViewStates.Visible;

                        var chargesDetails = chargesPanel.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_chargesDetailsContainer);
                        if (chargesDetails != null)
                        {
                            // ChargeBreakdownGrid builds the grid, receiving the details container
                            // and the whole route job rather than the charges list loaded above.
                            var grid = new ChargeBreakdownGrid(this);
                            grid.AddGridToContainer(chargesDetails, this.DataContext.RouteJob);
                        }
                    }
                    else
                    {
                        // No charges, so hide the panel.
                        chargesPanel.Visibility = ViewStates.Gone;
                    }
                }

                var consumablesPanel = this.View.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_consumablesContainer);
                if (consumablesPanel != null)
                {
                    if (this.consumables.Any())
                    {
                        // We have consumables, so make the panel visible, and populate it.
                        consumablesPanel.Visibility = ViewStates.Visible;

                        // This local shadows the consumables field: within this block the name
                        // refers to the details container, while this.consumables is still the
                        // list being iterated.
                        var consumables = consumablesPanel.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_consumablesDetailsContainer);
                        if (consumables != null)
                        {
                            // Cleared before rebuilding, so each refresh replaces the rows instead
                            // of appending to them.
                            consumables.RemoveAllViews();

                            // A single LayoutParams instance is shared by every row: full width,
                            // with height set by content.
                            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                            foreach (var consumable in this.consumables)
                            {
                                var detailRow = new LinearLayout(this.Context);
                                detailRow.LayoutParameters = layoutParams;

                                var nameText = new TextView(this.Context);
                                nameText.Text = consumable.Name;
                                // Both texts have width 0 and weight 1, so each row is split in
                                // half, with the name on the left and the quantity right-aligned
                                // on the right.
                                nameText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                nameText.SetTextAppearance(this.Context, Resource.Style.Type_SubhenmeringBlack);
                                detailRow.AddView(nameText);

                                var quantityText = new TextView(this.Context);
                                // A consumable with no actual quantity is shown as "0".
                                quantityText.Text = consumable.ActualQuantity.HasValue ? consumable.ActualQuantity.Value.ToString() : "0";
                                quantityText.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
                                quantityText.Gravity = GravityFlags.Right;
                                detailRow.AddView(quantityText);

                                consumables.AddView(detailRow);
                            }
                        }
                    }
                    else
                    {
                        // No consumables, so hide the panel.
                        consumablesPanel.Visibility = ViewStates.Gone;
                    }
                }

                var payments = this.View.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_paymentsList);
                if (payments != null)
                {
                    // Cleared first so that a refresh triggered by PaymentsChanged rebuilds the
                    // list rather than duplicating rows.
                    payments.RemoveAllViews();
                    
                    var layoutInflater = LayoutInflater.From(this.Activity);
                    // A foreach variable is fresh on each iteration, so every row's click handler
                    // below opens that row's own payment.
                    foreach (var payment in this.payments)
                    {
                        // Inflated against the container so it gets the right layout params, but
                        // not attached, because the row is added explicitly once it has been
                        // filled.
                        var row = layoutInflater.Inflate(Resource.Layout.row_routejobpayments, payments, false);
                        if (row != null)
                        {
                            var type = row.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_rowType);
                            type.Text = payment.Type.ToString();
                            var details = row.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_rowDetails);
                            details.Text = payment.Details;
                            var amount = row.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_rowAmount);
                            amount.Text = this.FormatWithCurrency(payment.Amount);

                            var deleteButton = row.FindViewById<Button>(Resource.Id.fragmentroutejobPayments_rowDelete);
                            if (deleteButton != null)
                            {
                                // The tag holds the payment GUID as a string. Because the
                                // activity, cast to View.IOnClickListener, handles every delete
                                // button, this tag is what tells it which payment was tapped.
                                deleteButton.SetTag(Resource.Id.RouteJobPayment_Key_Payment, payment.GUID.ToString());
                                deleteButton.SetOnClickListener((View.IOnClickListener)this.DataContext);
                            }

                            // Open the dialog to edit the payment if the user taps the row anywhere.
                            row.Click += (s, e) =>
                                this.ShowPaymentDialog(payment);

                            payments.AddView(row);
                        }
                    }
                }

                var totals = this.View.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_totalsPanel);
                if (totals != null)
                {
                    var amountCharged = totals.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_amountCharged);
                    if (amountCharged != null)
                    {
                        // The charged field shows the job's TotalChargeAmount.
                        amountCharged.Text = this.FormatWithCurrency(this.DataContext.RouteJob.TotalChargeAmount);
                    }

                    var amountDue = totals.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_amountDue);
                    if (amountDue != null)
                    {
                        // The view named amountDue is filled with TotalReceivedAmount, not with an
                        // outstanding amount.
                        amountDue.Text = this.FormatWithCurrency(this.DataContext.RouteJob.TotalReceivedAmount);
                    }

                    // The balance is received minus charged. For example, 120 charged and 100
                    // received gives -20, shown in red; 0 or an overpayment is shown in black.
                    var balance = -this.DataContext.RouteJob.TotalChargeAmount + this.DataContext.RouteJob.TotalReceivedAmount;
                    var totalDue = totals.FindViewById<TextView>(Resource.Id.fragmentroutejobPayments_totalDue);
                    if (totalDue != null)
                    {
                        totalDue.Text = this.FormatWithCurrency(balance);

                        // Set the color of the text based on the value.
                        if (balance < 0)
                            totalDue.SetTextColor(Color.Red);
                        else totalDue.SetTextColor(Color.Black);
                    }
                }
                
                // Applied after all the rows are rebuilt, so the read-only state also reflects the
                // freshly created views.
                this.SetReadOnlyMode();
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            return true;
        }

        public override bool IsReadOnly()
        {
            // The same rules as the parts page: any one condition, such as a valid customer
            // signature on a started, actionable job, makes the page read-only.
            return !this.DataContext.RouteJob.StartTime.HasValue
                   || !this.DataContext.RouteJob.IsActionable
                   || this.DataContext.RouteJob.IsCustomerSignatureValid
                   || this.DataContext.RouteJob.IsRouteGroupReadonly;
        }

        public override void DoPageNextSpecificOperations()
        {
        }

        public override void DoPageBackSpecificOperations()
        {
        }

        protected override void SetReadOnlyMode()
        {
            var addPaymentPanel = this.View.FindViewById<LinearLayout>(Resource.Id.fragmentroutejobPayments_addPanel);

            // The read-only state is applied to the add-payment panel found in the page's current
            // view.
            ReadOnlyModeHelper.EnableDisablePage(addPaymentPanel, this.IsReadOnly());
        }


        #endregion
        
        #region message handling
        /// <summary>
        /// Raised by the data context while the page is resumed, and redraws the whole page from
        /// fresh data.
        /// </summary>
        private void OnPaymentsChanged()
        {
            this.Refresh();
        }
        
        #endregion

        #region private methods

        /// <summary>
        /// Create an instance of the payment dialog and show it to the user.
        /// </summary>
        /// <param name="payment">RouteJobPayment instance containing the data to display.</param>
        private void ShowPaymentDialog(RouteJobPayment payment)
        {
            // The same dialog serves both adding and editing. A new payment arrives here with its
            // GUID already generated, and an existing one is passed exactly as shown in its row.
            var dialog = Dialog.RouteJobPaymentDialog.NewInstance(this.ParentFragment.Activity, payment);
            // Shown through the parent activity's support fragment manager under the tag
            // "PaymentDialog".
            dialog.Show(this.ParentFragment.Activity.SupportFragmentManager, "PaymentDialog");
        }

        #endregion
    }
}
