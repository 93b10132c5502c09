/*
 * Copies the vehicle check's mileage, ticket number and notes into their views on each Resume and
 * keeps ticket number and notes in step with edits. Mileage is shown but changed only through the
 * odometer dialog opened by ShowOdometerDataDialog, whose click handler is kept in a field between
 * resumes.
 */
using System;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    /// <summary>
    /// Binds mileage, ticket number and notes fields directly to the vehicle check.
    /// </summary>
    public class GeneralHelper
    {
        /// <summary>
        /// Holds the last mileage click handler so the next Resume can detach it before adding a
        /// new one; it is null until the first Resume.
        /// </summary>
        private EventHandler mileageClickHandler;

        public void Resume(FragmentActivity activity, IVehicleCheckContext dataContext)
        {
            TextView mileageView = activity.FindViewById<TextView>(Resource.Id.vehicle_vehicle_check_general_mileage);
            mileageView.Text = dataContext.VehicleCheck.Mileage.ToString();
            // Mileage is not typed here; tapping opens the odometer dialog with the current and
            // original readings.
            if (mileageClickHandler != null)
            {
                mileageView.Click -= mileageClickHandler;
            }
            // The lambda captures this Resume's activity and context, so a tap reads the mileage
            // values current at tap time.
            mileageClickHandler = (s, e) =>
            {
                ShowOdometerDataDialog(activity, dataContext);
            };
            mileageView.Click += mileageClickHandler;

            EditText ticketNumberView = activity.FindViewById<EditText>(Resource.Id.vehicle_check_general_tickets);
            ticketNumberView.Text = dataContext.VehicleCheck.TicketNumber;
            // Each keystroke writes the whole text back, so the model always matches the field.
            ticketNumberView.TextChanged += (s, ticketNumberChangedEventArgs) =>
            {
                dataContext.VehicleCheck.TicketNumber = ticketNumberChangedEventArgs.Text.ToString();
            };

            EditText noteView = activity.FindViewById<EditText>(Resource.Id.vehicle_check_general_notes);
            // Text is set before the handler below is attached, so loading the stored notes does
            // not call that handler.
            noteView.Text = dataContext.VehicleCheck.Notes;
            noteView.TextChanged += (s, notesChangedEventArgs) =>
            {
                dataContext.VehicleCheck.Notes = notesChangedEventArgs.Text.ToString();
            };
        }

        private void ShowOdometerDataDialog(FragmentActivity activity, IVehicleCheckContext dataContext)
        {
            // Both the current and the original reading are passed; the fragment manager holds the
            // dialog under the tag "OdometerDialog".
            OdometerDialog dialog = OdometerDialog.NewInstance(activity, dataContext.VehicleCheck.Mileage, dataContext.VehicleCheck.OriginalMilage);
            dialog.Show(activity.SupportFragmentManager, "OdometerDialog");
            return;
        }
    }
}
