/*
 * Lets the driver set the vehicle check's shift start time, shown in local time and saved in UTC.
 * When a vehicle check exists, OnCreateView fills the field from StartShiftTime or from now and
 * wires up the field and buttons. The buttons only rewrite the field's text. Its TextChanged
 * handler places the parsed time on the day nearest timeShiftValue, refuses future times, and
 * saves StartShiftTime and Timestamp while leaving the route start time alone.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    using View = global::Android.Views.View;

    public class VehicleCheckStartShiftFragment : VehicleCheckFragmentPage
    {
        /// <summary>
        /// Local time of the last accepted shift value; the step buttons count from it.
        /// </summary>
        private DateTime timeShiftValue;

        /// <summary>
        /// Bound in OnCreateView; a missing id leaves the field null and its setup is skipped.
        /// </summary>
        private EditText timeActualValue;
        private Button subtract1Button;
        private Button nowButton;
        private Button add1Button;
        private Button subtract10Button;
        private Button add10Button;
        private Button subtract1HourButton;
        private Button add1HourButton;

        public VehicleCheckStartShiftFragment()
        {
        }

        protected VehicleCheckStartShiftFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates the page with a blank argument bundle and its tab title, then hands it to the
        /// base NewInstance.
        /// </summary>
        public static VehicleCheckStartShiftFragment NewInstance()
        {
            var fragment = new VehicleCheckStartShiftFragment { Arguments = new Bundle() };
            fragment.Title = Application.Context.Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckStartShiftTab);
            fragment = NewInstance(fragment) as VehicleCheckStartShiftFragment;
            return fragment;
        }

        /// <summary>
        /// Only the base state is saved; timeShiftValue comes back from DataContext in
        /// OnCreateView.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(SYNOLIO.Mobile.Client.Android.Resource.Layout.vehicle_check_start_shift, container, false);

            timeActualValue = (EditText)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_value);
            subtract1Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_subtract1_button);
            nowButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_now_button);
            add1Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_add1_button);
            subtract10Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_subtract10_button);
            add10Button = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_add10_button);
            subtract1HourButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_subtract1Hour_button);
            add1HourButton = (Button)view.FindViewById(SYNOLIO.Mobile.Client.Android.Resource.Id.vehicle_check_start_shift_time_add1Hour_button);

            // Without a vehicle check, no text, listeners or enabled state are set up.
            if (DataContext.VehicleCheck != null)
            {
                // UtcNow converted to local equals DateTime.Now; either way the field holds a
                // Local-kind value.
                timeShiftValue = !DataContext.VehicleCheck.StartShiftTime.HasValue ? DateTime.UtcNow.ToLocalTime() : DataContext.VehicleCheck.StartShiftTime.Value.ToLocalTime();

                if (timeActualValue != null)
                {
                    if (DataContext.VehicleCheck.StartShiftTime.HasValue)
                    {
                        // Shows the saved UTC time as local, in the short time format the handler
                        // parses back.
                        timeActualValue.Text = DataContext.VehicleCheck.StartShiftTime.Value.ToLocalTime().ToShortTimeString();
                    }
                    else
                    {
                        timeActualValue.Text = DateTime.Now.ToShortTimeString();
                        // Saving now at once gives the check a shift start even if the driver
                        // never edits the field.
                        DataContext.VehicleCheck.StartShiftTime = DateTime.UtcNow;
                    }

                    // Editing is allowed only when AllowDriverTimeEdit holds, and the same flag
                    // governs every button below.
                    timeActualValue.Enabled = AllowDriverTimeEdit;
                    // Subscribed after the initial text is set, so only later edits and button
                    // presses reach it.
                    timeActualValue.TextChanged += (s, e) =>
                        {
                            // An empty field changes nothing that is stored.
                            if (e.Text.ToString() != string.Empty)
                            {
                                // A time alone is placed on the day nearest the last accepted
                                // value, so steps across midnight keep the right date.
                                DateTime enteredDateTime = DateTime.UtcNow;

                                //try parse to make sure what is entered is the correct format.
                                if (DateTime.TryParse(e.Text.ToString(), out enteredDateTime))
                                {
                                    // Read once, for both the future check and the replacement
                                    // text.
                                    var now = DateTime.Now;

                                    // The parsed date is dropped in favour of timeShiftValue's
                                    // date; adding the time of day keeps the Local kind that
                                    // ToUniversalTime relies on.
                                    enteredDateTime = timeShiftValue.Date + enteredDateTime.TimeOfDay;
                                    // Example: last value 22:00 and entered 06:00 first give 06:00
                                    // the same day, sixteen hours earlier, so it moves to 06:00
                                    // the next day and is refused if that is still ahead of now.
                                    if (enteredDateTime - timeShiftValue > TimeSpan.FromHours(12))
                                        enteredDateTime = enteredDateTime.AddDays(-1);
                                    else if (timeShiftValue - enteredDateTime > TimeSpan.FromHours(12))
                                        enteredDateTime = enteredDateTime.AddDays(1);

                                    // Check arrival time is not in the future
                                    if (enteredDateTime > now)
                                    {
                                        // Setting Text runs this handler again before the next
                                        // line, so the error message is attached only after that
                                        // nested run.
                                        timeActualValue.Text = now.ToShortTimeString();
                                        timeActualValue.Error = Resources.GetString(GarvoTra.Client.Android.Resource.String.VehicleCheckStartArrivalValidationTimeInFuture);
                                    }
                                    else
                                    {
                                        timeActualValue.Error = null;

                                        // Later step presses start from this accepted time.
                                        timeShiftValue = enteredDateTime;

                                        // store as utc time since the api expects this.
                                        DataContext.VehicleCheck.StartShiftTime = enteredDateTime.ToUniversalTime();
                                        // Timestamp takes the same UTC instant as the shift start.
                                        DataContext.VehicleCheck.Timestamp = enteredDateTime.ToUniversalTime();
                                    }

                                    // Text that does not parse, such as a time still being typed,
                                    // stays in the field unstored.
                                    return;
                                }
                            }
                        };
                }

                // Minus steps write the earlier time straight into the field and leave the checks
                // to the handler.
                if (subtract1Button != null)
                {
                    subtract1Button.Enabled = AllowDriverTimeEdit;
                    subtract1Button.Click += (s, e) =>
                        {
                            // Counted from timeShiftValue, which changes only when a value is
                            // accepted: 07:30 minus one minute shows 07:29.
                            var newTime = timeShiftValue.AddMinutes(-1);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (nowButton != null)
                {
                    nowButton.Enabled = AllowDriverTimeEdit;
                    // Puts the current local time in the field; the handler does the storing.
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
                            var newTime = timeShiftValue.AddMinutes(1);
                            var now = DateTime.Now;

                            // With timeShiftValue 12:05 and now 12:05:40, one minute more gives
                            // 12:06, which is later than now, so the field is left unchanged.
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
                            var newTime = timeShiftValue.AddMinutes(-10);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (add10Button != null)
                {
                    add10Button.Enabled = AllowDriverTimeEdit;
                    add10Button.Click += (s, e) =>
                        {
                            // The ten-minute forward step uses the same guard.
                            var newTime = timeShiftValue.AddMinutes(10);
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
                            // An hour back from 00:20 shows 23:20, which the handler's nearest-day
                            // rule moves to the previous evening.
                            var newTime = timeShiftValue.AddHours(-1);

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }

                if (add1HourButton != null)
                {
                    add1HourButton.Enabled = AllowDriverTimeEdit;
                    add1HourButton.Click += (s, e) =>
                        {
                            var newTime = timeShiftValue.AddHours(1);
                            var now = DateTime.Now;

                            if (newTime > now)
                                return;

                            timeActualValue.Text = newTime.ToShortTimeString();
                        };
                }
            }

            var vehicleCheck = VehicleCheck;

            return view;
        }
    }
}
