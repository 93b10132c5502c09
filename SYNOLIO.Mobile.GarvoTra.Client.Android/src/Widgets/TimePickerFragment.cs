using System;
using Android.App;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using Dialog = global::Android.App.Dialog;
    using DialogFragment = global::AndroidX.Fragment.App.DialogFragment;

    /// <summary>
    /// Time picker that opens on the given time and writes the picked time, as a short time, into
    /// the given text view.
    /// </summary>
    public class TimePickerFragment : DialogFragment
    {
        private readonly DateTime time;
        private readonly TextView textView;

        public TimePickerFragment(DateTime time, TextView textView)
        {
            this.time = time;
            this.textView = textView;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new TimePickerDialog(Activity, OnTimeSet, time.Hour, time.Minute, true);
        }

        private void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            textView.Text = time.Date.AddHours(e.HourOfDay).AddMinutes(e.Minute).ToShortTimeString();
        }
    }
}
