/*
 * Shows a list of reasons and reports the driver's choice through callbacks set by whoever drives
 * the view. SelectReason receives the tapped entry, and Cancel runs on back. SetReasons and the
 * RejectReasonId setter may be called from any thread. Both post their work to the UI thread and
 * re-run CheckRejectReason, so the stored id ends up checked in the list whichever of the two
 * arrives last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using GalaSoft.MvvmLight.Helpers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Lists the reasons of one category; tapping a reason selects it and back cancels. The
    /// layout also holds the notes and photo sections that the subclasses show.
    /// </summary>
    public class ReasonSelectorView : MobileActionBarActivity, IReasonSelectorView
    {
        /// <summary>
        /// Backs the item clicks. SetReasons replaces it on the UI thread with the same list the
        /// adapter is built from, so a click position indexes the entry that was tapped.
        /// </summary>
        private List<ReasonEntity> reasons = new List<ReasonEntity>();
        private int rejectReasonId;

        public Action<ReasonEntity> SelectReason { get; set; }
        public Action Cancel { get; set; }

        public int RejectReasonId
        {
            get => rejectReasonId;
            set
            {
                rejectReasonId = value;
                // Posted to the UI thread because the list view may only be touched there. If the
                // reasons are not loaded yet, nothing is checked, and SetReasons repeats the check
                // later.
                RunOnUiThread(CheckRejectReason);
            }
        }

        /// <summary>
        /// Looked up on every access rather than cached. It is null before SetContentView, which
        /// CheckRejectReason guards against.
        /// </summary>
        private ListView ReasonListView => FindViewById<ListView>(Resource.Id.reasonSelector_ListView);

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.ReasonSelectorView);

            // Single choice lets SetItemChecked highlight exactly one stored reason.
            ReasonListView.ChoiceMode = ChoiceMode.Single;
            // e.Position indexes the reasons field. While SelectReason is unset, taps do nothing.
            ReasonListView.ItemClick += (s, e) => SelectReason?.Invoke(reasons[e.Position]);
        }

        public override void OnBackPressed()
        {
            // The base back handling is not called, so what happens next is left to the Cancel
            // handler.
            Cancel?.Invoke();
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.reasonSelector_TextView_Status).Text = message;
        }

        public void SetReasons(List<ReasonEntity> reasons)
        {
            RunOnUiThread(() =>
            {
                this.reasons = reasons;
                ReasonListView.Adapter = reasons.GetAdapter(GetReasonView);
                // Re-applies the stored RejectReasonId now that the list holds the entries it may
                // match.
                CheckRejectReason();
            });
        }

        private global::Android.Views.View GetReasonView(int position, ReasonEntity reason, global::Android.Views.View convertView)
        {
            // Reuses the row Android hands back when there is one, and inflates a new one
            // otherwise.
            convertView ??= LayoutInflater.Inflate(Resource.Layout.ReasonSelector_ListItem, null);
            convertView.FindViewById<TextView>(Resource.Id.ReasonName).Text = reason.Description;
            return convertView;
        }

        private void CheckRejectReason()
        {
            // FindIndex gives -1 when no reason has that id, for example an id of 0 with no reason
            // 0, and then nothing is checked.
            var position = reasons.FindIndex(r => r.ReasonId == rejectReasonId);
            if (position >= 0 && ReasonListView != null)
            {
                ReasonListView.SetItemChecked(position, true);
            }
        }
    }
}
