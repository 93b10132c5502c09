/*
 * A dialog for editing a route job's time-on value, starting from a given time or the current
 * time. The original and actual times are stored as strings in a private Bundle. That Bundle is
 * saved under StateKey and restored in OnCreate, so both values survive when the fragment is
 * recreated. The user can type a time, step it by 1, 5 or 10 minutes, or reload the original.
 * Refresh enables reload only while the shown time differs from the original. Save passes the
 * actual time, marked Local, to the host activity through IRouteJobContext. Both buttons hide the
 * keyboard and close the dialog, and the dialog cannot be dismissed any other way.
 */
using System;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Runtime;
using Android.Text;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using System.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog
{
    using View = global::Android.Views.View;
    public class RouteJobTimeOnDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Marks the Save button; DialogButtonClicked stores the time only for this tag, so Cancel
        /// just closes.
        /// </summary>
        private const string OkButtonTag = "BUTTON_OK";

        View view;
        ImageButton reload;
        EditText timeActualValue;

        /// <summary>
        /// The key under which the private state Bundle is nested in the saved instance state.
        /// </summary>
        const string StateKey = "RouteJobTimeDialog_State";

        /// <summary>
        /// A cast of the host activity; NewInstance checks that the activity passed to it
        /// implements the interface.
        /// </summary>
        protected IRouteJobContext DataContext => (IRouteJobContext)Activity;

        /// <summary>
        /// Stored with the current culture's default ToString and read back with DateTime.Parse.
        /// The round trip drops fractions of a second and returns an Unspecified Kind. The getter
        /// never returns null, which is why callers use .Value directly.
        /// </summary>
        protected DateTime? TimeOriginalValue
        {
            get { return DateTime.Parse(state.GetString("TimeOriginalValue")); }
            set { state.PutString("TimeOriginalValue", value.ToString()); }
        }

        /// <summary>
        /// Stored and parsed the same way as the original value; this is the value the buttons, the
        /// text field and Save work on.
        /// </summary>
        protected DateTime? TimeActualValue {
            get { return DateTime.Parse(state.GetString("TimeActualValue")); }
            set { state.PutString("TimeActualValue", value.ToString()); }
        }

        /// <summary>
        /// Created with the field so NewInstance's initializers can write into it before OnCreate;
        /// OnCreate swaps in the saved Bundle when one exists.
        /// </summary>
        Bundle state = new Bundle();

        /// <summary>
        /// Throws ArgumentException unless the activity implements IRouteJobContext. A null time
        /// gives both values the current time.
        /// </summary>
        public static RouteJobTimeOnDialog NewInstance(global::Android.App.Activity context, DateTime? timeData)
        {
            if (!(context is IRouteJobContext))
            {
                throw new ArgumentException("context must implement IRouteJobContext");
            }

            var dialog = new RouteJobTimeOnDialog
            {
                Title = context.Resources.GetString(Resource.String.Title_RouteJob_Route_TimeOn),
                TimeActualValue = (timeData != null)
                ? timeData
                : DateTime.Now,
                TimeOriginalValue = (timeData != null)
                ? timeData
                : DateTime.Now
            };

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The private Bundle is nested in outState so OnCreate can find it under StateKey
            // after recreation.
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // A recreated fragment starts with an empty Bundle, where DateTime.Parse would get
            // null and throw; restoring here puts the saved times back.
            if (savedInstanceState != null)
                state = savedInstanceState.GetBundle(StateKey);

            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so the layout's root parameters come from the dialog's
            // container handling, not from this call.
            view = inflater.Inflate(Resource.Layout.dialog_routejob_time, null, false);

            if (view != null)
            {
                timeActualValue = view.FindViewById<EditText>(Resource.Id.editText_routejob_time);

                if (timeActualValue != null)
                {
                    // ToShortTimeString follows the current culture, so the shown format can
                    // differ between devices.
                    timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                    // This fires both when the user types and when code sets Text (step buttons,
                    // reload, focus loss). Empty text leaves the stored time alone but still runs
                    // Refresh.
                    timeActualValue.TextChanged += (s, e) =>
                    {
                        if (e.Text.ToString() != string.Empty)
                        {
                            DateTime timeActualValue;

                            if (DateTime.TryParse(e.Text.ToString(), out timeActualValue))
                            {
                                // Only the time of day is taken from the parsed text, because a
                                // time-only string parses onto today's date. For example, a stored
                                // 09:15 with "10:30" typed becomes 10:30 on the stored date.
                                TimeActualValue = TimeActualValue.Value.Date + timeActualValue.TimeOfDay;
                            }
                            else
                            {
                                // Unparseable text is kept while the user types; TimeActualValue
                                // keeps the last good time, and the field shows it again when it
                                // loses focus.
                            }

                        }
                        Refresh();
                    };

                    // On losing focus, unparseable text is replaced with the last good time; empty
                    // text is left empty, and Save then falls back to the original.
                    timeActualValue.FocusChange += (s, e) =>
                    {
                        DateTime parsedValue;
                        if (!e.HasFocus && this.timeActualValue.Text != string.Empty
                            && !DateTime.TryParse(this.timeActualValue.Text, out parsedValue))
                        {
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        }
                    };

                    reload = view.FindViewById<ImageButton>(Resource.Id.button_routejob_time_reload);

                    if (reload != null)
                    {
                        reload.Click += (s, e) =>
                        {
                            // The reset includes the date, so it also undoes steps that crossed
                            // midnight.
                            TimeActualValue = TimeOriginalValue;
                            this.timeActualValue.Text = TimeOriginalValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    // The same local is reused for the minus five and minus ten buttons; each
                    // button is optional in the layout.
                    Button minusOneButton = view.FindViewById<Button>(Resource.Id.button_time_minus_one);
                    if (minusOneButton != null)
                    {
                        minusOneButton.Click += (s, e) =>
                        {
                            // Each step button adds to the stored time, date included, and writes
                            // the short time string; the handler then parses it back onto the
                            // stored date. Example: 09:59 plus 1 gives 10:00, and 23:59 plus 1
                            // gives 00:00 on the next day.
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-1);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    minusOneButton = view.FindViewById<Button>(Resource.Id.button_time_minus_five);
                    if (minusOneButton != null)
                    {
                        minusOneButton.Click += (s, e) =>
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-5);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    minusOneButton = view.FindViewById<Button>(Resource.Id.button_time_minus_ten);
                    if (minusOneButton != null)
                    {
                        minusOneButton.Click += (s, e) =>
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-10);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    // As with the minus buttons, one local is reused for the plus one, five and
                    // ten buttons.
                    Button plusOneButton = view.FindViewById<Button>(Resource.Id.button_time_plus_one);
                    if (plusOneButton != null)
                    {
                        plusOneButton.Click += (s, e) =>
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(1);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    plusOneButton = view.FindViewById<Button>(Resource.Id.button_time_plus_five);
                    if (plusOneButton != null)
                    {
                        plusOneButton.Click += (s, e) =>
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(5);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }

                    plusOneButton = view.FindViewById<Button>(Resource.Id.button_time_plus_ten);
                    if (plusOneButton != null)
                    {
                        plusOneButton.Click += (s, e) =>
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(10);
                            this.timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                            Refresh();
                        };
                    }
                    // The first Refresh runs with actual equal to original, so reload starts
                    // disabled.
                    Refresh();
                }
            }

            // Buttons are added only on first creation; after a restore they are not added again.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.Cancel), "CANCEL", true);
                AddButton(ParentContext.Resources.GetString(Resource.String.Save), RouteJobTimeOnDialog.OkButtonTag, true);
            }

            // Back and outside taps do not close the dialog, so it closes only through its
            // buttons.
            Cancelable = false;

            return view;
        }

        /// <summary>
        /// The dialog handles its own button clicks.
        /// </summary>
        protected override IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == RouteJobTimeOnDialog.OkButtonTag)
            {
                // An empty field means no change, so the original time is saved.
                if (timeActualValue.Text == string.Empty)
                {
                    TimeActualValue = TimeOriginalValue;
                }

                // SpecifyKind marks the time as Local, since the Parse inside the getter returns
                // Unspecified.
                DataContext.SetTimeOnData(DateTime.SpecifyKind(TimeActualValue.Value,DateTimeKind.Local));
            }

            HideKeyboard(view);
            Dismiss();
        }

        private void HideKeyboard(View view)
        {
            // The keyboard is hidden only when something in the dialog's view has focus.
            if (view.FindFocus() != null)
            {
                var inputManager = (global::Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(view.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        void Refresh()
        {
            if (view != null)
            {
                // Only the short time strings are compared, so date and seconds are ignored. For
                // example, stepping forward a full 24 hours shows the same time again and disables
                // reload even though the date changed.
                if (TimeActualValue.Value.ToShortTimeString() != TimeOriginalValue.Value.ToShortTimeString())
                {
                    reload.Enabled = true;
                }
                else
                {
                    reload.Enabled = false;
                }
            }
        }
    }
}
