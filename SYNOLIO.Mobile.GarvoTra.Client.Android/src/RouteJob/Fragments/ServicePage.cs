/*
 * Shows a route job's service work items, grouped in an expandable list, with buttons to complete,
 * open, navigate to or reject the selected item. Button and list events go to delegates and data
 * on the hosting activity, reached through DataContext, which also holds the route job and the
 * current selection. Refresh runs on every resume and loads the asset tracking type, container
 * type identifications and groups into the adapter. It then restores expanded groups, highlights
 * the selection and sets which buttons are enabled.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
	public class ServicePage : RouteJobDetailsPage
	{
		private global::Android.Widget.ImageView complete { get; set; }

		private global::Android.Widget.ImageView info { get; set; }

		private global::Android.Widget.ImageView navigate { get; set; }

		private global::Android.Widget.ImageView reject { get; set; }

		private global::Android.Widget.ExpandableListView list { get; set; }

		/// <summary>
		/// Read from the list on each use rather than stored; the as cast yields null if the list
		/// holds an adapter of another type.
		/// </summary>
		private RouteJob.Adapter.ServiceWorkAdapter adapter => list.ExpandableListAdapter as RouteJob.Adapter.ServiceWorkAdapter;

		/// <summary>
		/// Casts the parent fragment's activity, so that activity must implement
		/// IRouteJobNestedContext.
		/// </summary>
		public Client.RouteJob.View.IRouteJobNestedContext DataContext => (Client.RouteJob.View.IRouteJobNestedContext)ParentFragment.Activity;

		public ServicePage()
		{
		}

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			global::Android.Views.View view = inflater.Inflate(Resource.Layout.routejob_details_service_page, container, false);

			if (view != null)
			{
				complete = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImageComplete);
				info = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImageInfo);
				navigate = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImageNavigate);
				reject = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImageReject);
				list = view.FindViewById<global::Android.Widget.ExpandableListView>(Resource.Id.routejob_details_arrival_of_products_listview);
				// The adapter starts empty; Refresh gives it its groups and settings.
				list.SetAdapter(new RouteJob.Adapter.ServiceWorkAdapter(ParentFragment.Activity));

				complete.Click += (s, e) =>
				{
					DataContext.CompleteServiceItem?.Invoke();
				};

				info.Click += (s, e) =>
				{
					DataContext.OpenServiceItem?.Invoke();
				};

				navigate.Click += (s, e) =>
				{
					DataContext.NavigateToServiceItem?.Invoke();
				};

				reject.Click += (s, e) =>
				{
					DataContext.RejectServiceItem?.Invoke();
				};

				list.ChildClick += (s, e) =>
				{
					// Positions index ServiceWorkGroups directly, so this relies on the adapter
					// showing the same list that Refresh passed to SetGroups.
					Entity.ContainerWorkGroup group = DataContext.RouteJob.ServiceWorkGroups[e.GroupPosition];
					Entity.ContainerWorkEntity item = group.Items[e.ChildPosition];

					HighlightSelectedItem(item);
					DataContext.ServiceItemSelected?.Invoke(item);
					// Runs after the selection delegate because it reads the selection back
					// through GetSelectedServiceItem.
					EnableOrDisableButtons();
				};

				list.GroupExpand += (s, e) =>
				{
					// Expansion is kept on the group itself so ExpandGroups can restore it on the
					// next Refresh.
					DataContext.RouteJob.ServiceWorkGroups[e.GroupPosition].IsExpanded = true;
				};

				list.GroupCollapse += (s, e) =>
				{
					DataContext.RouteJob.ServiceWorkGroups[e.GroupPosition].IsExpanded = false;
				};

				view.FindViewById<global::Android.Widget.Button>(Resource.Id.routejob_details_service_page_back).Click += (s, e) =>
				{
					if (IsBackValid())
					{
						Back();
					}
				};

				view.FindViewById<global::Android.Widget.Button>(Resource.Id.routejob_details_service_page_next).Click += (s, e) =>
				{
					if (IsNextValid())
					{
						Next();
					}
				};
			}

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Refresh();
		}

		public override void Refresh()
		{
			// Skips the refresh when the fragment has no view or activity yet.
			if (View != null && Activity != null && DataContext != null)
			{
				List<Entity.ContainerWorkGroup> groups = DataContext.RouteJob.ServiceWorkGroups;

				adapter.SetAssetTrackingType(DataContext.RouteJob.DefaultAssetTracking);

				List<Entity.ContainerTypeEntity> cts = DataContext.GetContainerTypes();
				if (cts != null)
				{
					// ToDictionary throws if two container types share a ContainerTypeId.
					Dictionary<int, Entity.ContainerTypeIdentificationType> types = cts.ToDictionary(ct => ct.ContainerTypeId, ct => ct.IdentificationType);
					adapter.SetContainerTypeIdentifications(types);
				}

				adapter.SetGroups(groups);

				Entity.ContainerWorkEntity selectedItem = DataContext.GetSelectedServiceItem();
				if (selectedItem != null)
				{
					// Groups are matched to the selected item by name, and the first match is
					// used.
					int index = groups.FindIndex(x => x.Name == selectedItem.GroupName);
					list.ExpandGroup(index);
				}

				EnableOrDisableButtons();
				// Only expands groups marked IsExpanded and never collapses any.
				ExpandGroups(groups);
				HighlightSelectedItem(selectedItem);
			}
		}

		public override bool IsBackValid()
		{
			return true;
		}

		public override bool IsNextValid()
		{
			bool valid = false;

			// For example, one item with IsComplete false on an editable job shows a warning toast
			// and blocks Next; the same job in read-only mode lets Next through.
			if (DataContext.RouteJob.ContainerWorkItems.Any(x => x.IsComplete == false) && !IsReadOnly())
			{
				ShowToast(Resources.GetString(Resource.String.routejob_details_incomplete_work_items_moveon_prompt), global::SYNOLIO.Mobile.Client.IToastDuration.Long, global::SYNOLIO.Mobile.Client.IToastType.Warning);
			}
			else
			{
				valid = true;
			}

			return valid;
		}

		public override bool IsReadOnly()
		{
			// Any one condition makes the page read-only: the job has not started, is not
			// actionable, has a valid customer signature, or is in a read-only route group.
			return !DataContext.RouteJob.StartTime.HasValue || !DataContext.RouteJob.IsActionable || DataContext.RouteJob.IsCustomerSignatureValid || DataContext.RouteJob.IsRouteGroupReadonly;
		}

		public override void DoPageNextSpecificOperations()
		{
			// Runs when moving forward, so disposal groups can be rebuilt from the service
			// results.
			DataContext.UpdateDisposalWorkGroups?.Invoke();
		}

		public override void DoPageBackSpecificOperations()
		{
		}

		protected override void SetReadOnlyMode()
		{
		}

		private void ExpandGroups(List<Entity.ContainerWorkGroup> groups)
		{
			for (int i = 0; i < groups.Count; i++)
			{
				if (!list.IsGroupExpanded(i))
				{
					if (groups[i].IsExpanded)
					{
						list.ExpandGroup(i);
					}
				}
			}
		}

		private void HighlightSelectedItem(Entity.ContainerWorkEntity item)
		{
			if (adapter != null)
			{
				adapter.SetSelectedItem(item);
			}
		}

		private void EnableOrDisableButtons()
		{
			Entity.ContainerWorkEntity work = DataContext.GetSelectedServiceItem();

			// With no selection, all four buttons are off; a complete item or a read-only page
			// leaves only info and navigate enabled; otherwise all four are enabled.
			if (work != null)
			{
				if (work.IsComplete || IsReadOnly())
				{
					complete.Enabled = false;
					reject.Enabled = false;
					info.Enabled = true;
					navigate.Enabled = true;
				}
				else
				{
					complete.Enabled = true;
					reject.Enabled = true;
					info.Enabled = true;
					navigate.Enabled = true;
				}
			}
			else
			{
				complete.Enabled = false;
				reject.Enabled = false;
				info.Enabled = false;
				navigate.Enabled = false;
			}
		}
	}
}
