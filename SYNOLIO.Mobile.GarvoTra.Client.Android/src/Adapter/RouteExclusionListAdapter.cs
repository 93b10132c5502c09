/*
 * Feeds a RecyclerView with route exclusions, one card per exclusion showing customer, site,
 * container and action, reason, notes and date range. SetItems copies the new entries into the
 * adapter's own list, with null giving an empty list, and then notifies the view.
 * OnCreateViewHolder inflates a row and wraps it in an ExclusionViewHolder, which OnBindViewHolder
 * then fills. Optional parts are hidden when empty. The reason badge is styled by whether it
 * matches the DOC reason or whether the exclusion has a date bound.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    public class RouteExclusionListAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        private const string ExclusionReasonDOC = "No Valid DOC Present";

        private readonly List<RouteExclusionEntity> exclusions = new List<RouteExclusionEntity>();

        public void SetItems(IList<RouteExclusionEntity> newExclusions)
        {
            exclusions.Clear();
            if (newExclusions != null)
            {
                exclusions.AddRange(newExclusions);
            }

            // A full refresh rebinds every visible row from the new list.
            NotifyDataSetChanged();
        }

        public override int ItemCount => exclusions.Count;

        public override global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RouteExclusionListItem, parent, false);
            return new ExclusionViewHolder(view);
        }

        public override void OnBindViewHolder(global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // The cast holds because OnCreateViewHolder only creates ExclusionViewHolder
            // instances.
            var exclusionHolder = (ExclusionViewHolder)holder;
            var exclusion = exclusions[position];

            exclusionHolder.CustomerName.Text = exclusion.CustomerName ?? string.Empty;
            exclusionHolder.SiteName.Text = exclusion.SiteName ?? string.Empty;

            var containerAction = BuildContainerAction(exclusion.ContainerType, exclusion.Action);
            // Every optional field sets its visibility in both branches, since a recycled holder
            // keeps whatever the previous exclusion left.
            if (!string.IsNullOrEmpty(containerAction))
            {
                exclusionHolder.ContainerAction.Text = containerAction;
                exclusionHolder.ContainerAction.Visibility = ViewStates.Visible;
            }
            else
            {
                exclusionHolder.ContainerAction.Visibility = ViewStates.Gone;
            }

            // The reason match ignores case. An exclusion counts as temporary when either end date
            // is set, even if only one is.
            var isDoc = string.Equals(exclusion.Reason, ExclusionReasonDOC, System.StringComparison.OrdinalIgnoreCase);
            var isTemporary = exclusion.ExcludeFrom.HasValue || exclusion.ExcludeTo.HasValue;
            BindReason(exclusionHolder, exclusion.Reason ?? string.Empty, isDoc, isTemporary);

            if (!string.IsNullOrEmpty(exclusion.Notes))
            {
                exclusionHolder.Notes.Text = exclusion.Notes;
                exclusionHolder.Notes.Visibility = ViewStates.Visible;
            }
            else
            {
                exclusionHolder.Notes.Visibility = ViewStates.Gone;
            }

            var dateRange = BuildDateRange(exclusion.ExcludeFrom, exclusion.ExcludeTo);
            if (!string.IsNullOrEmpty(dateRange))
            {
                exclusionHolder.DateRange.Text = dateRange;
                exclusionHolder.DateRange.Visibility = ViewStates.Visible;
            }
            else
            {
                exclusionHolder.DateRange.Visibility = ViewStates.Gone;
            }
        }

        private static void BindReason(ExclusionViewHolder exclusionHolder, string reason, bool isDoc, bool isTemporary)
        {
            // An empty reason hides the badge and leaves its previous styling in place.
            if (string.IsNullOrEmpty(reason))
            {
                exclusionHolder.Reason.Visibility = ViewStates.Gone;
                return;
            }

            exclusionHolder.Reason.Text = reason;
            exclusionHolder.Reason.Visibility = ViewStates.Visible;

            int backgroundResourceId;
            // DOC styling wins over temporary, so a DOC reason with dates still gets the DOC
            // background.
            if (isDoc)
            {
                backgroundResourceId = Resource.Drawable.RouteExclusionReasonDocBackground;
            }
            else if (isTemporary)
            {
                backgroundResourceId = Resource.Drawable.RouteExclusionReasonTempBackground;
            }
            else
            {
                backgroundResourceId = Resource.Drawable.RouteExclusionReasonBackground;
            }

            // DOC and temporary badges share one text colour, and plain badges use the other.
            var textColorId = isDoc || isTemporary ? Resource.Color.jacaranda : Resource.Color.clear_chill;
            exclusionHolder.Reason.SetBackgroundResource(backgroundResourceId);
            // ContextCompat resolves the colour resource to an ARGB int, which is wrapped as a
            // Color for SetTextColor.
            exclusionHolder.Reason.SetTextColor(new Color(ContextCompat.GetColor(exclusionHolder.Reason.Context, textColorId)));
        }

        /// <summary>
        /// With container 240L and action Empty this gives "240L · Empty". With one part missing
        /// only the other is shown, and the result is empty when both are missing.
        /// </summary>
        private static string BuildContainerAction(string containerType, string action)
        {
            var hasContainerType = !string.IsNullOrEmpty(containerType);
            var hasAction = !string.IsNullOrEmpty(action);

            if (hasContainerType && hasAction)
            {
                return containerType + " · " + action;
            }

            if (hasContainerType)
            {
                return containerType;
            }

            if (hasAction)
            {
                return action;
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats with the current culture's short date pattern. When only one end is set, that
        /// single date is shown with no marker of which end it is.
        /// </summary>
        private static string BuildDateRange(System.DateTime? from, System.DateTime? to)
        {
            if (!from.HasValue && !to.HasValue)
            {
                return string.Empty;
            }

            if (from.HasValue && to.HasValue)
            {
                return string.Format("{0:d} - {1:d}", from.Value, to.Value);
            }

            if (from.HasValue)
            {
                return string.Format("{0:d}", from.Value);
            }

            return string.Format("{0:d}", to.Value);
        }
    }
}
