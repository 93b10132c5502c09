/*
 * Lets the driver set the route end time on a vehicle check page, reading and writing the route
 * and vehicle check held by the hosting activity. OnCreateView shows the start from GetStartTime
 * and fills the end field from the stored end or the current time. It then hooks the field's
 * TextChanged handler, the one place where a typed or stepped time is parsed, checked against the
 * start and saved as UTC. The now and step buttons only rewrite the field's text, so each goes
 * through that handler, which calls Refresh to recompute the total and the error.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckEndRouteFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// Local time last accepted from the end field; the step buttons count from it.
        /// </summary>
        private DateTime timeRouteValue;
        /// <summary>
        /// FindViewById returns null when the inflated layout has no view with that id, and the
        /// setup below skips the block for any such null view.
        /// </summary>
        TextView timeStartValue;
        TextView timeTotalValue;
        EditText timeEndValue;
        Button subtract1Button;
        Button nowButton;
        Button add1Button;
        Button subtract10Button;
        Button add10Button;
        Button subtract1HourButton;
        Button add1HourButton;

        /// <summary>
        /// Android needs the parameterless constructor to recreate the fragment; the IntPtr
        /// constructor wraps an existing Java object.
        /// </summary>
        public VehicleCheckEndRouteFragment() { }
        protected VehicleCheckEndRouteFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static VehicleCheckEndRouteFragment NewInstance()
        {
            // Arguments gets an empty bundle before the base NewInstance sees the fragment, and
            // the title comes from the title_driver string resource.
            var fragment = new VehicleCheckEndRouteFragment {Arguments = new Bundle()};
            fragment.Title = Application.Context.Resources.GetString(Resource.String.title_driver);
            return NewInstance(fragment) as VehicleCheckEndRouteFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false, so the container only supplies layout parameters
            // and the returned view is attached by the fragment manager.
            var view = inflater.Inflate(Resource.Layout.vehiclecheck_end, container, false);
            timeStartValue = view.FindViewById<TextView>(Resource.Id.textDriverRouteStartTime);
            timeEndValue = view.FindViewById<EditText>(Resource.Id.textDriverRouteEndTime);
            timeTotalValue = view.FindViewById<TextView>(Resource.Id.textDriverRouteTravelTime);
            subtract1Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract1);
            nowButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndNow);
            add1Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd1);
            subtract10Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract10);
            add10Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd10);
            subtract1HourButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract1Hour);
            add1HourButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd1Hour);

            // Without a route or a logged-in user nothing is filled and no handlers are attached,
            // so the layout stays as inflated.
            if (DataContext.Route != null && DataContext.LoggedInUser != null)
            {
                // The page is filled once the user has a shift start or time editing is allowed;
                // when editing is not allowed, the field and buttons are filled but disabled.
                if (DataContext.LoggedInUser.StartShift.HasValue || AllowDriverTimeEdit)
                {
                    // Starts at the stored end time, or the current time when none is stored; this
                    // is the value the step buttons count from until the first edit is accepted.
                    timeRouteValue = DataContext.Route.ExplicitEndRouteTime.HasValue ? DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() : DateTime.Now;

                    if (timeStartValue != null)
                        timeStartValue.Text = GetStartTime().ToLocalTime().ToShortTimeString();

                    if (timeEndValue != null)
                    {
                        timeEndValue.Enabled = AllowDriverTimeEdit; // cannot change end time if not allowed
                        if (DataContext.Route.ExplicitEndRouteTime.HasValue)
                        {
                            if (DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() < GetStartTime())
                                timeEndValue.Text = GetStartTime().ToShortTimeString();
                            timeEndValue.Text = DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime().ToShortTimeString();
                            // A stored end earlier than the start is shown with an error, but the
                            // stored value is left as it is.
                            timeEndValue.Error = DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() < GetStartTime() ? Resources.GetString(Resource.String.driver_time_cant_be_before_start) : null;
                        }
                        else
                        {
                            timeEndValue.Error = null;
                            DateTime currentDateTime = DataContext.Route.ExplicitEndRouteTime.HasValue ? DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() : DateTime.Now;
                            if (DateTime.Now < currentDateTime)
                            {
                                timeEndValue.Text  = DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime().ToShortTimeString();
                                DataContext.Route.ExplicitEndRouteTime = DataContext.Route.ExplicitStartRouteTime.Value;
                            }
                            else
                            {
                                // With no stored end, the current time becomes the end both on
                                // screen and in the route, where it is stored as UTC.
                                timeEndValue.Text = DateTime.Now.ToShortTimeString();
                                DataContext.Route.ExplicitEndRouteTime = DateTime.UtcNow;
                            }
                        }
                        
                        // Hooked only after the initial text is set, so the startup text is not
                        // parsed or saved; from here on every Text assignment, including those
                        // made by the buttons, runs this handler.
                        timeEndValue.TextChanged += (s, e) =>
                        {
                            // Empty text saves nothing but still falls through to Refresh.
                            if (e.Text.ToString() != string.Empty)
                            {
                                // If parsing fails nothing is saved, and timeRouteValue keeps the
                                // last accepted time.
                                DateTime timeChanged = DateTime.UtcNow;
                                // A time-only string parses to that time on today's date; it
                                // is moved onto the start's date, and a time before the start
                                // is taken as the next day.
                                if (DateTime.TryParse(e.Text.ToString(), out timeChanged))
                                {
                                    DateTime refTime = GetStartTime();
                                    timeChanged = refTime.Date + timeChanged.TimeOfDay;
                                    // With a start of 22:00, typing 01:30 first gives 01:30 on the
                                    // start's date; that is earlier than the start, so it becomes
                                    // 01:30 the next day, a 3.5-hour route.
                                    if (timeChanged < refTime)
                                        timeChanged = timeChanged.AddDays(1);

                                    if (timeChanged < refTime)
                                    {
                                        timeEndValue.Text = refTime.ToShortTimeString();
                                        timeEndValue.Error = Resources.GetString(Resource.String.driver_time_cant_be_before_start);
                                        return;
                                    }

                                    timeEndValue.Error = null;
                                    timeRouteValue = timeChanged;
                                    // An accepted time is written as UTC to the route end, the
                                    // vehicle check's end shift time and its timestamp, so all
                                    // three hold the same value after each edit.
                                    DataContext.Route.ExplicitEndRouteTime = timeChanged.ToUniversalTime();
                                   
                                    DataContext.VehicleCheck.EndShiftTime = timeChanged.ToUniversalTime();
                                    DataContext.VehicleCheck.Timestamp = timeChanged.ToUniversalTime();
                                }
                            }
                            // Runs for every text change, accepted or not, so the total is
                            // recomputed from the stored route times.
                            Refresh();
                        };
                    }

                    if (timeTotalValue != null)
                    {
                        if (DataContext.Route.ExplicitStartRouteTime.HasValue && DataContext.Route.ExplicitEndRouteTime.HasValue)
                        {
                            // The total is the route's explicit end minus its explicit start, not
                            // GetStartTime; 08:00 to 10:15 shows 02:15:00, and because whole days
                            // are dropped, a 25-hour span shows 01:00:00.
                            var timeDriving = (DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() - DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime()).StripMilliseconds();
                            timeTotalValue.Text = timeDriving.ToString();
                        }
                    }

                    if (subtract1Button != null)
                    {
                        subtract1Button.Enabled = AllowDriverTimeEdit;
                        subtract1Button.Click += (s, e) =>
                        {
                            // Each step counts from timeRouteValue, not from the field text, and
                            // only writes the field, leaving the handler to parse and save it. A
                            // step below the start does nothing: with end 08:05 and start 08:00,
                            // minus one minute gives 08:04.
                            var tempTime = timeRouteValue.AddMinutes(-1);

                            var refTime = GetStartTime();

                            if (tempTime >= refTime)
                                timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }

                    if (nowButton != null)
                    {
                        nowButton.Enabled = AllowDriverTimeEdit;
                        nowButton.Click += (s, e) =>
                        {
                            // The handler moves the current clock time onto the start's date, or
                            // onto the next day if that would be before the start.
                            timeEndValue.Text = DateTime.Now.ToShortTimeString();
                        };
                    }

                    if (add1Button != null)
                    {
                        add1Button.Enabled = AllowDriverTimeEdit;
                        add1Button.Click += (s, e) =>
                        {
                            // Steps forward have no upper limit.
                            DateTime tempTime = timeRouteValue.AddMinutes(1);
                            // Only hour and minute reach the field, so any seconds in
                            // timeRouteValue are lost once the handler accepts the new time.
                            timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }

                    if (subtract10Button != null)
                    {
                        subtract10Button.Enabled = AllowDriverTimeEdit;
                        subtract10Button.Click += (s, e) =>
                        {
                            // Compared as full date and time: with end 08:05 and start 08:00,
                            // 07:55 is below the start and the field is left unchanged.
                            DateTime tempTime = timeRouteValue.AddMinutes(-10);
                            DateTime refTime = GetStartTime();

                            if (tempTime >= refTime)
                                timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }

                    if (add10Button != null)
                    {
                        add10Button.Enabled = AllowDriverTimeEdit;
                        add10Button.Click += (s, e) =>
                        {
                            DateTime tempTime = timeRouteValue.AddMinutes(10);
                            // The field holds no date, so the handler re-derives it: with start
                            // 22:00 on one day, 23:55 plus ten minutes shows 00:05 and is saved on
                            // the next day.
                            timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }

                    if (subtract1HourButton != null)
                    {
                        subtract1HourButton.Enabled = AllowDriverTimeEdit;
                        subtract1HourButton.Click += (s, e) =>
                        {
                            // From 09:30 with a start of 09:00, minus one hour gives 08:30, which
                            // is below the start, so nothing changes.
                            DateTime tempTime = timeRouteValue.AddHours(-1);
                            DateTime refTime = GetStartTime();

                            if (tempTime >= refTime)
                                timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }

                    if (add1HourButton != null)
                    {
                        add1HourButton.Enabled = AllowDriverTimeEdit;
                        add1HourButton.Click += (s, e) =>
                        {
                            // Past midnight only the new clock time is shown: with start 22:00,
                            // 23:30 plus one hour shows 00:30, which the handler places on the
                            // following day.
                            var tempTime = timeRouteValue.AddHours(1);
                            timeEndValue.Text = tempTime.ToShortTimeString();
                        };
                    }
                }
            }

            var ignoreThis = Route;

            return view;
        }

        /// <summary>
        /// Returns the first set of the vehicle check's shift start, the route's explicit start and
        /// the route's start, each converted to local time; with none set it returns the current
        /// local time.
        /// </summary>
        private DateTime GetStartTime()
        {
            var refTime = DateTime.Now;

            if (DataContext.VehicleCheck.StartShiftTime.HasValue)
            {
                refTime = DataContext.VehicleCheck.StartShiftTime.Value.ToLocalTime();
                return refTime;
            }
            else if (DataContext.Route.ExplicitStartRouteTime.HasValue)
            {
                refTime = DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime();
                return refTime;
            }
            else if (DataContext.Route.StartRouteTime.HasValue)
            {
                refTime = DataContext.Route.StartRouteTime.Value.ToLocalTime();
                return refTime;
            }

            return refTime;
        }

        private void Refresh()
        {
            // Skipped when the fragment has no view.
            if (View != null)
            {
                if (DataContext?.Route != null)
                {
                    if (timeTotalValue != null)
                    {
                        if (DataContext.Route.ExplicitStartRouteTime.HasValue)
                        {
                            if (DataContext.Route.ExplicitEndRouteTime.HasValue)
                            {
                                var timeDriving = (DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime() - DataContext.Route.ExplicitStartRouteTime.Value.ToLocalTime()).StripMilliseconds();
                                timeTotalValue.Text = timeDriving.ToString();

                                // The error is set or cleared here only when the total view exists
                                // and both route times are stored, and it compares the stored end
                                // with GetStartTime rather than with the explicit start used for
                                // the total.
                                timeEndValue.Error = (DataContext.Route.ExplicitEndRouteTime.Value.ToLocalTime()) < (GetStartTime()) ? (Resources.GetString(Resource.String.driver_time_cant_be_before_start)) : null;
                            }
                        }
                    }
                }
            }
        }
    }
}
