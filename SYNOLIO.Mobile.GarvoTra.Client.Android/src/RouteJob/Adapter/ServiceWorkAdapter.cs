/*
 * Feeds an expandable list of container work, with one group per ContainerWorkGroup and its work
 * items as children. SetGroups copies the groups in. The tracking type, the per-container-type
 * identification map and the selected item are held as adapter state and read on every child bind.
 * Group rows show the name and how many items are complete. Child rows show the reference,
 * description, material, expected tag and serial, a work-type icon, the completion status and a
 * highlight for the selected item. Both row kinds reuse views through holders kept in each view's
 * Tag.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter
{
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;

    using AndroidX.Core.Content;

    using SYNOLIO.Mobile.GarvoTra.Entity;
    using System;
    using System.Drawing;

    public class ServiceWorkAdapter : BaseExpandableListAdapter
    {
        private List<ContainerWorkGroup> groups = new List<ContainerWorkGroup>();
        private ContainerWorkEntity selectedItem;
        protected Context context;
        /// <summary>
        /// A fallback that decides tag and serial visibility for children whose container type has
        /// no entry in containerTypeIdentifications.
        /// </summary>
        private AssetTrackingType tracking;
        /// <summary>
        /// Maps container type id to identification type. When it is set and holds the child's
        /// type, it overrides the tracking-type rules.
        /// </summary>
        private Dictionary<int, ContainerTypeIdentificationType> containerTypeIdentifications;

        /// <summary>
        /// Initialize a new instance of the <see cref="ServiceWorkAdapter"/> class.
        /// </summary>
        /// <param name="context">android base context</param>
        public ServiceWorkAdapter(Context context)
        {
            this.context = context;
        }

        public void SetAssetTrackingType(AssetTrackingType tracking)
        {
            // Does not notify observers; the new type takes effect when rows are next bound, for
            // example after SetGroups.
            this.tracking = tracking;
        }

        public void SetContainerTypeIdentifications(
            Dictionary<int, ContainerTypeIdentificationType> identifications)
        {
            // Like SetAssetTrackingType, this is only read at the next bind. If the map stays
            // null, every child uses the tracking type.
            this.containerTypeIdentifications = identifications;
        }

        public void SetGroups(List<ContainerWorkGroup> groups)
        {
            // The group list itself is copied, but the groups and their items are shared with the
            // caller.
            this.groups = new List<ContainerWorkGroup>();
            this.groups.AddRange(groups);

            this.NotifyDataSetChanged();
        }

        public void SetSelectedItem(ContainerWorkEntity selectedItem)
        {
            // The item is stored, compared with == against each bound child, and the list is
            // redrawn so the highlight moves.
            this.selectedItem = selectedItem;
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Gets a container work object
        /// </summary>
        /// <param name="groupPosition">
        ///     The index of the list group
        /// </param>
        /// <param name="childPosition">
        ///     The index of the list child
        /// </param>
        /// <returns>
        ///     A <see cref="ContainerWorkEntity"/> object
        /// </returns>
        public ContainerWorkEntity GetItem(int groupPosition, int childPosition)
        {
            // This is the way to read a child's data, since GetChild and GetGroup return null.
            return this.groups[groupPosition].Items[childPosition];
        }

        #region BaseExpandableListAdapter members

        /// <summary>
        /// Ids are declared stable, so the list relies on GetChildId returning the same
        /// ContainerWorkId for the same item across refreshes; group ids are only positions.
        /// </summary>
        public override bool HasStableIds => true;

        public override int GroupCount => this.groups.Count;

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Returns null; read child data through GetItem instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return this.groups[groupPosition].Items[childPosition].ContainerWorkId;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return this.groups[groupPosition].Items.Count;
        }

        public override View GetChildView(
            int groupPosition,
            int childPosition,
            bool isLastChild,
            View convertView,
            ViewGroup parent
        )
        {
            ItemViewHolder holder;

            // View lookups happen once per inflated view. Recycled views fetch the holder from Tag
            // and only rebind the values.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(
                    Resource.Layout.container_refused_entry,
                    parent,
                    false);

                holder = new ItemViewHolder()
                {
                    Icon = convertView.FindViewById<ImageView>(Resource.Id.job_icon),
                    Reference = convertView.FindViewById<TextView>(Resource.Id.reference),
                    Container = convertView.FindViewById<TextView>(Resource.Id.container),
                    Material = convertView.FindViewById<TextView>(Resource.Id.material),
                    Tag = convertView.FindViewById<TextView>(Resource.Id.tag),
                    TagLayout = convertView.FindViewById<LinearLayout>(Resource.Id.tag_layout),
                    Serial = convertView.FindViewById<TextView>(Resource.Id.serial),
                    SerialLayout = convertView.FindViewById<LinearLayout>(Resource.Id.serial_layout),
                    Status = convertView.FindViewById<ImageView>(Resource.Id.status)
                };

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ItemViewHolder;
            }

            var data = this.groups[groupPosition].Items[childPosition];

            holder.Reference.Text = data.ReferenceNumber;
            holder.Container.Text = data.Description;
            holder.Material.Text = data.MaterialDescription;
            // Tag and serial get a "# " prefix, so an expected tag of 123 shows "# 123".
            holder.Tag.Text = $"# {data.ExpectedTag}";
            holder.Serial.Text = $"# {data.ExpectedSerialNumber}";

            if (this.containerTypeIdentifications != null &&
                this.containerTypeIdentifications.TryGetValue(data.ContainerTypeId, out var identificationType))
            {
                // The visibility rules for this identification type are applied by
                // ContainerIdentificationVisibilityHelper.
                ContainerIdentificationVisibilityHelper.Apply(holder, identificationType);
            }
            else
            {
                // Untracked hides both, Tracked shows only the tag, and TrackedAndSequential shows
                // only the serial. Any other value leaves the visibility a recycled row already
                // had.
                switch (this.tracking)
                {
                    case AssetTrackingType.Untracked:
                        holder.TagLayout.Visibility = ViewStates.Gone;
                        holder.SerialLayout.Visibility = ViewStates.Gone;
                        break;
                    case AssetTrackingType.Tracked:
                        holder.TagLayout.Visibility = ViewStates.Visible;
                        holder.SerialLayout.Visibility = ViewStates.Gone;
                        break;
                    case AssetTrackingType.TrackedAndSequential:
                        holder.TagLayout.Visibility = ViewStates.Gone;
                        holder.SerialLayout.Visibility = ViewStates.Visible;
                        break;
                }
            }

            // The icon is reset to visible because the default branch below hides it. Invisible
            // keeps the icon's space in the layout.
            holder.Icon.Visibility = ViewStates.Visible;

            switch (data.WorkType)
            {
                case ContainerWorkEntity.ContainerWorkType.Service:
                    holder.Icon.SetImageResource(Resource.Drawable.ic_service_drop);
                    break;
                case ContainerWorkEntity.ContainerWorkType.Swap:
                    holder.Icon.SetImageResource(Resource.Drawable.ic_swap);
                    break;
                case ContainerWorkEntity.ContainerWorkType.Exchange:
                    holder.Icon.SetImageResource(Resource.Drawable.ic_tab_tip);
                    break;
                case ContainerWorkEntity.ContainerWorkType.Collection:
                    holder.Icon.SetImageResource(Resource.Drawable.ic_tab_removal);
                    break;
                default:
                    holder.Icon.Visibility = ViewStates.Invisible;
                    break;
            }

            // A complete item with a reject reason gets a red circle and warning icon, and one
            // without gets a green circle and ok icon. An incomplete item's status is hidden but
            // keeps its space.
            if (data.IsComplete)
            {
                if (data.RejectReasonId.HasValue)
                {
                    holder.Status.Background = ContextCompat.GetDrawable(context, Resource.Drawable.round_red);
                    holder.Status.SetImageResource(Resource.Drawable.ic_warning);
                }
                else
                {
                    holder.Status.Background = ContextCompat.GetDrawable(context, Resource.Drawable.round_green);
                    holder.Status.SetImageResource(Resource.Drawable.ic_ok);
                }

                holder.Status.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.Status.Visibility = ViewStates.Invisible;
            }

            // Both branches set a background, so a recycled row drops a previous highlight.
            if (this.selectedItem == data)
            {
                convertView.SetBackgroundColor(GetColor(Resource.Color.synolio_user_red));
            }
            else
            {
                convertView.SetBackgroundColor(GetColor(Resource.Color.white));
            }

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override View GetGroupView(
            int groupPosition,
            bool isExpanded,
            View convertView,
            ViewGroup parent
        )
        {
            GroupViewHolder holder;

            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(
                    Resource.Layout.container_refused_group,
                    parent,
                    false);

                holder = new GroupViewHolder()
                {
                    Name = convertView.FindViewById<TextView>(Resource.Id.name),
                    Progress = convertView.FindViewById<TextView>(Resource.Id.progress),
                    ProgressBar = convertView.FindViewById<ProgressBar>(Resource.Id.progress_bar)
                };

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as GroupViewHolder;
            }

            var data = this.groups[groupPosition];

            holder.Name.Text = data.Name;
            // For example, five items with three complete give a bar at 3 of 5 and the text "3 /
            // 5"; an empty group shows "0 / 0".
            holder.ProgressBar.Max = data.Items.Count;
            holder.ProgressBar.Progress = data.Items.Count(x => x.IsComplete);
            holder.Progress.Text = $"{holder.ProgressBar.Progress} / {holder.ProgressBar.Max}";

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Every child is selectable, so child clicks reach the list's listeners.
            return true;
        }

        #endregion

        #region Utility members

        private global::Android.Graphics.Color GetColor(int resourceId)
        {
            // ContextCompat.GetColor returns a packed ARGB int, which is wrapped here as an
            // Android Color for SetBackgroundColor.
            return new global::Android.Graphics.Color(
                ContextCompat.GetColor(
                    this.context,
                    resourceId));
        }

        #endregion
    }
}
