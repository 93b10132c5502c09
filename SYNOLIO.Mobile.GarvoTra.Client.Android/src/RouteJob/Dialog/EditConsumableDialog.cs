/*
 * Lets the user see a consumable's planned quantity and change its actual quantity, either by
 * typing or with the minus, plus and reset buttons, then passes the result to the hosting activity
 * when OK is pressed. All the values live in one Bundle behind typed properties. NewInstance fills
 * that Bundle, OnSaveInstanceState nests it under a fixed key, and OnCreate swaps it back in, so
 * the values survive the fragment being recreated. The buttons only write the quantity field's
 * text, and the field's TextChanged handler copies valid text into Actual. On OK, Actual is parsed
 * with en-US rules and sent to the activity's UpdateConsumable callback as a decimal, or as null
 * when it is empty or unparseable.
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
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    /// <summary>
    /// A dialog that allows the user to edit and save a consumable's Actual quantity.
    /// </summary>
    public class EditConsumableDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Tag given to the OK button in AddButton and matched in DialogButtonClicked to recognise
        /// its click.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";
        /// <summary>
        /// Key under which the whole state Bundle is nested inside the fragment's saved instance
        /// state.
        /// </summary>
        private const string StateKey = "ConsumableEditor_State";
        /// <summary>
        /// Inflated content view, kept so DialogButtonClicked can hide the soft keyboard for its
        /// window.
        /// </summary>
        global::Android.Views.View view;

        /// <summary>
        /// Casts whatever activity the fragment is attached to at the time of the call; if that
        /// activity does not implement IEditConsumableContext, the cast throws.
        /// </summary>
        protected IEditConsumableContext DataContext
        {
            get { return (IEditConsumableContext) Activity; }
        }

        /// <summary>
        /// Read from the state Bundle, so it is 0 if it was never set; NewInstance sets it from
        /// consumable.GetId().
        /// </summary>
        protected int ConsumableId
        {
            get => state.GetInt(nameof(ConsumableId));
            set => state.PutInt(nameof(ConsumableId), value);
        }

        /// <summary>
        /// The setter also copies the text into the dialog Title, so setting the description
        /// retitles the dialog too.
        /// </summary>
        protected string Description
        {
            get 
            {
                return state.GetString(nameof(Description));
            }
            set 
            {
                state.PutString(nameof(Description), value); 
                Title = value; 
            }
        }

        /// <summary>
        /// Display-only text of the planned quantity; NewInstance formats it with the current
        /// culture, not en-US.
        /// </summary>
        protected string Planned
        {
            get { return state.GetString(nameof(Planned)); }
            set { state.PutString(nameof(Planned), value); }
        }

        /// <summary>
        /// Current actual quantity as text: an en-US decimal string when valid, or an empty string
        /// after the field is cleared; OK parses this stored value, not the field text.
        /// </summary>
        protected string Actual
        {
            get { return state.GetString(nameof(Actual)); }
            set { state.PutString(nameof(Actual), value); }
           
        }

        /// <summary>
        /// Backing store for the properties above; OnCreate replaces it with the saved Bundle, so
        /// later property reads return the restored values.
        /// </summary>
        private Bundle state = new Bundle();

        /// <summary>
        /// Builds the content from the current state and wires the quantity editor; each control is
        /// looked up by id and skipped if the layout lacks it, and the buttons are wired only when
        /// the actual-quantity field exists.
        /// </summary>
        public override global::Android.Views.View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.EditConsumableDialog, null);

            var plannedQuantity = view.FindViewById<TextView>(Resource.Id.consumablePlannedQuantity);
            if (plannedQuantity != null)
            {
                plannedQuantity.Text = Planned.ToString();
            }

            var actualQuantity = view.FindViewById<TextView>(Resource.Id.consumableActualQuantity);
            if (actualQuantity != null)
            {
                // The text is set before the handler is attached, so loading the initial value
                // does not run the parse-and-store logic.
                actualQuantity.Text = Actual.ToString();
                actualQuantity.TextChanged += (s, e) =>
                {
                    // Non-empty text is parsed with NumberStyles.Any under en-US, which accepts
                    // forms such as "1,000" or " 12.5 "; a valid value is stored in canonical
                    // form, e.g. "1,000" is kept in Actual as "1000" while the field still shows
                    // what was typed.
                    if (e.Text.ToString() != string.Empty)
                    {
                        decimal val;
                        // When parsing fails, e.g. for a lone "-" or "abc", the field is reset to
                        // the last stored Actual; that assignment fires this handler again with a
                        // value it already accepted.
                        if (decimal.TryParse(e.Text.ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out val))
                            Actual = val.ToString(CultureInfo.GetCultureInfo("en-US"));
                        else
                            actualQuantity.Text = Actual.ToString();
                    }
                    else // value cleared
                    {
                        // Clearing is allowed and stored as an empty string, which makes OK report
                        // null.
                        Actual = string.Empty;
                    }
                };
               
                // Minus never takes the value below zero: 3 becomes 2 and 1 becomes 0, while a
                // value under 1, such as 0.5 or 0, is left unchanged.
                var minusButton = view.FindViewById<Button>(Resource.Id.btnMinus);
                if (minusButton != null)
                {
                    minusButton.Click += (s, e) =>
                    {
                        // Reads the stored Actual rather than the field text and only writes the
                        // field text; the TextChanged handler then stores the new value.
                        if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                        {
                            if (val >= 1)
                                actualQuantity.Text = (val - 1).ToString(CultureInfo.GetCultureInfo("en-US"));
                        }
                        else // actual is negative-sign or nothing so it needs to default to 0.
                        {
                            // Reached when Actual is empty or unparseable, so the field restarts
                            // at 0.
                            actualQuantity.Text = "0";
                        }
                    };
                }

                // Adds one to the stored value, e.g. 2.5 becomes 3.5; with nothing valid stored,
                // the field starts at 1.
                var plusOne = view.FindViewById<Button>(Resource.Id.btnPlusOne);
                if (plusOne != null)
                {
                    plusOne.Click += (s, e) =>
                    {
                        if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 1).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "1"; 
                    };
                }

                // Sets the field to "0" whatever it held before; the TextChanged handler stores
                // it.
                var resetQuantity = view.FindViewById<Button>(Resource.Id.btnReset);
                if (resetQuantity != null)
                {
                    resetQuantity.Click += (s, e) =>
                    {
                        actualQuantity.Text = "0";
                    };
                }

                // Same pattern as plus-one with a step of 2, falling back to 2 when nothing valid
                // is stored.
                var plusTwo = view.FindViewById<Button>(Resource.Id.btnPlusTwo);
                if (plusTwo != null)
                {
                    plusTwo.Click += (s, e) =>
                    {
                        if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                            actualQuantity.Text = (val + 2).ToString(CultureInfo.GetCultureInfo("en-US"));
                        else // actual is negative-sign or nothing so it needs to default to positive.
                            actualQuantity.Text = "2";

                    };
                }

                // Step of 5: from 3 the field becomes 8, and with nothing valid stored it becomes
                // 5.
                var plusFive = view.FindViewById<Button>(Resource.Id.btnPlusFive);
                if (plusFive != null)
                {
                    plusFive.Click += (s, e) =>
                    {
                        if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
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
                        if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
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
        /// Creates a new instance of the EditConsumableDialog.
        /// </summary>
        /// <param name="context">The context (e.g. the main activity) that will be displaying the dialog, and which
        /// will replay the saved value back to the page via the IEditConsumableContext interface</param>
        /// <param name="consumable">The consumable.</param>
        ///
        /// <returns>An instance of the EditConsumableDialog</returns>
        public static EditConsumableDialog NewInstance(Activity context, IConsumable consumable)
        {
            // Fails before any state is built if the caller's activity cannot receive the update
            // callback; only this activity is checked, and DataContext later casts whichever
            // activity hosts the fragment.
            if (!(context is IEditConsumableContext))
                throw new ArgumentException("context must implement IEditConsumableContext");
            var result = new EditConsumableDialog();
            
            result.Title = consumable.Description;
            result.ConsumableId = consumable.GetId();
            // The Description setter sets Title again with the same text.
            result.Description = consumable.Description;
            result.Planned = consumable.Planned.ToString();
            // Starts the editor at the recorded actual quantity, or at the planned quantity when
            // none is recorded; e.g. planned 4 with no actual gives "4". Both are formatted with
            // en-US so the later en-US parses read them back.
            result.Actual = (consumable.Actual.HasValue) ? Convert.ToString(consumable.Actual, CultureInfo.GetCultureInfo("en-US")) : Convert.ToString(consumable.Planned, CultureInfo.GetCultureInfo("en-US"));

            return result;
        }

        /// <summary>
        /// Nests the state Bundle under StateKey so OnCreate can restore it when the fragment is
        /// recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Replaces the empty Bundle from the field initialiser with the saved one before
                // base.OnCreate runs.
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
        /// Returns this dialog itself as the listener for its dialog button events.
        /// </summary>
        protected override IMobileDialogEventListener DialogEventListener
        {
            get { return this; }
        }

        /// <summary>
        /// Only the OK tag is handled; any other tag does nothing here.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == OkButtonTag)
            {
                // A stored value such as "7.5" is sent as 7.5, and an empty value as null; the
                // null-conditional call skips the callback if the activity has no UpdateConsumable
                // handler set.
                if (decimal.TryParse(Actual, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out var val))
                    DataContext.UpdateConsumable?.Invoke(ConsumableId, val);
                else
                    DataContext.UpdateConsumable?.Invoke(ConsumableId, null);
                // The keyboard is hidden before Dismiss, using the kept content view's window
                // token.
                HideKeyboard(view);
                Dismiss();
            }
        }

        /// <summary>
        /// Acts only when some view inside the content has focus; it gets the input method service
        /// from the dialog's owner activity and hides the keyboard for that view's window.
        /// </summary>
        private void HideKeyboard(global::Android.Views.View view)
        {
            if (view.FindFocus() != null)
            {
                InputMethodManager method = (InputMethodManager)Dialog.OwnerActivity.GetSystemService(Context.InputMethodService);
                method.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }
    }
}
