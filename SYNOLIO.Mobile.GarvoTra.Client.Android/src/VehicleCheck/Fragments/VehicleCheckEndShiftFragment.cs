/*
 * Lets the driver set the shift end on a vehicle check page, storing it in the vehicle check held
 * by the hosting activity. OnCreateView shows the logged-in user's shift start and fills the end
 * field from the stored end shift time or the current time. It then hooks TextChanged, which
 * parses the field, anchors it to GetStartTime and saves it as UTC. The now and step buttons only
 * rewrite the field text, so every change passes through that handler, which calls Refresh for the
 * total and error. Steps count from timeShiftValue, while their lower bound and the total use the
 * user's StartShift.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckEndShiftFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// Local end shift time the step buttons count from.
        /// </summary>
        private DateTime timeShiftValue;
        /// <summary>
        /// FindViewById returns null when the layout has no view with that id, and the setup below
        /// skips the block for any such null view.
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
        public VehicleCheckEndShiftFragment() { }
        protected VehicleCheckEndShiftFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static VehicleCheckEndShiftFragment NewInstance()
        {
            // Arguments gets an empty bundle before the base NewInstance sees the fragment, and
            // the title comes from the title_shift resource.
            var fragment = new VehicleCheckEndShiftFragment { Arguments = new Bundle() };
            fragment.Title = Application.Context.Resources.GetString(Resource.String.title_shift);
            return NewInstance(fragment) as VehicleCheckEndShiftFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false; the fragment manager attaches the returned view.
            var view = inflater.Inflate(Resource.Layout.vehiclecheck_end_shift, container, false);
            timeStartValue = view.FindViewById<TextView>(Resource.Id.textDriverRouteStartTime);
            timeEndValue = view.FindViewById<EditText> (Resource.Id.textDriverRouteEndTime);
            timeTotalValue = view.FindViewById<TextView>(Resource.Id.textDriverRouteTravelTime);
            subtract1Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract1);
            nowButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndNow);
            add1Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd1);
            subtract10Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract10);
            add10Button = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd10);
            subtract1HourButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndSubtract1Hour);
            add1HourButton = view.FindViewById<Button>(Resource.Id.buttonDriverRouteEndAdd1Hour);
            
            // DataContext is null when the fragment has no Activity, and the ?. checks then leave
            // the layout unfilled.
            if (DataContext?.VehicleCheck != null)
            {
                if (DataContext?.LoggedInUser != null)
                {
                    // Without a shift start for the user, nothing is filled and no handlers are
                    // attached.
                    if (DataContext.LoggedInUser.StartShift.HasValue)
                    {
                        // Starts at the stored end shift time or at now, and is raised to the
                        // shift start if earlier: with start 09:00 and now 08:50 it becomes 09:00.
                        timeShiftValue = DataContext.VehicleCheck.EndShiftTime.HasValue ? DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() : DateTime.Now;
                        if (timeShiftValue < DataContext.LoggedInUser.StartShift.Value.ToLocalTime())
                            timeShiftValue = DataContext.LoggedInUser.StartShift.Value.ToLocalTime();

                        if (timeStartValue != null)
                        {
                            if (DataContext.LoggedInUser.StartShift.HasValue)
                                timeStartValue.Text = DataContext.LoggedInUser.StartShift.Value.ToLocalTime().ToShortTimeString();
                        }

                        if (timeEndValue != null)
                        {
                            timeEndValue.Enabled = AllowDriverTimeEdit; // cannot change if not allowed
                            if (DataContext.VehicleCheck.EndShiftTime.HasValue)
                            {
                                if (DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() < DataContext.LoggedInUser.StartShift.Value.ToLocalTime())
                                    timeEndValue.Text = DataContext.LoggedInUser.StartShift.Value.ToLocalTime().ToShortTimeString();
                                timeEndValue.Text = DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime().ToShortTimeString();
                                // A stored end before the shift start is shown with an error, but
                                // the stored value is left as it is.
                                timeEndValue.Error = DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() < DataContext.LoggedInUser.StartShift.Value.ToLocalTime() ? Resources.GetString(Resource.String.driver_time_cant_be_before_start) : null;
                            }
                            else
                            {
                                timeEndValue.Error = null;
                                // With no stored end, the end becomes the later of now and the
                                // shift start; the start value is copied as stored, and now is
                                // stored as UTC.
                                if (DateTime.Now < DataContext.LoggedInUser.StartShift.Value.ToLocalTime())
                                {
                                    timeEndValue.Text = DataContext.LoggedInUser.StartShift.Value.ToLocalTime().ToShortTimeString();
                                    DataContext.VehicleCheck.EndShiftTime = DataContext.LoggedInUser.StartShift.Value;
                                }
                                else
                                {
                                    timeEndValue.Text = DateTime.Now.ToShortTimeString();
                                    DataContext.VehicleCheck.EndShiftTime = DateTime.UtcNow;
                                }
                            }
                            
                            // Hooked only after the initial text is set, so the startup text is
                            // not parsed or saved; every later Text assignment, including those
                            // from the buttons, runs this handler.
                            timeEndValue.TextChanged += (s, e) =>
                            {
                                // Empty text saves nothing but still falls through to Refresh.
                                if (e.Text.ToString() != string.Empty)
                                {
                                    // If parsing fails nothing is saved, and timeShiftValue keeps
                                    // the last accepted time.
                                    DateTime timeChanged = DateTime.UtcNow;
                                    // A time-only string parses to that time on today's date; it
                                    // is moved onto the start's date, and a time before the start
                                    // is taken as the next day.
                                    if (DateTime.TryParse(e.Text.ToString(), out timeChanged))
                                    {
                                        // The anchor here is GetStartTime, which can differ from
                                        // the user's StartShift that the buttons and total use.
                                        DateTime refTime = GetStartTime();
                                        timeChanged = refTime.Date + timeChanged.TimeOfDay;
                                        if (timeChanged < refTime)
                                            timeChanged = timeChanged.AddDays(1);

                                        if (timeChanged < refTime)
                                        {
                                            timeEndValue.Text = refTime.ToShortTimeString();
                                            timeEndValue.Error = Resources.GetString(Resource.String.driver_time_cant_be_before_start);
                                            return;
                                        }

                                        timeEndValue.Error = null;
                                        timeShiftValue = timeChanged;
                                        // Only the vehicle check's end shift time and timestamp
                                        // are updated, both as UTC; the route's times are left
                                        // alone.
                                        DataContext.VehicleCheck.EndShiftTime = timeChanged.ToUniversalTime();
                                        DataContext.VehicleCheck.Timestamp = timeChanged.ToUniversalTime();
                                    }
                                }
                                // Runs for every text change, accepted or not, so the total and
                                // error follow the stored end shift time.
                                Refresh();
                            };
                        }
                        
                        if (timeTotalValue != null)
                        {
                            if (DataContext.LoggedInUser.StartShift.HasValue)
                            {
                                if (DataContext.VehicleCheck.EndShiftTime.HasValue)
                                {
                                    // The total runs from the user's shift start to the stored
                                    // end: 07:00 to 15:30 shows 08:30:00, and because whole days
                                    // are dropped, 25 hours shows 01:00:00.
                                    var timeDriving = (DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() - DataContext.LoggedInUser.StartShift.Value.ToLocalTime()).StripMilliseconds();
                                    timeTotalValue.Text = timeDriving.ToString();
                                }
                            }
                        }

                        if (subtract1Button != null)
                        {
                            subtract1Button.Enabled = AllowDriverTimeEdit;
                            subtract1Button.Click += (s, e) =>
                            {
                                // Steps count from timeShiftValue, not the field text, and only
                                // write the field, leaving the handler to parse and save. A step
                                // below the user's shift start does nothing: with end 09:05 and
                                // start 09:00, minus one minute gives 09:04.
                                var tempTime = timeShiftValue.AddMinutes(-1);
                                var refTime = DataContext.LoggedInUser.StartShift.Value.ToLocalTime();

                                if (tempTime >= refTime)
                                    timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }

                        if (nowButton != null)
                        {
                            nowButton.Enabled = AllowDriverTimeEdit;
                            nowButton.Click += (s, e) =>
                            {
                                // The handler places the current clock time on the start's date,
                                // or on the next day if it would be before the start.
                                timeEndValue.Text = DateTime.Now.ToShortTimeString();
                            };
                        }

                        if (add1Button != null)
                        {
                            add1Button.Enabled = AllowDriverTimeEdit;
                            add1Button.Click += (s, e) =>
                            {
                                // Only hour and minute reach the field, so any seconds in
                                // timeShiftValue are lost once the handler accepts the new time.
                                var tempTime = timeShiftValue.AddMinutes(1);
                                timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }

                        if (subtract10Button != null)
                        {
                            subtract10Button.Enabled = AllowDriverTimeEdit;
                            subtract10Button.Click += (s, e) =>
                            {
                                // Compared as full date and time: with end 09:05 and start 09:00,
                                // 08:55 is below the start and the field is left unchanged.
                                var tempTime = timeShiftValue.AddMinutes(-10);

                                var refTime = DataContext.LoggedInUser.StartShift.Value.ToLocalTime();

                                if (tempTime >= refTime)
                                    timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }

                        if (add10Button != null)
                        {
                            add10Button.Enabled = AllowDriverTimeEdit;
                            add10Button.Click += (s, e) =>
                            {
                                // The field holds no date, so the handler re-derives it: with a
                                // start late on one day, 23:55 plus ten minutes shows 00:05 and is
                                // saved on the next day.
                                var tempTime = timeShiftValue.AddMinutes(10);
                                timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }

                        if (subtract1HourButton != null)
                        {
                            subtract1HourButton.Enabled = AllowDriverTimeEdit;
                            subtract1HourButton.Click += (s, e) =>
                            {
                                // From 09:30 with a shift start of 09:00, minus one hour gives
                                // 08:30, so nothing changes.
                                var tempTime = timeShiftValue.AddHours(-1);

                                var refTime = DataContext.LoggedInUser.StartShift.Value.ToLocalTime();

                                if (tempTime >= refTime)
                                    timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }

                        if (add1HourButton != null)
                        {
                            add1HourButton.Enabled = AllowDriverTimeEdit;
                            add1HourButton.Click += (s, e) =>
                            {
                                // Past midnight only the clock time is shown: with start 22:00,
                                // 23:30 plus one hour shows 00:30, which the handler places on the
                                // following day.
                                var tempTime = timeShiftValue.AddHours(1);
                                timeEndValue.Text = tempTime.ToShortTimeString();
                            };
                        }
                    }
                }
            }

            var ignoreThis = VehicleCheck;

            return view;
        }

        /// <summary>
        /// Recomputes the total and the before-start error from the stored times, and is skipped
        /// when the fragment has no view.
        /// </summary>
        private void Refresh()
        {
            if (View != null)
            {
                if (DataContext?.VehicleCheck != null)
                {
                    if (timeTotalValue != null)
                    {
                        if (DataContext.LoggedInUser.StartShift.HasValue)
                        {
                            if (DataContext.VehicleCheck.EndShiftTime.HasValue)
                            {
                                var timeDriving = (DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() - DataContext.LoggedInUser.StartShift.Value.ToLocalTime()).StripMilliseconds();
                                timeTotalValue.Text = timeDriving.ToString();

                                // Set or cleared only when the total view exists and both times
                                // are stored, comparing the stored end with the user's shift
                                // start.
                                timeEndValue.Error = DataContext.VehicleCheck.EndShiftTime.Value.ToLocalTime() < DataContext.LoggedInUser.StartShift.Value.ToLocalTime() ? (Resources.GetString(Resource.String.driver_time_cant_be_before_start)) : null;
                            }
                        }
                    }
                }
            }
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
    }
}
