/*
 * Edits one route job payment in a dialog. NewInstance copies the payment's id, type, details and
 * amount into a Bundle, and the spinner and both text fields write each change back into that
 * Bundle as it happens. The OK button checks those values and passes a new RouteJobPayment to the
 * host activity's UpdateRouteJobPayment callback. The Bundle is nested under StateKey when state
 * is saved and read back in OnCreate, so edits survive the fragment being recreated. The amount is
 * kept as an en-US formatted string, so reading it back does not depend on the device culture.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client;
using System.Globalization;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using View = global::Android.Views.View;

public class RouteJobPaymentDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
{
    /// <summary>
    /// The cast fails when this property is used if the host activity does not implement
    /// IRouteJobPaymentsContext. NewInstance checks this up front for the activity it is given.
    /// </summary>
    protected IRouteJobPaymentsContext DataContext => (IRouteJobPaymentsContext)Activity;

    protected string GUID
    {
        get => state.GetString("GUID");
        set => state.PutString("GUID", value);
    }

    /// <summary>
    /// Holds the spinner position, which DialogButtonClicked casts straight to RouteJobPaymentType.
    /// Position and enum value therefore match only while the enum's values run 0, 1, 2 in the
    /// order Enum.GetNames lists them.
    /// </summary>
    protected int Type
    {
        get => state.GetInt("Type");
        set => state.PutInt("Type", value);
    }

    protected string Details
    {
        get => state.GetString("Details");
        set => state.PutString("Details", value);
    }

    protected string Amount
    {
        get => state.GetString("Amount");
        set => state.PutString("Amount", value);
    }

    private const string OkButtonTag = "BUTTON_OK";
    /// <summary>
    /// Key under which the whole state Bundle is nested inside the fragment's saved instance state.
    /// </summary>
    private const string StateKey = "RouteJobPaymentEditor_State";

    public RouteJobPaymentDialog()
    {

    }

    /// <summary>
    /// Throws ArgumentException before building anything if the activity cannot receive the update.
    /// The amount is formatted as en-US, so 12.5m becomes "12.5" on every device, matching the
    /// en-US parsing used by the text watcher and the OK handler.
    /// </summary>
    public static RouteJobPaymentDialog NewInstance(Activity context, RouteJobPayment payment)
    {
        if (context is not IRouteJobPaymentsContext)
            throw new ArgumentException("context must implement IRouteJobPaymentsContext");
        var dialog = new RouteJobPaymentDialog();
        dialog.Title = context.Resources.GetString(Resource.String.job_payment_edit);
        dialog.GUID = payment.GUID.ToString();
        dialog.Type = (int)payment.Type;
        dialog.Details = payment.Details;
        dialog.Amount = payment.Amount.ToString(CultureInfo.GetCultureInfo("en-US"));

        return dialog;
    }

    /// <summary>
    /// Kept so that Dismiss can find the focused field and hide the keyboard.
    /// </summary>
    View view;

    public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        view = inflater.Inflate(Resource.Layout.dialog_routejobpayment, null, false);
        if (view is not null)
        {
            var typeSpinner = view.FindViewById<Spinner>(Resource.Id.jobPaymentTypeSpinner);
            if (typeSpinner is not null)
            {
                typeSpinner.ItemSelected += (s, e) =>
                {
                    // Each selection writes its position into state, so after recreation
                    // SetSelection below restores the user's last choice rather than the payment's
                    // original type.
                    Type = e.Position;
                };
                var paymentTypeSpinner = Enum.GetNames(typeof(RouteJobPaymentType));
                var paymentTypeSpinnerAdapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem, paymentTypeSpinner);
                paymentTypeSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                typeSpinner.Adapter = paymentTypeSpinnerAdapter;
                typeSpinner.SetSelection(Type);
            }

            // These two values only configure the amount field's input filter below.
            var maxIntDigits = 1000000;
            var maxDecimalDigits = 2;
            var detailsText = view.FindViewById<EditText>(Resource.Id.jobPaymentDetailsEditText);
            if (detailsText is not null)
            {
                detailsText.Text = Details;
                detailsText.TextChanged += (s, e) =>
                {
                    // Details follows every keystroke, so the OK handler sees the text exactly as
                    // typed, including text that is only whitespace.
                    Details = e.Text.ToString();
                };
            }

            var amountText = view.FindViewById<EditText>(Resource.Id.jobPaymentAmountEditText);
            if (amountText is not null)
            {
                // The text is set before the filter and the watcher are attached, so the initial
                // value is neither filtered nor re-parsed.
                amountText.Text = Amount;
                amountText.SetFilters(new IInputFilter[] { new MaxValueDecimalDigitsInputFilter(0, maxIntDigits, maxDecimalDigits) });
                amountText.TextChanged += (s, e) =>
                {
                    // "12.50" parses to 12.50m and is stored as "12.50", because a decimal keeps
                    // its scale. Text that fails to parse is replaced with the last stored Amount,
                    // which re-enters this handler with that value. A cleared field stores an
                    // empty string, which the OK handler treats as zero.
                    if (e.Text.ToString() != string.Empty)
                    {
                        var result = 0M;
                        if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                            Amount = result.ToString(CultureInfo.GetCultureInfo("en-US"));
                        else
                            amountText.Text = Amount;
                    }
                    else
                        Amount = string.Empty;
                };
            }
        }
        if (savedInstanceState == null)
        {
            AddButton(ParentContext.Resources.GetString(Resource.String.cancel), "CANCEL", true);
            AddButton(ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag, true);
        }
        Cancelable = true;
        return view;
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        // OnCreate reads this Bundle back before base.OnCreate runs, so the properties already
        // hold the edited values when the content view is built again.
        outState.PutBundle(StateKey, state);
        base.OnSaveInstanceState(outState);
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        if (savedInstanceState != null)
        {
            state = savedInstanceState.GetBundle(StateKey);
        }
        base.OnCreate(savedInstanceState);
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    protected override IMobileDialogEventListener DialogEventListener => this;

    /// <summary>
    /// Backing store for GUID, Type, Details and Amount. OnCreate replaces it as a whole when
    /// restoring.
    /// </summary>
    private Bundle state = new Bundle();

    public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
    {
        switch (buttonTag)
        {
            case OkButtonTag:
                {
                    // A failed check shows a toast and breaks out of the switch without calling
                    // Dismiss, so the dialog stays open. An empty Amount or "0" gives 0 and the
                    // amount warning. Type Other with blank details gives the details warning.
                    var type = (RouteJobPaymentType)Type;
                    var details = Details;
                    var result = 0M;
                    var amount = 0M;
                    if (decimal.TryParse(Amount, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                        amount = result;
                    if (amount <= 0)
                    {
                        ShowToast(ParentContext.Resources.GetString(Resource.String.amount_required), IToastDuration.Short, IToastType.Warning);
                        break;
                    }
                    if (type.Equals(RouteJobPaymentType.Other) && string.IsNullOrWhiteSpace(details))
                    {
                        ShowToast(ParentContext.Resources.GetString(Resource.String.details_required), IToastDuration.Short, IToastType.Warning);
                        break;
                    }

                    // new Guid parses the string that NewInstance stored with Guid.ToString.
                    var updatedPayment = new RouteJobPayment { GUID = new Guid(GUID), Type = type, Details = details, Amount = amount };
                    // With a null callback nothing is sent, but the dialog is still dismissed.
                    DataContext.UpdateRouteJobPayment?.Invoke(updatedPayment);
                    Dismiss();
                    break;
                }
            case "CANCEL":
                {
                    Dismiss();
                    break;
                }

        }
    }

    public override void Dismiss()
    {
        // The keyboard is hidden before base.Dismiss, while the content view is still attached and
        // has a window token.
        this.HideSoftInput(this.view);
        base.Dismiss();
    }

    private void HideSoftInput(View view)
    {
        // The keyboard is hidden only when some view inside the dialog content has focus, using
        // that content's window token.
        View currentFocus = view.FindFocus();
        if (currentFocus is not null)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }
}
