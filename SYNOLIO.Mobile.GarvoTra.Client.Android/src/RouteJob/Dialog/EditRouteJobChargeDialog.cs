/*
 * Shows a route job charge's name, unit of measure, expected quantity and whether it is an
 * expected or unexpected charge, and lets the user type an actual quantity that is reported to the
 * hosting activity on OK. The values sit in one Bundle behind typed properties. NewInstance fills
 * that Bundle, OnSaveInstanceState nests it under a fixed key, and OnCreate swaps it back in after
 * recreation. Typed text reaches ActualQuantity only through the field's TextChanged handler. OK
 * parses that stored string with en-US rules and sends a decimal or null through the activity's
 * UpdateRouteJobCharge callback.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    /// <summary>
    /// A dialog that allows the user to edit and save a charge's ActualQuantity.
    /// </summary>
    public class EditRouteJobChargeDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {

        /// <summary>
        /// Content view kept so the OK handler can hide the soft keyboard for its window.
        /// </summary>
        global::Android.Views.View view;
        /// <summary>
        /// Tag matched in DialogButtonClicked to detect the OK button added in OnCreateContentView.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key under which the state Bundle is nested in the saved instance state.
        /// </summary>
        private const string StateKey = "JobChargeEditor_State";

        /// <summary>
        /// Casts the activity attached at the time of the call; one that does not implement
        /// IRouteJobChargeContext makes this cast throw.
        /// </summary>
        protected IRouteJobChargeContext DataContext
        {
            get { return (IRouteJobChargeContext) Activity; }
        }

        /// <summary>
        /// Read from the state Bundle, so it is 0 if it was never set.
        /// </summary>
        protected int ChargeId
        {
            get => state.GetInt(nameof(ChargeId));
            set => state.PutInt(nameof(ChargeId), value);
        }

        protected string Name
        {
            get { return state.GetString(nameof(Name)); }
            set { state.PutString(nameof(Name), value); }
        }

        protected string UOM
        {
            get { return state.GetString(nameof(UOM)); }
            set { state.PutString(nameof(UOM), value); }
        }

        /// <summary>
        /// Chooses between the expected and unexpected charge labels; Bundle.GetBoolean returns
        /// false when the key was never set.
        /// </summary>
        protected bool IsExpected
        {
            get { return state.GetBoolean(nameof(IsExpected)); }
            set { state.PutBoolean(nameof(IsExpected), value); }
        }

        /// <summary>
        /// Display-only; NewInstance formats it with the current culture.
        /// </summary>
        protected string ExpectedQuantity
        {
            get { return state.GetString(nameof(ExpectedQuantity)); }
            set { state.PutString(nameof(ExpectedQuantity), value); }
        }

        /// <summary>
        /// Editable value: an en-US decimal string when valid, or an empty string after clearing;
        /// this stored string, not the field text, is what OK parses.
        /// </summary>
        protected string ActualQuantity
        {
            get { return state.GetString(nameof(ActualQuantity)); }
            set { state.PutString(nameof(ActualQuantity), value); }
        }

        /// <summary>
        /// Backing store for all the properties above; OnCreate replaces it with the saved Bundle
        /// when restoring.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// Creates a new instance of the EditRouteJobChargeDialog.
        /// </summary>
        /// <param name="context">The context (e.g. the main activity) that will be displaying the dialog, and which
        /// will replay the saved value back to the page via the IRouteJobChargeContext interface</param>
        /// <param name="charge">The charge.</param>
        ///
        /// <returns>An instance of the EditRouteJobChargeDialog</returns>
        public static EditRouteJobChargeDialog NewInstance(Activity context, RouteJobCharge charge)
        {
            // Checks only the activity passed in; DataContext later casts whichever activity hosts
            // the fragment.
            if (!(context is IRouteJobChargeContext))
                throw new ArgumentException("context must implement IRouteJobChargeContext");

            var result = new EditRouteJobChargeDialog();
            // The title comes from a string resource, and the charge name is shown in the content
            // instead.
            result.Title = context.Resources.GetString(Resource.String.edit_charge);
            result.ChargeId = charge.ChargeId;
            result.Name = charge.Name;
            result.UOM = charge.UOMName;
            result.IsExpected = charge.IsExpected;
            result.ExpectedQuantity = charge.ExpectedQuantity.ToString();
            // Starts at the recorded actual quantity or, when none exists, at the expected
            // quantity, both in en-US form so the en-US parse on OK reads them back; e.g. expected
            // 2.5 with no actual gives "2.5".
            result.ActualQuantity = (charge.ActualQuantity.HasValue) ? charge.ActualQuantity.Value.ToString(CultureInfo.GetCultureInfo("en-US")) : charge.ExpectedQuantity.ToString(CultureInfo.GetCultureInfo("en-US"));

            return result;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Saved under StateKey so OnCreate can pick the same values up after recreation.
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Swaps in the saved Bundle before base.OnCreate runs.
                this.state = savedInstanceState.GetBundle(StateKey);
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

        /// <summary>
        /// Fills the labels from state and wires the actual-quantity field; there are no step
        /// buttons, so typing is the only way to change the value here.
        /// </summary>
        public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.EditChargeDialog, null);

            if (view != null)
            {
                view.FindViewById<TextView>(Resource.Id.chargeName).Text = Name;
                view.FindViewById<TextView>(Resource.Id.uom).Text = UOM;
                view.FindViewById<TextView>(Resource.Id.quantity).Text = ExpectedQuantity;
                var chargeType = view.FindViewById<TextView>(Resource.Id.chargeType);
                // IsExpected picks the label text from string resources.
                if (IsExpected)
                {
                    chargeType.Text = ParentContext.Resources.GetString(Resource.String.expected_charge);
                }
                else
                {
                    chargeType.Text = ParentContext.Resources.GetString(Resource.String.unexpected_charge);
                }

                var quantity = view.FindViewById<TextView>(Resource.Id.actualQuantity);
                // Assigned before the handler is attached, so the initial value is not parsed
                // again.
                quantity.Text = ActualQuantity;
            
                quantity.TextChanged += (s, e) =>
                {
                    // Non-empty text is parsed with NumberStyles.Any under en-US, so "1,250" is
                    // accepted and stored as "1250"; text that fails, such as "-", is replaced by
                    // the last stored value, which fires this handler again.
                    if (e.Text.ToString() != string.Empty)
                    {
                        decimal val;
                        if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out val))
                            ActualQuantity = val.ToString(CultureInfo.GetCultureInfo("en-US"));
                        else
                            quantity.Text = ActualQuantity;
                    }
                    else // value cleared
                    {
                        // An empty field is stored as an empty string, which OK reports as null.
                        ActualQuantity = string.Empty;
                    }
                };
            }

            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.OK), OkButtonTag, true);
            }

            Cancelable = true;

            return view;
        }

        protected override IMobileDialogEventListener DialogEventListener
        {
            // This dialog itself receives its button events.
            get { return this; }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Only OK is handled: a stored "3" is sent as 3 and an empty or unparseable value as
            // null, and nothing is sent if the activity's UpdateRouteJobCharge is null.
            if (buttonTag == OkButtonTag)
            {
                // Let the app know that the value is available

                if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                    DataContext.UpdateRouteJobCharge?.Invoke(ChargeId, val);
                else
                    DataContext.UpdateRouteJobCharge?.Invoke(ChargeId, null);

                // Hidden before Dismiss, using the kept content view.
                HideSoftInput(view);
                Dismiss();
            }
        }

        /// <summary>
        /// Does nothing unless a view inside the content has focus; it uses the attached Activity's
        /// input method service.
        /// </summary>
        private void HideSoftInput(global::Android.Views.View view)
        {
            if (view.FindFocus() != null)
            {
                InputMethodManager method = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                method.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }
    }
}
