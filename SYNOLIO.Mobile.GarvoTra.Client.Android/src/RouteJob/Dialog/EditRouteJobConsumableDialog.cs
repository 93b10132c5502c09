/*
 * Lets the user see a route job consumable's expected quantity and set its actual quantity, either
 * by typing or with the minus, plus and reset buttons, then reports the value to the hosting
 * activity on OK. The layout and ids come from the Resource class aliased to
 * SYNOLIO.Mobile.Client.Android.Resource. All values live in one Bundle behind typed properties.
 * NewInstance fills it, OnSaveInstanceState nests it under a fixed key, and OnCreate swaps it back
 * in when the fragment is recreated. The buttons only rewrite the field text, and the field's
 * TextChanged handler copies valid text into ActualQuantity. OK then parses that stored string
 * with en-US rules and sends a decimal or null through UpdateRouteJobConsumable.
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
using Resource = SYNOLIO.Mobile.Client.Android.Resource;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    /// <summary>
    /// A dialog that allows the user to edit and save a consumable's Actual quantity.
    /// </summary>
    public class EditRouteJobConsumableDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Tag given to the OK button and compared in DialogButtonClicked.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key for nesting the state Bundle inside the saved instance state.
        /// </summary>
        private const string StateKey = "RouteJobConsumableEditor_State";
        /// <summary>
        /// Content view kept for hiding the soft keyboard when OK is pressed.
        /// </summary>
        global::Android.Views.View view;

        /// <summary>
        /// Casts the currently attached activity; it throws if that activity does not implement
        /// IRouteJobConsumablesContext.
        /// </summary>
        protected IRouteJobConsumablesContext DataContext
        {
            get { return (IRouteJobConsumablesContext) Activity; }
        }

        /// <summary>
        /// Comes from the state Bundle, so it reads 0 until NewInstance sets it.
        /// </summary>
        protected int ConsumableId
        {
            get => state.GetInt(nameof(ConsumableId));
            set => state.PutInt(nameof(ConsumableId), value);
        }

        /// <summary>
        /// Setting the name also sets the dialog Title to the same text.
        /// </summary>
        protected string Name
        {
            get
            {
                return state.GetString(nameof(Name));
            }
            set
            {
                state.PutString(nameof(Name), value); 
                Title = value; 
            }
        }

        /// <summary>
        /// Display-only expected quantity, formatted by NewInstance with the current culture.
        /// </summary>
        protected string ExpectedQuantity
        {
            get { return state.GetString(nameof(ExpectedQuantity)); }
            set { state.PutString(nameof(ExpectedQuantity), value); }
        }

        /// <summary>
        /// The actual quantity as text: an en-US decimal string when valid, or an empty string
        /// after clearing; OK parses this rather than the field.
        /// </summary>
        protected string ActualQuantity
        {
            get { return state.GetString(nameof(ActualQuantity)); }
            set { state.PutString(nameof(ActualQuantity), value); }
           
        }

        /// <summary>
        /// Holds every property value; OnCreate replaces it with the saved Bundle, so reads after
        /// that see the restored values.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// Builds the content from state and wires the editor; missing controls are skipped, and
        /// all buttons depend on the actual-quantity field being present.
        /// </summary>
        public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.EditConsumableDialog, null);

            var plannedQuantity = view.FindViewById<TextView>(Resource.Id.consumablePlannedQuantity);
            if (plannedQuantity != null)
            {
                plannedQuantity.Text = ExpectedQuantity.ToString();
            }

            var actualQuantity = view.FindViewById<TextView>(Resource.Id.consumableActualQuantity);
            if (actualQuantity != null)
            {
                // Set before the TextChanged handler is attached, so the initial load bypasses
                // parsing.
                actualQuantity.Text = ActualQuantity.ToString();
                actualQuantity.TextChanged += (s, e) =>
                {
                    // Non-empty input is parsed with NumberStyles.Any under en-US; e.g. " 1,000 "
                    // is accepted and stored as "1000", while the field keeps the typed text.
                    if (e.Text.ToString() != string.Empty)
                    {
                        decimal val;
                        // On a failed parse, such as a lone "-", the field reverts to the last
                        // stored ActualQuantity, and that assignment fires this handler again with
                        // an accepted value.
                        if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out val))
                            ActualQuantity = val.ToString(CultureInfo.GetCultureInfo("en-US"));
                        else
                            actualQuantity.Text = ActualQuantity.ToString();
                    }
                    else // value cleared
                    {
                        // A cleared field is stored as an empty string, which OK turns into null.
                        ActualQuantity = string.Empty;
                    }
                };
               
                // Minus stops at zero: 4 becomes 3 and 1 becomes 0, but values under 1, such as
                // 0.25 or 0, are left as they are.
                var minusButton = view.FindViewById<Button>(Resource.Id.btnMinus);
                if (minusButton != null)
                {
                    minusButton.Click += (s, e) =>
                    {
                        // Works from the stored ActualQuantity and writes only the field text; the
                        // TextChanged handler stores the result.
                        if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                        {
                            if (val >= 1)
                                actualQuantity.Text = (val - 1).ToString(CultureInfo.GetCultureInfo("en-US"));
                        }
                        else // actual is negative-sign or nothing so it needs to default to 0.
                        {
                            // An empty or unparseable stored value restarts the field at 0.
                            actualQuantity.Text = "0";
                        }
                    };
                }

                // Adds one, e.g. 6 becomes 7; with nothing valid stored, the field becomes 1.
                var plusOne = view.FindViewById<Button>(Resource.Id.btnPlusOne);
                if (plusOne != null)
                {
                    plusOne.Click += (s, e) =>
                    {
                        if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 1).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "1";  
                    };
                }

                // Forces the field to "0"; the TextChanged handler records it.
                var resetQuantity = view.FindViewById<Button>(Resource.Id.btnReset);
                if (resetQuantity != null)
                {
                    resetQuantity.Click += (s, e) =>
                    {
                        actualQuantity.Text = "0";
                    };
                }

                // Step of 2, falling back to 2 when nothing valid is stored.
                var plusTwo = view.FindViewById<Button>(Resource.Id.btnPlusTwo);
                if (plusTwo != null)
                {
                    plusTwo.Click += (s, e) =>
                    {
                        if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 2).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "2";

                    };
                }

                // Step of 5: 1.5 becomes 6.5, and with nothing valid stored the field becomes 5.
                var plusFive = view.FindViewById<Button>(Resource.Id.btnPlusFive);
                if (plusFive != null)
                {
                    plusFive.Click += (s, e) =>
                    {
                        if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 5).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "5";

                    };
                }

                // Step of 10, falling back to 10 when nothing valid is stored.
                var plusTen = view.FindViewById<Button>(Resource.Id.btnPlusTen);
                if (plusTen != null)
                {
                    plusTen.Click += (s, e) =>
                    {
                        if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 10).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "10";

                    };
                }
            }

            // Customise the dialog's buttons--only add them the first time, so they don't get lost on rotate
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.OK), OkButtonTag, true);

            }

            Cancelable = true;

            return view;
        }

        /// <summary>
        /// Creates a new instance of the EditRouteJobConsumableDialog.
        /// </summary>
        /// <param name="context">The context (e.g. the main activity) that will be displaying the dialog, and which
        /// will replay the saved value back to the page via the IRouteJobConsumablesContext interface</param>
        /// <param name="consumable">The consumable.</param>
        ///
        /// <returns>An instance of the EditRouteJobConsumableDialog</returns>
        public static EditRouteJobConsumableDialog NewInstance(Activity context, RouteJobConsumable consumable)
        {
            // Rejects an activity that cannot receive the update before any state is built; only
            // this activity is checked, and DataContext casts the hosting one later.
            if (!(context is IRouteJobConsumablesContext))
                throw new ArgumentException("context must implement IRouteJobConsumablesContext");
            var result = new EditRouteJobConsumableDialog();
            
            result.Title = consumable.Name;
            result.ConsumableId = consumable.ConsumableId;
            // The Name setter sets Title again with the same text.
            result.Name = consumable.Name;
            result.ExpectedQuantity = consumable.ExpectedQuantity.ToString();
            // Uses the recorded actual quantity, or the expected quantity when none is recorded;
            // e.g. expected 12 with no actual starts the editor at "12". The en-US formatting
            // matches the en-US parses used later.
            result.ActualQuantity = (consumable.ActualQuantity.HasValue) ? consumable.ActualQuantity.Value.ToString(CultureInfo.GetCultureInfo("en-US")) : consumable.ExpectedQuantity.ToString(CultureInfo.GetCultureInfo("en-US"));

            return result;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the state Bundle under StateKey for OnCreate to restore after recreation.
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Replaces the initial empty Bundle with the saved one before base.OnCreate runs.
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

        protected override IMobileDialogEventListener DialogEventListener
        {
            // This dialog itself handles its button events.
            get { return this; }
        }

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            // Only the OK tag is acted on; other tags are ignored here.
            if (buttonTag == OkButtonTag)
            {
                // A stored "2.5" is sent as 2.5 and an empty value as null; the null-conditional
                // call skips the callback when UpdateRouteJobConsumable is not set.
                if (decimal.TryParse(ActualQuantity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                    DataContext.UpdateRouteJobConsumable?.Invoke(ConsumableId, val);
                else
                    DataContext.UpdateRouteJobConsumable?.Invoke(ConsumableId, null);
                // Hides the keyboard through the kept content view before dismissing.
                HideSoftInput(view);
                Dismiss();
            }
        }

        /// <summary>
        /// Acts only when a view inside the content holds focus; it hides the keyboard through the
        /// attached Activity's input method service.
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
