/*
 * Edits a refuel event in place. The site spinner and the volume field write straight into the
 * entity held as TimedEvent by the base view, with no separate save step here. SetRefuelEvent must
 * run before the driver edits, because both handlers ignore input while RefuelEvent is null.
 * SetRefuelSites fills the spinner and preselects the event's current site.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Timed refuel event: the refuel site and the volume are written straight into the event.
    /// </summary>
    public class RefuelEventView : TimedEventsViewBase, IRefuelEventView
    {
        /// <summary>
        /// Indexed by spinner position, since the spinner's entries are built from this list in the
        /// same order.
        /// </summary>
        private IList<RefuelSupplierSiteEntity> sites = new List<RefuelSupplierSiteEntity>();

        /// <summary>
        /// Null while TimedEvent is unset or holds another kind of event.
        /// </summary>
        private RefuelEventEntity RefuelEvent => TimedEvent as RefuelEventEntity;

        public void SetRefuelEvent(RefuelEventEntity refuelEventEntity)
        {
            // A null event is ignored, so any previously set event stays in place.
            if (refuelEventEntity == null)
                return;

            TimedEvent = refuelEventEntity;
        }

        public void SetRefuelSites(IList<RefuelSupplierSiteEntity> sites)
        {
            // A null list becomes an empty one, so the Count check in the handler and the
            // FindIndex below still work.
            this.sites = sites ?? new List<RefuelSupplierSiteEntity>();
            RunOnUiThread(() =>
            {
                var spinner = FindViewById<Spinner>(Resource.Id.refuelEventSiteSpinner);
                spinner.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, this.sites.Select(s => s.SiteName).ToArray());
                // ToList is needed because FindIndex is a List method. The result is -1 when the
                // event is null or its site is not listed, and the spinner then keeps its default
                // selection.
                var position = this.sites.ToList().FindIndex(s => s.SupplierSiteId == RefuelEvent?.SupplierSiteId);
                if (position >= 0)
                    spinner.SetSelection(position);
            });
        }

        public override void OnBackPressed()
        {
            Cancel?.Invoke();
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.refuel_event_view);

            Title = Resources.GetString(Resource.String.refuel_event_title);

            FindViewById<Spinner>(Resource.Id.refuelEventSiteSpinner).ItemSelected += (s, e) =>
            {
                // The bounds check keeps positions outside the current site list from indexing it.
                if (RefuelEvent != null && e.Position >= 0 && e.Position < sites.Count)
                    RefuelEvent.SupplierSiteId = sites[e.Position].SupplierSiteId;
            };

            FindViewById<EditText>(Resource.Id.refuelEventVolume).TextChanged += (s, e) =>
            {
                // Text that fails to parse, such as an empty field, leaves the last parsed volume
                // in place. Because parsing uses the current culture with NumberStyles.Number,
                // "12,5" gives 12.5 under a comma-decimal culture but 125 under en-US, where the
                // comma is a thousands separator.
                if (RefuelEvent != null && decimal.TryParse(string.Concat(e.Text), NumberStyles.Number, CultureInfo.CurrentCulture, out var volume))
                    RefuelEvent.Volume = volume;
            };

            SetCommonUI();
        }
    }
}
