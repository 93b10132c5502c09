/*
 * Shows a searchable, expandable list of work item history records whose data and filtering are
 * driven from outside through WorkItemRecords, Description and FilterRecords. The controller sets
 * the properties and calls RefreshData. A search action on the keyboard calls FilterRecords, which
 * can read the text through GetSearchFilter. The Up button and back both close the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using InputMethodManager = Android.Views.InputMethods.InputMethodManager;
using SYNOLIO.Mobile.Client.Android;

// ReSharper disable once CheckNamespace
namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	/// <summary>
	/// WorkItemHistoryView.
	/// </summary>
	public class WorkItemHistoryView : MobileActivity, IWorkItemHistoryView, global::Android.Widget.TextView.IOnEditorActionListener
	{
       
		public List<WorkItemHistoryRecordEntity> WorkItemRecords { get; set; }
		public string Description { get; set; }
		public Action FilterRecords { get; set; }
		/// <summary>
		/// Set in OnCreateActivity; RefreshData relies on it being assigned first.
		/// </summary>
		public ExpandableListView listView;

		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);

			SetContentView(Resource.Layout.WorkItemHistoryView);

			Title = Resources.GetString(Resource.String.title_work_item_history);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var input = FindViewById<EditText>(Resource.Id.searchFilter);
			input.SetOnEditorActionListener(this);

			listView = FindViewById<ExpandableListView>(Resource.Id.workItemHistories);

			OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack));
		}

		protected override void UpdateStatus(string message)
		{
			FindViewById<TextView>(Resource.Id.statusMessage).Text = message;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var itemId = item.ItemId;

			if (itemId == global::Android.Resource.Id.Home)
			{
				Close();
			}

			return base.OnOptionsItemSelected(item);
		}

		private void DoBack()
		{
			Close();
		}

		public void RefreshData()
		{
			RunOnUiThread(() =>
			{
				// The title string is formatted with Description as its first argument.
				Title = string.Format(Resources.GetString(Resource.String.title_work_item_history), Description);

				// A null or empty record list leaves the current adapter and its items as they
				// are.
				if (WorkItemRecords != null && WorkItemRecords.Any())
				{
					var adapter = listView.ExpandableListAdapter as WorkItemHistoryAdapter;
					
					// The adapter is created once and then reused, with later refreshes replacing
					// its items through SetItems.
					if (adapter == null)
					{
						adapter = new WorkItemHistoryAdapter(this, WorkItemRecords);
						listView.SetAdapter(adapter);
					}
					else
					{
						adapter.SetItems(WorkItemRecords);
					}
					
					adapter.NotifyDataSetChanged();
				}
			});
		}

		public bool OnEditorAction(TextView v, global::Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
		{
            // Only the Search IME action is consumed. It hides the keyboard before filtering, and
            // returning false lets other actions get their default handling.
            if (actionId == global::Android.Views.InputMethods.ImeAction.Search)
			{
				var imm = (InputMethodManager)GetSystemService(InputMethodService);
				imm.HideSoftInputFromWindow(v.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways);

				if (FilterRecords != null)
				{
                    FilterRecords();	
				}
                
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public string GetSearchFilter()
		{
			var result = string.Empty;

			var searchFilter = FindViewById<EditText>(Resource.Id.searchFilter);
		   
			if (searchFilter != null)
			{
				 
				// Surrounding whitespace is trimmed; the result is empty when the field is not
				// found.
				result = searchFilter.Text.Trim();
			}
			
			return result;
		}

		public void SetSearchFilter(string filter)
		{
			FindViewById<EditText>(Resource.Id.searchFilter).Text = filter;
		}
	}
}
