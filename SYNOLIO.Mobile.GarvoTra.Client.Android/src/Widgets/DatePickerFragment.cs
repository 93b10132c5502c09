using System;
using Android.App;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using Dialog = global::Android.App.Dialog;
    using DialogFragment = global::AndroidX.Fragment.App.DialogFragment;

    /// <summary>
    /// Date picker that opens on the given date and writes the picked date, as a long date, into
    /// the given text view.
    /// </summary>
    public class DatePickerFragment : DialogFragment
    {
        private readonly DateTime date;
        private readonly TextView textView;

        public DatePickerFragment(DateTime date, TextView textView)
        {
            this.date = date;
            this.textView = textView;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Android counts months from 0.
            return new DatePickerDialog(Activity, OnDateSet, date.Year, date.Month - 1, date.Day);
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            textView.Text = e.Date.ToLongDateString();
        }
    }
}
