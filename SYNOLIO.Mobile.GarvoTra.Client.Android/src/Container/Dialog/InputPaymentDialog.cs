/*
 * Collects how a charge is paid, in cash and up to two cheques, and keeps a running received total
 * and balance against that charge. NewInstance fills a string Bundle with the charge, the earlier
 * amounts, the cheque numbers and the region's currency symbol. Every property reads and writes
 * that one Bundle, which is saved in OnSaveInstanceState and swapped back in during OnCreate.
 * OnCreateContentView fills the controls from it and wires checkbox and text handlers that write
 * back to it and call UpdateAmounts. On OK, DialogButtonClicked checks each ticked method, builds
 * a PaymentDetails and passes it to the parent through IInputPaymentContext before dismissing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity.Util;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog
{
    using View = global::Android.Views.View;
    public class InputPaymentDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {

        /// <summary>
        /// Symbol put before every formatted amount; it is kept in state, so it survives recreation
        /// rather than being read from the region again.
        /// </summary>
        public string Currency
        {
            get { return state.GetString("Currency"); }
            set { state.PutString("Currency", value); }
        }

        /// <summary>
        /// Amounts are held as strings in state: the setter writes value.ToString() and the getter
        /// parses with TryParseToDecimal. The cheque, total and balance amounts below follow the
        /// same pattern.
        /// </summary>
        protected decimal CashAmount
        {
            get
            {
                return state.GetString("CashAmount").TryParseToDecimal();
            }
            set { state.PutString("CashAmount", value.ToString()); }
        }

        protected decimal ChequeOneAmount
        {
            get
            {
                return state.GetString("ChequeOneAmount").TryParseToDecimal();
            }
            set { state.PutString("ChequeOneAmount", value.ToString()); }
        }

        /// <summary>
        /// Kept as typed; unticking the cheque's checkbox clears it through its text field.
        /// </summary>
        public string ChequeOneNumber
        {
            get { return state.GetString("ChequeOneNumber"); }
            set { state.PutString("ChequeOneNumber", value); }
        }


        protected decimal ChequeTwoAmount
        {
            get
            {
                return state.GetString("ChequeTwoAmount").TryParseToDecimal();
            }
            set { state.PutString("ChequeTwoAmount", value.ToString()); }
        }

        public string ChequeTwoNumber
        {
            get { return state.GetString("ChequeTwoNumber"); }
            set { state.PutString("ChequeTwoNumber", value); }
        }

        /// <summary>
        /// Sum of the three amounts, written by UpdateAmounts on each change.
        /// </summary>
        protected decimal TotalReceived
        {
            get
            {
                return state.GetString("TotalReceived").TryParseToDecimal();
            }
            set { state.PutString("TotalReceived", value.ToString()); }
        }

        protected decimal TotalCharge
        {
            get
            {
                return state.GetString("TotalCharge").TryParseToDecimal();
            }
            set { state.PutString("TotalCharge", value.ToString()); }
        }

        /// <summary>
        /// Received minus charge, so a negative value means underpaid; only UpdateAmounts writes
        /// it.
        /// </summary>
        protected decimal Balance
        {
            get
            {
                return state.GetString("Balance").TryParseToDecimal();
            }
            set { state.PutString("Balance", value.ToString()); }
        }

        /// <summary>
        /// Backing store for every property above. OnCreate replaces it wholesale when saved state
        /// exists, so any earlier reference to this Bundle stops being the live one.
        /// </summary>
        private Bundle state = new Bundle();
        private const string OkButtonTag = "BUTTON_OK";

        public InputPaymentDialog()
        {
        }

        /// <summary>
        /// Rejects an activity that does not implement IInputPaymentContext, because the OK handler
        /// reports the result through that interface. All PaymentDetails values are copied into
        /// state here, before any view exists.
        /// </summary>
        public static InputPaymentDialog NewInstance(Activity context, PaymentDetails paymentDetails)
        {
            if (!(context is IInputPaymentContext))
            {
                throw new ArgumentException("context must implement IInputPaymentContext");
            }

            var dialog = new InputPaymentDialog
            {
                Title = context.Resources.GetString(Resource.String.amount),
                TotalCharge = paymentDetails.TotalCharge,
                TotalReceived = paymentDetails.TotalReceived,
                CashAmount = paymentDetails.CashAmount,
                ChequeOneAmount = paymentDetails.ChequeOneAmount,
                ChequeOneNumber = paymentDetails.ChequeOneNumber,
                ChequeTwoAmount = paymentDetails.ChequeTwoAmount,
                ChequeTwoNumber = paymentDetails.ChequeTwoNumber,
                Currency = System.Globalization.RegionInfo.CurrentRegion.CurrencySymbol
            };



            return dialog;
        }

        /// <summary>
        /// Casts the parent context on each access; the cast throws if the context does not
        /// implement the interface.
        /// </summary>
        protected IInputPaymentContext InputPaymentContext => (IInputPaymentContext)ParentContext;

        const string StateKey = "InputPaymentEditor_State";

        /// <summary>
        /// Nests the whole state Bundle under StateKey so all entered values come back with the
        /// fragment.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Restoring here, before the content view is built, means OnCreateContentView reads
            // the saved amounts rather than the empty Bundle the field starts with.
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Root of the inflated content. DialogButtonClicked looks its controls up again from here,
        /// so it is only set once OnCreateContentView has run.
        /// </summary>
        View view;

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            view = inflater.Inflate(Resource.Layout.item_payment_dialog, null, false);

            view.FindViewById<TextView>(Resource.Id.totalCharge).Text = FormatWithCurrency(TotalCharge);

            CheckBox hasCash = view.FindViewById<CheckBox>(Resource.Id.has_cash);
            CheckBox hasChequeOne = view.FindViewById<CheckBox>(Resource.Id.has_cheque_1);
            CheckBox hasChequeTwo = view.FindViewById<CheckBox>(Resource.Id.has_cheque_2);

            EditText editChequeOneNumber = view.FindViewById<EditText>(Resource.Id.cheque_number_1);
            EditText editChequeTwoNumber = view.FindViewById<EditText>(Resource.Id.cheque_number_2);

            EditText editCashAmountText = view.FindViewById<EditText>(Resource.Id.cash);
            EditText editChequeOneAmountText = view.FindViewById<EditText>(Resource.Id.cheque_1);
            EditText editChequeTwoAmountText = view.FindViewById<EditText>(Resource.Id.cheque_2);


            // Fields are filled in en-US format so the handlers below, which parse en-US, read
            // them back. A zero amount shows as an empty field rather than 0.
            editCashAmountText.Text = CashAmount != decimal.Zero ? CashAmount.ToString(CultureInfo.GetCultureInfo("en-US")) : string.Empty;
            editChequeOneNumber.Text = ChequeOneNumber;
            editChequeOneAmountText.Text = ChequeOneAmount != decimal.Zero ? ChequeOneAmount.ToString(CultureInfo.GetCultureInfo("en-US")) : string.Empty;
            editChequeTwoNumber.Text = ChequeTwoNumber;
            editChequeTwoAmountText.Text = ChequeTwoAmount != decimal.Zero ? ChequeTwoAmount.ToString(CultureInfo.GetCultureInfo("en-US")) : string.Empty;

            // A checkbox starts ticked, with its fields enabled, only when its amount is non-zero.
            // These values and the texts above are set before any handler is attached, so filling
            // the form does not trigger the zeroing or parsing logic below.
            hasCash.Checked = editCashAmountText.Enabled = CashAmount != decimal.Zero;
            hasChequeOne.Checked = editChequeOneAmountText.Enabled = editChequeOneNumber.Enabled = ChequeOneAmount != decimal.Zero;
            hasChequeTwo.Checked = editChequeTwoAmountText.Enabled = editChequeTwoNumber.Enabled = ChequeTwoAmount != decimal.Zero;

            // Shows the received total and balance for the starting amounts before any edit.
            UpdateAmounts(view);

            // Unticking disables the field, zeroes the amount and refreshes the totals. Ticking
            // enables the field and opens the keyboard on it. The final Text assignment fires the
            // text handler, which stores the shown value again.
            hasCash.CheckedChange += (s, e) =>
            {
                if (!e.IsChecked)
                {
                    editCashAmountText.Enabled = false;
                    CashAmount = 0;
                    UpdateAmounts(view);

                }
                else
                {
                    editCashAmountText.Enabled = true;
                    ShowSoftInput(editCashAmountText);
                }

                editCashAmountText.Text = CashAmount == decimal.Zero ? string.Empty : CashAmount.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            
            // Shared by the three amount filters: each filter gets a range of 0 to 1,000,000 and
            // at most 2 decimal digits.
            int minValue = 0;
            int maxValue = 1000000;
            int maxDecimalDigits = 2;
           
            editCashAmountText.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(minValue, maxValue, maxDecimalDigits) });
            // Empty text counts as zero. Text that does not parse as en-US is replaced by the last
            // stored amount. That assignment fires this handler again, which then parses the value
            // and refreshes the totals.
            editCashAmountText.TextChanged += (s, e) =>
            {
                if (e.Text.ToString() != string.Empty)
                {
                    decimal cashAmountValue;
                    if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out cashAmountValue))
                    {
                        CashAmount = cashAmountValue;
                    }
                    else
                    {
                        editCashAmountText.Text = CashAmount.ToString(CultureInfo.GetCultureInfo("en-US"));

                    }
                }
                else
                {
                    CashAmount = 0;
                }

                UpdateAmounts(view);
            };

            // Works like the cash checkbox, but unticking also clears the cheque number, whose
            // text handler then empties ChequeOneNumber in state.
            hasChequeOne.CheckedChange += (s, e) =>
            {
                if (!e.IsChecked)
                {
                    editChequeOneNumber.Enabled = false;
                    editChequeOneAmountText.Enabled = false;
                    ChequeOneAmount = 0;
                    editChequeOneNumber.Text = string.Empty;
                    UpdateAmounts(view);

                }
                else
                {
                    editChequeOneNumber.Enabled = true;
                    editChequeOneAmountText.Enabled = true;
                    ShowSoftInput(editChequeOneAmountText);
                }

                editChequeOneAmountText.Text = ChequeOneAmount == decimal.Zero ? string.Empty : ChequeOneAmount.ToString(CultureInfo.GetCultureInfo("en-US"));
            };

            // Each edit is copied into state, so the number survives recreation and is what OK
            // reads.
            editChequeOneNumber.TextChanged += (s, e) =>
            {
                ChequeOneNumber = e.Text.ToString();
            };

            editChequeOneAmountText.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(minValue, maxValue, maxDecimalDigits) });
            // Same parsing rules as the cash field: empty text becomes zero, and unparsable text
            // reverts to the stored amount.
            editChequeOneAmountText.TextChanged += (s, e) =>
            {
                if (e.Text.ToString() != string.Empty)
                {
                    decimal chequeOneAmountValue;
                    if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out chequeOneAmountValue))
                    {
                        ChequeOneAmount = chequeOneAmountValue;
                    }
                    else
                    {
                        editChequeOneAmountText.Text = ChequeOneAmount.ToString(CultureInfo.GetCultureInfo("en-US"));

                    }
                }
                else
                {
                    ChequeOneAmount = 0;
                }

                UpdateAmounts(view);
            };


            // Same behaviour as the first cheque's checkbox, applied to the second cheque.
            hasChequeTwo.CheckedChange += (s, e) =>
            {
                if (!e.IsChecked)
                {
                    editChequeTwoNumber.Enabled = false;
                    editChequeTwoAmountText.Enabled = false;
                    ChequeTwoAmount = 0;
                    editChequeTwoNumber.Text = string.Empty;
                    UpdateAmounts(view);

                }
                else
                {
                    editChequeTwoNumber.Enabled = true;
                    editChequeTwoAmountText.Enabled = true;
                    ShowSoftInput(editChequeTwoAmountText);
                }

                editChequeTwoAmountText.Text = ChequeTwoAmount == decimal.Zero ? string.Empty : ChequeTwoAmount.ToString(CultureInfo.GetCultureInfo("en-US"));

            };

            editChequeTwoNumber.TextChanged += (s, e) =>
            {
                ChequeTwoNumber = e.Text.ToString();
            };

            editChequeTwoAmountText.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(minValue, maxValue, maxDecimalDigits) });
            // Same parsing rules as the other amount fields, applied to the second cheque.
            editChequeTwoAmountText.TextChanged += (s, e) =>
            {
                if (e.Text.ToString() != string.Empty)
                {
                    decimal chequeTwoAmountValue;
                    if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out chequeTwoAmountValue))
                    {
                        ChequeTwoAmount = chequeTwoAmountValue;
                    }
                    else
                    {
                        editChequeTwoAmountText.Text = ChequeTwoAmount.ToString(CultureInfo.GetCultureInfo("en-US"));

                    }
                }
                else
                {
                    ChequeTwoAmount = 0;
                }

                UpdateAmounts(view);
            };



            // The OK button is added only on first creation, when there is no saved state, and not
            // again when the view is rebuilt after recreation.
            if (savedInstanceState == null)
            {
                base.AddButton(ParentContext.Resources.GetString(Resource.String.button_Ok), OkButtonTag, true);
            }

            Cancelable = true;

            return view;
        }

        /// <summary>
        /// Focuses the field first so the keyboard opens for it; the input method manager comes
        /// from the dialog's owner activity.
        /// </summary>
        private void ShowSoftInput(View view)
        {
            view.RequestFocus();
            InputMethodManager inputMethodManager = (InputMethodManager)Dialog.OwnerActivity.GetSystemService("input_method");
            inputMethodManager.ShowSoftInput(view, ShowFlags.Implicit);
        }

        /// <summary>
        /// Hides the keyboard only when some view in the hierarchy holds focus.
        /// </summary>
        private void HideSoftInput(View view)
        {
            if (view.FindFocus() != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)Dialog.OwnerActivity.GetSystemService("input_method");
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Recomputes and shows the totals from the three stored amounts. Example: a charge of 100
        /// with cash 60 and cheque one 30 gives received 90 and balance -10, drawn red; once
        /// received reaches 100 the balance is drawn black.
        /// </summary>
        private void UpdateAmounts(View view)
        {
            TotalReceived = CashAmount + ChequeOneAmount + ChequeTwoAmount;
            Balance = -TotalCharge + TotalReceived;

            TextView balance = view.FindViewById<TextView>(Resource.Id.balance);

            view.FindViewById<TextView>(Resource.Id.totalReceived).Text = FormatWithCurrency(TotalReceived);
            balance.Text = FormatWithCurrency(Balance);

            if (Balance < decimal.Zero)
            {
                balance.SetTextColor(Color.Red);
            }
            else
            {
                balance.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// Puts the currency symbol first and formats with N2, two decimals with the current
        /// culture's grouping. With symbol $ and an en-US culture, 1234.5 becomes "$ 1,234.50".
        /// </summary>
        private string FormatWithCurrency(decimal amount)
        {
            return $"{Currency} {amount.ToString("N2")}";
        }

        /// <summary>
        /// Sends button clicks from the base dialog to DialogButtonClicked on this instance.
        /// </summary>
        protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// Only the OK tag is handled. If a check fails the dialog stays open; otherwise the result
        /// goes to the parent, the keyboard is hidden and the dialog is dismissed.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == OkButtonTag)
            {
                // Controls are looked up again from the stored view because the locals of
                // OnCreateContentView are not kept.
                CheckBox hasCash = view.FindViewById<CheckBox>(Resource.Id.has_cash);
                CheckBox hasChequeOne = view.FindViewById<CheckBox>(Resource.Id.has_cheque_1);
                CheckBox hasChequeTwo = view.FindViewById<CheckBox>(Resource.Id.has_cheque_2);

                EditText editChequeOneNumber = view.FindViewById<EditText>(Resource.Id.cheque_number_1);
                EditText editChequeTwoNumber = view.FindViewById<EditText>(Resource.Id.cheque_number_2);

                EditText editCashAmountText = view.FindViewById<EditText>(Resource.Id.cash);
                EditText editChequeOneAmountText = view.FindViewById<EditText>(Resource.Id.cheque_1);
                EditText editChequeTwoAmountText = view.FindViewById<EditText>(Resource.Id.cheque_2);


                // Validation

                if ((hasCash.Checked && (string.IsNullOrEmpty(editCashAmountText.Text) || Regex.IsMatch(editCashAmountText.Text, @"^0+$")))
                    || (hasChequeOne.Checked && (string.IsNullOrEmpty(editChequeOneAmountText.Text) || Regex.IsMatch(editChequeOneAmountText.Text, @"^0+$") || string.IsNullOrEmpty(editChequeOneNumber.Text)))
                    || (hasChequeTwo.Checked && (string.IsNullOrEmpty(editChequeTwoAmountText.Text) || Regex.IsMatch(editChequeTwoAmountText.Text, @"^0+$") || string.IsNullOrEmpty(editChequeTwoNumber.Text))))
                {
                    // Reached when a ticked method has empty text or text made only of zeros, such
                    // as "0" or "000", or when a ticked cheque has no number. The warning toast is
                    // shown and the dialog stays open.
                    ShowToast(ParentContext.Resources.GetString(Resource.String.insufficient_amount), SYNOLIO.Mobile.Client.IToastDuration.Long, SYNOLIO.Mobile.Client.IToastType.Warning);

                    return;
                }

                // TotalReceived is summed again from the stored amounts rather than read from
                // state, and Balance is not passed on.
                PaymentDetails paymentDetails = new PaymentDetails
                {
                    TotalCharge = TotalCharge,
                    TotalReceived = (CashAmount + ChequeOneAmount + ChequeTwoAmount),
                    CashAmount = CashAmount,
                    ChequeOneNumber = ChequeOneNumber,
                    ChequeOneAmount = ChequeOneAmount,
                    ChequeTwoNumber = ChequeTwoNumber,
                    ChequeTwoAmount = ChequeTwoAmount,
                };

                // The parent is given the result before the keyboard is hidden and the dialog
                // dismissed.
                InputPaymentContext.UpdatePaymentAmounts(paymentDetails);

                HideSoftInput(view);

                Dismiss();
            }
        }

        /// <summary>
        /// Contract the launching activity must meet: NewInstance checks for it, and OK calls
        /// UpdatePaymentAmounts with the entered details.
        /// </summary>
        public interface IInputPaymentContext
        {
            void UpdatePaymentAmounts(PaymentDetails paymentDetails);
        }
    }
}
