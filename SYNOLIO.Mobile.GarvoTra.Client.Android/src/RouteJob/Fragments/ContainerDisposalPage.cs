/*
 * Lists the route job's disposal work as expandable groups of container items and lets the user
 * select an item, then start a disposal or open its details. Refresh builds a fresh
 * DisposalWorkAdapter from the job's DisposalWorkGroups on each resume, restores which groups were
 * expanded, and highlights the item the context reports as selected. Group expand and collapse
 * events write IsExpanded back onto the groups, which lets that state survive the rebuild. The
 * next button is blocked while any mandatory item has no disposals, unless the page is read-only.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class ContainerDisposalPage : RouteJobDetailsPage
    {
        #region Properties
        private ImageView disposal { get; set; }
        private ImageView info { get; set; }
        private ExpandableListView list { get; set; }
        private DisposalWorkAdapter adapter => list.ExpandableListAdapter as DisposalWorkAdapter;

        /// <summary>
        /// The parent fragment's activity cast to the nested context; all job data and actions on
        /// this page go through it.
        /// </summary>
        public IRouteJobNestedContext DataContext => (IRouteJobNestedContext)ParentFragment.Activity;
        #endregion

        #region Lifecycle Events
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.routejob_container_disposal, container, false);

            if (view != null)
            {
                disposal = view.FindViewById<ImageView>(Resource.Id.disposalImage);
                info = view.FindViewById<ImageView>(Resource.Id.docket);
                list = view.FindViewById<ExpandableListView>(Resource.Id.groupListView);

                // Both image buttons only invoke context actions, which may be null;
                // EnableOrDisableButtons decides when they can be clicked.
                disposal.Click += (s, e) => DataContext.StartDisposal?.Invoke();
                info.Click += (s, e) => DataContext.OpenDisposalItem?.Invoke();

                list.ChildClick += (s, e) =>
                {
                    // Positions index straight into DisposalWorkGroups, which matches the rows
                    // because Refresh hands the adapter that same list.
                    ContainerWorkGroup group = DataContext.RouteJob.DisposalWorkGroups[e.GroupPosition];
                    ContainerWorkEntity item = group.Items[e.ChildPosition];
                    HighlightSelectedItem(item);
                    DataContext.DisposalItemSelected?.Invoke(item);

                    EnableOrDisableButtons();
                };

                // Keeping the state on the group lets ExpandGroups reopen it after Refresh
                // replaces the adapter.
                list.GroupExpand += (s, e) => DataContext.RouteJob.DisposalWorkGroups[e.GroupPosition].IsExpanded = true;
                list.GroupCollapse += (s, e) => DataContext.RouteJob.DisposalWorkGroups[e.GroupPosition].IsExpanded = false;

                view.FindViewById<Button>(Resource.Id.previousButton).Click += (s, e) =>
                {
                    if (IsBackValid()) { Back(); }
                };

                view.FindViewById<Button>(Resource.Id.nextButton).Click += (s, e) =>
                {
                    if (IsNextValid()) { Next(); }
                };
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }
        #endregion

        #region Context / Execution Methods
        public override void Refresh()
        {
            // Does nothing until the fragment has both a view and an activity.
            if (View != null && Activity != null)
            {
                if (DataContext?.RouteJob is not null)
                {
                    // A new adapter is built on every refresh; expansion is then re-applied from
                    // the groups' IsExpanded flags rather than kept by the list.
                    DisposalWorkAdapter newAdapter = new(ParentFragment.Activity, DataContext.RouteJob.DefaultAssetTracking);

                    var containerTypes = DataContext.GetContainerTypes();
                    if (containerTypes != null)
                    {
                        // Maps each container type id to its identification type; a repeated
                        // ContainerTypeId would make ToDictionary throw.
                        var containerTypeIdentifications = containerTypes.ToDictionary(ct => ct.ContainerTypeId, ct => ct.IdentificationType);
                        newAdapter.SetContainerTypeIdentifications(containerTypeIdentifications);
                    }

                    list.SetAdapter(newAdapter);

                    List<ContainerWorkGroup> groups = DataContext.RouteJob.DisposalWorkGroups;
                    adapter.SetGroups(groups);

                    ContainerWorkEntity selectedDisposalItem = DataContext.GetSelectedDisposalItem();
                    if (selectedDisposalItem != null)
                    {
                        // FindIndex returns -1 when no group name matches the selected item's
                        // GroupName, and no group is expanded in that case.
                        var groupIndex = groups.FindIndex(x => x.Name == selectedDisposalItem.GroupName);
                        if (groupIndex >= 0)
                        {
                            list.ExpandGroup(groupIndex);
                        }
                    }
                    // Worked case: groups A (IsExpanded false) and B (IsExpanded true) with the
                    // selected item in A. FindIndex gives 0 so A is expanded, ExpandGroups then
                    // opens B, and both end up open.
                    EnableOrDisableButtons();
                    ExpandGroups(groups);
                    HighlightSelectedItem(selectedDisposalItem);
                }
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            bool isValid = false;

            List<ContainerWorkEntity> containerWorkEnts = new();
            foreach (ContainerWorkGroup item in DataContext.RouteJob.DisposalWorkGroups)
            {
                containerWorkEnts.AddRange(item.Items);
            }

            // Disposals?.Count == 0 is false when Disposals is null, so only items with an
            // existing but empty list block. For example, one mandatory item with zero disposals
            // shows the error toast and keeps the user on this page.
            if (containerWorkEnts.Any(x => x.DisposalRequirement == RequirementLevelEnum.Mandatory && x.Disposals?.Count == 0) && !IsReadOnly())
            {
                ShowToast(Resources.GetString(Resource.String.ContainerDisposalMessage), IToastDuration.Long, IToastType.Error);
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        public override bool IsReadOnly()
        {
            // Unlike the consumables page, a valid customer signature does not make this page
            // read-only.
            return (!DataContext.RouteJob.StartTime.HasValue
                    || !DataContext.RouteJob.IsActionable
                    || DataContext.RouteJob.IsRouteGroupReadonly);
        }

        public override void DoPageNextSpecificOperations() { }
        public override void DoPageBackSpecificOperations() { }
        #endregion

        protected override void SetReadOnlyMode()
        {
            // Read-only handling happens in EnableOrDisableButtons instead, which disables only
            // the disposal button.
            return;
        }

        #region Events
        private void ExpandGroups(List<ContainerWorkGroup> groups)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                // Only groups flagged IsExpanded that are not already open get expanded; open
                // groups without the flag stay open.
                if (!list.IsGroupExpanded(i) && groups[i].IsExpanded)
                {
                    list.ExpandGroup(i);
                }
            }
        }

        private void HighlightSelectedItem(ContainerWorkEntity item)
        {
            // Guards the case where the list holds no DisposalWorkAdapter yet.
            if (adapter != null)
            {
                adapter.SetSelectedItem(item);
            }
        }
        #endregion

        #region Helpers
        private void EnableOrDisableButtons()
        {
            ContainerWorkEntity selectedItem = DataContext.GetSelectedDisposalItem();

            // The info button needs only a selection; the disposal button also needs the page not
            // to be read-only.
            if (selectedItem != null)
            {
                info.Enabled = true;

                if (IsReadOnly())
                {
                    disposal.Enabled = false;
                }
                else
                {
                    disposal.Enabled = true;
                }
            }
            else
            {
                info.Enabled = false;
                disposal.Enabled = false;
            }
        }
        #endregion
    }
}
