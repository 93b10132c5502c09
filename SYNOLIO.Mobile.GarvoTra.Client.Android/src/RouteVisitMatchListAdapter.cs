/*
 * Shows route visits in a list, either one row per visit or one row per customer site.
 * CreateMatchingData turns the input visits into row entries, grouping them by CustomerSiteId when
 * GroupBySite is set. The constructor and SetItems are the only places rows are built, so changing
 * GroupBySite later takes effect only at the next SetItems call. Each row shows its first visit,
 * and GetItemPosition maps any visit back to the row that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    public class RouteVisitMatchListAdapter : BaseAdapter<RouteVisitEntity>
    {
        #region members

        /// <summary>
        /// Each entry is one row: a site id and the visits that row stands for. The visit list is
        /// never empty, because ungrouped rows hold exactly one visit and GroupBy groups hold at
        /// least one, so the First() call in the indexer cannot fail.
        /// </summary>
        private List<(int? SiteId, List<RouteVisitEntity> Values)> _items;

        protected Context _context;

        public bool GroupBySite { get; set; }

        public RouteVisitMatchListAdapter(Context context, IList<RouteVisitEntity> items, bool groypBySite = false)
        {
            _context = context;
            // GroupBySite must be assigned before CreateMatchingData runs, because that method
            // reads it to choose between single rows and grouped rows.
            GroupBySite = groypBySite;
            _items = CreateMatchingData(items);
        }

        public void SetItems(IList<RouteVisitEntity> visits)
        {
            // The existing list object is refilled in place rather than replaced. No change
            // notification is raised here.
            _items.Clear();
            _items.AddRange(CreateMatchingData(visits));
        }

        public override long GetItemId(int position)
        {
            // The id is the row position, so it follows the row's place in the list rather than
            // the visit itself.
            return position;
        }

        public int GetItemPosition(RouteVisitEntity item)
        {
            // Returns -1 when no row holds the item. In grouped mode any visit of a site maps to
            // that site's row: visits A (site 5), B (site 7), C (site 5) give rows [5: A, C] and
            // [7: B], so C maps to 0.
            return _items.FindIndex(p => p.Values.Contains(item));
        }

        #endregion members

        #region BaseAdapter<RouteVisitEntity> overrides

        public override RouteVisitEntity this[int position]
        {
            // The row shows its first visit, which is the first one in input order, because
            // GroupBy keeps that order.
            get { return _items[position].Values.First(); }
        }

        /// <summary>
        /// Gets the number of items in the list of visits.
        /// </summary>
        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.RouteVisitMatch, parent, false);
            }

            if (Count > position)
            {
                var visit = this[position];

                var txtSiteName = convertView.FindViewById<TextView>(Resource.Id.txtSiteName);
                txtSiteName.Text = visit.CustomerSiteName;

                var txtAddress = convertView.FindViewById<TextView>(Resource.Id.txtAddress);
                // For example, HouseNumber "12" and Address "High St" give "12, High St".
                txtAddress.Text = string.IsNullOrEmpty(visit.HouseNumber) ? visit.Address : $"{visit.HouseNumber}, {visit.Address}";

                if (GroupBySite)
                {
                    // In grouped mode the per-visit columns are hidden because one row stands for
                    // several visits. The else branch sets them back to Visible for recycled views.
                    convertView.FindViewById<TextView>(Resource.Id.txtContainer).Visibility = ViewStates.Gone;
                    convertView.FindViewById<TextView>(Resource.Id.txtPlannedQuantity).Visibility = ViewStates.Gone;
                    convertView.FindViewById<TextView>(Resource.Id.txtMatchedEvents).Visibility = ViewStates.Gone;
                }
                else
                {
                    var txtContainer = convertView.FindViewById<TextView>(Resource.Id.txtContainer);
                    txtContainer.Text = visit.ContainerTypeDescription;
                    txtContainer.Visibility = ViewStates.Visible;

                    var txtPlannedQuantity = convertView.FindViewById<TextView>(Resource.Id.txtPlannedQuantity);
                    txtPlannedQuantity.Text = visit.PlannedQuantity.ToString();
                    txtPlannedQuantity.Visibility = ViewStates.Visible;

                    var txtMatchedEvents = convertView.FindViewById<TextView>(Resource.Id.txtMatchedEvents);
                    txtMatchedEvents.Text = visit.MatchedLiftEvents.ToString();
                    txtMatchedEvents.Visibility = ViewStates.Visible;
                }
            }

            return convertView;
        }

        #endregion BaseAdapter<RouteVisitEntity> overrides

        private List<(int? SiteId, List<RouteVisitEntity> Values)> CreateMatchingData(IList<RouteVisitEntity> visits)
        {
            if (!GroupBySite)
                return visits.Select(p => (p.CustomerSiteId, new List<RouteVisitEntity>() { p })).ToList();

            // GroupBy orders groups by where each key first appears. All visits with a null
            // CustomerSiteId fall into one shared group.
            return visits.GroupBy(p => p.CustomerSiteId).Select(p => (p.Key, p.ToList())).ToList();
        }

    }
}
