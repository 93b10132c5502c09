/*
 * Edits the time-off of a job. NewInstance stores the time-on, the original time-off and the
 * current time-off as strings in a Bundle. Typed text, the plus and minus buttons and the reload
 * button change the current value. After each change, Refresh enables the subtract and reload
 * buttons only while that value is after time-on, and sets an error on the field while it is
 * before time-on. On OK with no error, the value is passed to the host's SetTimeOffData; any other
 * button just hides the keyboard and dismisses.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using View = global::Android.Views.View;

public class RouteJobTimeOffDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
{
    protected IRouteJobContext DataContext => (IRouteJobContext)Activity;

    /// <summary>
    /// Each value is stored as its current-culture string and parsed back with the same culture, so
    /// anything below whole seconds is lost on every write.
    /// </summary>
    protected DateTime? TimeOnValue
    {
        get => DateTime.Parse(state.GetString("TimeOnValue"));
        set => state.PutString("TimeOnValue", value.ToString());
    }

    protected DateTime? TimeOriginalValue
    {
        get => DateTime.Parse(state.GetString("TimeOriginalValue"));
        set => state.PutString("TimeOriginalValue", value.ToString());
    }

    protected DateTime? TimeActualValue
    {
        get => DateTime.Parse(state.GetString("TimeActualValue"));
        set => state.PutString("TimeActualValue", value.ToString());
    }

    private const string OkButtonTag = "BUTTON_OK";
    private const string StateKey = "RouteJobTimeDialog_State";
    /// <summary>
    /// These views are kept as fields so that Refresh can enable or disable them and set the error
    /// after any change.
    /// </summary>
    private View view;
    private EditText timeActualValue;
    private ImageButton reload;
    private Button subtract1;
    private Button subtract5;
    private Button subtract10;

    public RouteJobTimeOffDialog()
    {

    }

    public static RouteJobTimeOffDialog NewInstance(Activity context, DateTime? timeOnData, DateTime? timeOffData)
    {
        if (context is not IRouteJobContext)
            throw new ArgumentException("context must implement IRouteJobContext");

        var dialog = new RouteJobTimeOffDialog();
        dialog.Title = context.Resources.GetString(Resource.String.job_time_off);
        // With time-on 08:00 and time-off 16:30, the current and original values are both 16:30.
        // With no time-off, both start equal to time-on, so subtract and reload start disabled.
        var currentValue = timeOnData ?? DateTime.Now;
        dialog.TimeActualValue = timeOffData ?? currentValue;
        dialog.TimeOriginalValue = timeOffData ?? currentValue;
        dialog.TimeOnValue = timeOnData ?? DateTime.Now;
        return dialog;
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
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

    public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        view = inflater.Inflate(Resource.Layout.dialog_routejobtime, null, false);
        if (view is not null)
        {
            timeActualValue = view.FindViewById<EditText>(Resource.Id.time_off_text);
            if (timeActualValue is not null)
            {
                // Only the short time is shown. Parsing the text back gives that time on the
                // stored date, with seconds dropped.
                timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                timeActualValue.TextChanged += (s, e) =>
                {
                    // A cleared field leaves the stored value as it was, but Refresh still runs.
                    if (e.Text.ToString() != string.Empty)
                    {
                        var newDate = DateTime.Now;
                        // Text that does not parse is kept while the user types; the field shows
                        // the last valid value again when it loses focus.
                        if (DateTime.TryParse(e.Text.ToString(), out newDate))
                        {
                            // A stored value of 16:30 on day D with "17:05" typed becomes 17:05 on
                            // day D. A typed time earlier than time-on makes Refresh set the
                            // error.
                            TimeActualValue = TimeActualValue.Value.Date + newDate.TimeOfDay;
                        }
                    }
                    Refresh();
                };

                timeActualValue.FocusChange += (s, e) =>
                {
                    // Only text that does not parse is replaced. An empty field stays empty, and
                    // the OK handler then falls back to the original value.
                    if (!e.HasFocus && timeActualValue.Text != string.Empty && !DateTime.TryParse(timeActualValue.Text, out _))
                        timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                };

                reload = view.FindViewById<ImageButton>(Resource.Id.reload_image);
                if (reload is not null)
                {
                    reload.Click += (s, e) =>
                    {
                        // Restores both the value and the text to the time-off given at creation.
                        // The text change re-enters the watcher, which re-parses the same time.
                        TimeActualValue = TimeOriginalValue;
                        timeActualValue.Text = TimeOriginalValue.Value.ToShortTimeString();
                        Refresh();
                    };
                }

                subtract1 = view.FindViewById<Button>(Resource.Id.subtract_1_min);
                if (subtract1 is not null)
                {
                    subtract1.Click += (s, e) =>
                    {
                        // Subtracting never goes below time-on. With time-on 08:00 and a value of
                        // 08:03, subtracting 5 would give 07:58, so the value is set to 08:00
                        // instead.
                        if (TimeActualValue.Value.AddMinutes(-1) >= TimeOnValue)
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-1);
                            timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        }
                        else
                        {
                            // The text is written first, which makes the watcher store the time-on
                            // clock time on the current value's date. The next line then
                            // overwrites that with the exact TimeOnValue.
                            timeActualValue.Text = TimeOnValue.Value.ToShortTimeString();
                            TimeActualValue = TimeOnValue;
                        }
                        Refresh();
                    };
                }

                subtract5 = view.FindViewById<Button>(Resource.Id.subtract_5_mins);
                if (subtract5 is not null)
                {
                    // Same rule as the 1-minute button, with a 5-minute step.
                    subtract5.Click += (s, e) =>
                    {
                        if (TimeActualValue.Value.AddMinutes(-5) >= TimeOnValue)
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-5);
                            timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        }
                        else
                        {
                            timeActualValue.Text = TimeOnValue.Value.ToShortTimeString();
                            TimeActualValue = TimeOnValue;
                        }
                        Refresh();
                    };
                }

                subtract10 = view.FindViewById<Button>(Resource.Id.subtract_10_mins);
                if (subtract10 is not null)
                {
                    // Same rule again, with a 10-minute step.
                    subtract10.Click += (s, e) =>
                    {
                        if (TimeActualValue.Value.AddMinutes(-10) >= TimeOnValue)
                        {
                            TimeActualValue = TimeActualValue.Value.AddMinutes(-10);
                            timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        }
                        else
                        {
                            timeActualValue.Text = TimeOnValue.Value.ToShortTimeString();
                            TimeActualValue = TimeOnValue;
                        }
                        Refresh();
                    };
                }

                // Adding has no upper limit; the stored time carries the date past midnight.
                var add1 = view.FindViewById<Button>(Resource.Id.add_1_min);
                if (add1 is not null)
                {
                    add1.Click += (s, e) =>
                    {
                        TimeActualValue = TimeActualValue.Value.AddMinutes(1);
                        timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        Refresh();
                    };
                }

                var add5 = view.FindViewById<Button>(Resource.Id.add_5_mins);
                if (add5 is not null)
                {
                    add5.Click += (s, e) =>
                    {
                        TimeActualValue = TimeActualValue.Value.AddMinutes(5);
                        timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        Refresh();
                    };
                }

                var add10 = view.FindViewById<Button>(Resource.Id.add_10_mins);
                if (add10 is not null)
                {
                    add10.Click += (s, e) =>
                    {
                        TimeActualValue = TimeActualValue.Value.AddMinutes(10);
                        timeActualValue.Text = TimeActualValue.Value.ToShortTimeString();
                        Refresh();
                    };
                }

                // Sets the initial enabled state and error for the starting value. Refresh does
                // nothing until all the subtract buttons have been found.
                Refresh();
            }
        }
        if (savedInstanceState == null)
        {
            AddButton(ParentContext.Resources.GetString(Resource.String.cancel), "CANCEL", true);
            AddButton(ParentContext.Resources.GetString(Resource.String.ok), OkButtonTag, true);
        }
        // Not cancelable, so the dialog closes through DialogButtonClicked.
        Cancelable = false;
        return view;
    }

    protected override IMobileDialogEventListener DialogEventListener => this;

    private Bundle state = new Bundle();

    public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
    {
        switch (buttonTag)
        {
            case OkButtonTag:
                {
                    // Error is set only by Refresh, while the value is before time-on. In that
                    // case return leaves the dialog open and the keyboard shown.
                    if (timeActualValue.Error is null)
                    {
                        if (timeActualValue.Text == string.Empty)
                            TimeActualValue = TimeOriginalValue;
                        // SpecifyKind only labels the value as local time; it does not convert it.
                        DataContext.SetTimeOffData(DateTime.SpecifyKind(TimeActualValue.Value, DateTimeKind.Local));
                    }
                    else
                        return;

                    break;
                }
            // Cancel and any other tag skip saving but still hide the keyboard and dismiss below.
            default:
                break;
        }

        HideKeyboard(view);
        this.Dismiss();
    }

    void HideKeyboard(View view)
    {
        View currentFocus = view.FindFocus();
        if (currentFocus is not null)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }

    private void Refresh()
    {
        if (view is not null && subtract1 is not null && subtract5 is not null && subtract10 is not null && timeActualValue is not null)
        {
            // When the value equals time-on, the subtract and reload buttons are disabled but no
            // error is shown. The error appears only when the value is strictly before time-on,
            // for example a typed 07:50 against a time-on of 08:00.
            if (TimeActualValue > TimeOnValue)
            {
                subtract1.Enabled = true;
                subtract5.Enabled = true;
                subtract10.Enabled = true;
                reload.Enabled = true;
            }
            else
            {
                subtract1.Enabled = false;
                subtract5.Enabled = false;
                subtract10.Enabled = false;
                reload.Enabled = false;
            }
            timeActualValue.Error = (TimeActualValue < TimeOnValue) ? ParentContext.Resources.GetString(Resource.String.job_time_off_error) : null;
        }
    }
}
