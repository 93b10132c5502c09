/*
 * Vehicle-check page where the driver sets the route start time, shown in local time and stored in
 * UTC. OnCreateView fills the text field from the route, or from now when none is set. The step
 * and now buttons only rewrite that text. The TextChanged handler parses entries, places them on a
 * date, refuses future times and writes the route start, shift start and timestamp to DataContext.
 * timeRouteValue carries the last accepted local value for the next step.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Android.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckStartRouteFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// Local time of the last accepted value; the step buttons count from it.
        /// </summary>
        private DateTime timeRouteValue;

        /// <summary>
        /// Each view field is looked up in OnCreateView, and the setup below skips any that the
        /// layout did not provide.
        /// </summary>
        private EditText timeActualValue;
        private Button subtract1Button;
        private Button nowButton;
        private Button add1Button;
        private Button subtract10Button;
        private Button add10Button;
        private Button subtract1HourButton;
        private Button add1HourButton;

        public VehicleCheckStartRouteFragment()
        {
        }

        protected VehicleCheckStartRouteFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds a page with an empty argument bundle and the localized tab title, then passes it
        /// through the base NewInstance.
        /// </summary>
        public static VehicleCheckStartRouteFragment NewInstance()
        {
            var fragment = new VehicleCheckStartRouteFragment { Arguments = new Bundle() };
            fragment.Title = Application.Context.Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckStartRouteTab);
            fragment = NewInstance(fragment) as VehicleCheckStartRouteFragment;
            return fragment;
        }

        /// <summary>
        /// Saves nothing of its own; timeRouteValue is rebuilt from DataContext when the view is
        /// created again.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(SYNOLIO.Mobile.Client.Android.Resource.Layout.vehicle_check_start_route, container, false);

            timeActualValue = (EditText)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_value);
            subtract1Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_subtract1_button);
            nowButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_now_button);
            add1Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_add1_button);
            subtract10Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_subtract10_button);
            add10Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_add10_button);
            subtract1HourButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_subtract1Hour_button);
            add1HourButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_route_time_add1Hour_button);

            // Without a route no time is shown, and edits and button presses are not stored.
            if (DataContext.Route != null)
            {
                // Keeps the local time so the step buttons show what the driver sees.
                timeRouteValue = !DataContext.Route.ExplicitStartRouteTime.HasValue ? DateTime.Now : DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime();

                if (timeActualValue != null)
                {
                    // when we don't have a start time, we display the time as now local and set the route value to now. The display should be local time,
                    // but the stored value needs to be utc, so it is not automatically converted twice when the server side sees it.
                    if (DataContext.Route.ExplicitStartRouteTime.HasValue)
                    {
                        // ToLocalTime treats a stored value of Unspecified kind as UTC; the short
                        // time format matches what the handler parses back.
                        timeActualValue.Text = DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime().ToShortTimeString();
                    }
                    else
                    {
                        timeActualValue.Text = DateTime.Now.ToShortTimeString();
                        // Stores now straight away, so a route with no start time gets one just by
                        // opening this page.
                        DataContext.Route.ExplicitStartRouteTime = DateTime.UtcNow;
                    }

                    // Each control is enabled only when AllowDriverTimeEdit is true.
                    timeActualValue.Enabled = AllowDriverTimeEdit;
                    // Attached after the initial text is set, so filling the field does not run
                    // it; every later change, including those from the buttons, goes through here.
                    timeActualValue.TextChanged += (s, e) =>
                        {
                            // Cleared text is ignored and leaves the stored time as it was.
                            if (e.Text.ToString() != string.Empty)
                            {
                                // A time alone is placed on the day nearest the last accepted
                                // value, so steps across midnight keep the right date.
                                DateTime enteredDateTime = DateTime.UtcNow;

                                // try parse to make sure what is entered is the correct format.
                                if (DateTime.TryParse(e.Text.ToString(), out enteredDateTime))
                                {
                                    // Taken once so the same instant serves both the check and the
                                    // reset text.
                                    var now = DateTime.Now;

                                    // Only the parsed time of day is used; the date comes from
                                    // timeRouteValue and keeps its Local kind, so ToUniversalTime
                                    // below converts from local time.
                                    enteredDateTime = timeRouteValue.Date + enteredDateTime.TimeOfDay;
                                    // Example: last value 00:05 on day D and entered 23:55 give D
                                    // 23:55, 23 h 50 ahead, so it moves back to 23:55 on the day
                                    // before; last value 23:50 and entered 00:05 move forward to
                                    // 00:05 the next day.
                                    if (enteredDateTime - timeRouteValue > TimeSpan.FromHours(12))
                                        enteredDateTime = enteredDateTime.AddDays(-1);
                                    else if (timeRouteValue - enteredDateTime > TimeSpan.FromHours(12))
                                        enteredDateTime = enteredDateTime.AddDays(1);

                                    // Check arrival time is not in the future
                                    if (enteredDateTime > now)
                                    {
                                        // Setting Text runs this handler again at once with the
                                        // new text, which is handled like any entry; the error is
                                        // set only afterwards, so that nested run cannot clear it.
                                        timeActualValue.Text = now.ToShortTimeString();
                                        timeActualValue.Error = Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckStartArrivalValidationTimeInFuture);
                                    }
                                    else
                                    {
                                        // An accepted value clears any earlier error.
                                        timeActualValue.Error = null;

                                        timeRouteValue = enteredDateTime;

                                        // store as utc time since the api expects this.
                                        DataContext.Route.ExplicitStartRouteTime = enteredDateTime.ToUniversalTime();

                                        //Also update vehicle check start shift time.
                                        DataContext.VehicleCheck.StartShiftTime = enteredDateTime.ToUniversalTime();

                                        // All three fields get the same UTC instant, so the shift
                                        // start follows the route start.
                                        DataContext.VehicleCheck.Timestamp = enteredDateTime.ToUniversalTime();

													}

                                    // A parsed value ends here; text that does not parse, such as
                                    // a time still being typed, stays in the field unstored.
                                    return;
                                }
                            }
                        };
                }

                // The minus buttons only rewrite the text; the handler then accepts or refuses the
                // earlier time.
                if (subtract1Button != null)
                {
                    subtract1Button.Enabled = AllowDriverTimeEdit;
                    subtract1Button.Click += (s, e) =>
                        {
                            // Counts from timeRouteValue, not from the text, so repeated clicks
                            // chain through accepted values: from 08:00 two accepted clicks give
                            // 07:59, then 07:58.
                            var newTime = timeRouteValue.AddMinutes(-1);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (nowButton != null)
                {
                    nowButton.Enabled = AllowDriverTimeEdit;
                    // Writes the current local time for the handler to check and store.
                    nowButton.Click += (s, e) =>
                    {
                        timeActualValue.Text = DateTime.Now.ToShortTimeString();
                    };
                }

                if (add1Button != null)
                {
                    add1Button.Enabled = AllowDriverTimeEdit;
                    add1Button.Click += (s, e) =>
                        {
                            var newTime = timeRouteValue.AddMinutes(1);
                            var now = DateTime.Now;

                            // A plus step that would pass the current time is dropped with no
                            // message: at 08:00:30, 08:00 plus one minute is 08:01, so nothing
                            // happens.
                            if (newTime > now)
                                return;

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (subtract10Button != null)
                {
                    subtract10Button.Enabled = AllowDriverTimeEdit;
                    subtract10Button.Click += (s, e) =>
                        {
                            var newTime = timeRouteValue.AddMinutes(-10);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (add10Button != null)
                {
                    add10Button.Enabled = AllowDriverTimeEdit;
                    add10Button.Click += (s, e) =>
                        {
                            // The ten-minute step uses the same future guard.
                            var newTime = timeRouteValue.AddMinutes(10);
                            var now = DateTime.Now;

                            if (newTime > now)
                                return;

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (subtract1HourButton != null)
                {
                    subtract1HourButton.Enabled = AllowDriverTimeEdit;
                    subtract1HourButton.Click += (s, e) =>
                        {
                            // An hour back from 00:30 shows 23:30, which the handler's nearest-day
                            // rule places on the previous day.
                            var newTime = timeRouteValue.AddHours(-1);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (add1HourButton != null)
                {
                    add1HourButton.Enabled = AllowDriverTimeEdit;
                    add1HourButton.Click += (s, e) =>
                        {
                            var newTime = timeRouteValue.AddHours(1);
                            var now = DateTime.Now;

                            if (newTime > now)
                                return;

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }
            }

            var route = Route;

            return view;
        }
    }
}
