/*
 * Renders the vehicle safety check list, one row per check, each with its description, a mandatory
 * marker and pass and fail image buttons. Button clicks are not handled here: both buttons get the
 * hosting context as their click listener and carry the check's VehicleSafetyCheckId as a tag, so
 * the context must implement View.IOnClickListener and find the check by that tag. Text colour and
 * button backgrounds are recomputed from the entity's state on every bind.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class SafetyCheckListAdapter : BaseAdapter<VehicleCheckVehicleSafetyCheckEntity>
    {
        private readonly IList<VehicleCheckVehicleSafetyCheckEntity> safetyChecks;

        protected Context context;
        /// <summary>
        /// When false, the fail button is hidden and each row offers only the pass button.
        /// </summary>
        private readonly bool passFailOptionsOnVehicleSafetyChecksEnabled;

        public SafetyCheckListAdapter(Context context, IList<VehicleCheckVehicleSafetyCheckEntity> safetyChecks, bool passFailOptionsOnVehicleSafetyChecksEnabled)
        {
            this.context = context;
            this.safetyChecks = safetyChecks;
            this.passFailOptionsOnVehicleSafetyChecksEnabled = passFailOptionsOnVehicleSafetyChecksEnabled;
        }

        /// <summary>
        /// Row ids come from the entity's GetId rather than from the position.
        /// </summary>
        public override long GetItemId(int position) => safetyChecks[position].GetId();

        public override VehicleCheckVehicleSafetyCheckEntity this[int position] => safetyChecks[position];

        public override int Count => safetyChecks.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Client.Resource.Layout.SafetyCheckRow, parent, false);
            }

            var safetyCheck = safetyChecks[position];
            var mandatory = convertView.FindViewById<TextView>(Client.Resource.Id.mantory_icon);
            var description = convertView.FindViewById<TextView>(Client.Resource.Id.txt_check_description);
            var pass = convertView.FindViewById<ImageButton>(Client.Resource.Id.imgbtn_check_pass);
            var failed = convertView.FindViewById<ImageButton>(Client.Resource.Id.imgbtn_check_fail);

            description.Text = safetyCheck.Description;

            // Gone removes the fail button's space from the layout, unlike the mandatory marker
            // below, which is made Invisible and keeps its slot.
            failed.Visibility = passFailOptionsOnVehicleSafetyChecksEnabled ? ViewStates.Visible : ViewStates.Gone;
            // The id is stored under the tag_position key so the shared click handler can tell
            // which check was pressed; the cast of context throws InvalidCastException if the
            // context does not implement the listener interface.
            failed.SetTag(Client.Resource.Id.tag_position, safetyChecks[position].VehicleSafetyCheckId);
            failed.SetOnClickListener((View.IOnClickListener)context);

            pass.SetTag(Client.Resource.Id.tag_position, safetyChecks[position].VehicleSafetyCheckId);
            pass.SetOnClickListener((View.IOnClickListener)context);

            if (safetyCheck.IsMandatory)
            {
                mandatory.Visibility = ViewStates.Visible;
            }
            else
            {
                mandatory.Visibility = ViewStates.Invisible;
            }

            // Only a mandatory check that is not yet completed gets the warning colour; every
            // other row is set back to black, which matters because a recycled row may still carry
            // the previous row's colour.
            if (safetyCheck.IsMandatory && !safetyCheck.IsCompleted)
            {
                description.SetTextColor(GetColor(Client.Resource.Color.mandatory_and_not_completed));
            }
            else
            {
                description.SetTextColor(GetColor(Client.Resource.Color.black));
            }

            // Each background is set in both branches so that a recycled row never keeps another
            // check's tick or cross; the passed and failed flags are read independently, so both
            // icons show if both flags are set.
            if (safetyCheck.CheckPassed)
            {
                pass.SetBackgroundResource(Client.Resource.Drawable.tick);
            }
            else
            {
                pass.SetBackgroundResource(Client.Resource.Drawable.button_shape);
            }

            if (safetyCheck.CheckFailed)
            {
                failed.SetBackgroundResource(Client.Resource.Drawable.cross);
            }
            else
            {
                failed.SetBackgroundResource(Client.Resource.Drawable.button_shape);
            }

            return convertView;
        }

        /// <summary>
        /// ContextCompat returns a packed ARGB int for the resource, and this is wrapped in an
        /// Android.Graphics.Color for SetTextColor.
        /// </summary>
        private Color GetColor(int resourceId) => new Color(AndroidX.Core.Content.ContextCompat.GetColor(context, resourceId));
    }
}
