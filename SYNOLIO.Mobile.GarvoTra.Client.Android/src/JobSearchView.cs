/*
 * Runs a search screen for work items and talks to its caller through plain Action properties
 * rather than bindings. OnCreateActivity sets up a JobSearchItemAdapter on the list, forwards each
 * edit of the search box to SearchTextChanged and each row click to SelectedItemChanged. The
 * caller pushes results back through SetItems, SetSelectedItem and the search text setters, which
 * run their changes on the UI thread. Both the toolbar Home button and the system back button go
 * to DoBack.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.JobSearch;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class JobSearchView : MobileActionBarActivity, IJobSearchView
    {
        // User Interface
        private ListView list;
        private EditText search;
        private TextView clear;

        // Old style control binding to controller
        public Action<IWorkItemEntity> SelectedItemChanged { get; set; }
        public Action<string> SearchTextChanged { get; set; }
        public Action Cancel { get; set; }

        #region Public Methods

        public void SetItems(List<IWorkItemEntity> items)
        {
            // If the list's adapter is not a JobSearchItemAdapter, the items are ignored.
            var adapter = this.list.Adapter as JobSearchItemAdapter;
            if (adapter != null)
            {
                // The adapter update is posted to the UI thread, so callers on other threads can
                // use this method.
                this.RunOnUiThread(() =>
                {
                    adapter.SetItems(items);
                });
            }
        }

        public void SetSelectedItem(IWorkItemEntity item)
        {
            var adapter = this.list.Adapter as JobSearchItemAdapter;
            if (adapter != null)
            {
                var index = adapter.GetItemPosition(item);
                // Positions outside 0 to Count − 1 leave the checked row and scroll position
                // unchanged.
                if (index >= 0 && index < adapter.Count)
                {
                    this.RunOnUiThread(() =>
                    {
                        this.list.SetItemChecked(index, true);
                        this.list.SmoothScrollToPosition(index);
                    });
                }
            }
        }

        public void ClearSearchText()
        {
            this.RunOnUiThread(() =>
            {
                // Setting the text raises TextChanged, so clearing also sends an empty string to
                // SearchTextChanged.
                this.search.Text = string.Empty;
            });
        }

        public void SetSearchText(string text)
        {
            this.RunOnUiThread(() =>
            {
                // Both edits raise TextChanged, so SearchTextChanged receives an empty string
                // first and then the new text.
                this.search.Text = "";
                this.search.Append(text);
            });
        }

        public void SetSearchHintText(int minimumLength)
        {
            // The resource string is used as a format, with the minimum length filled in as text,
            // such as "3".
            this.search.Hint = string.Format(this.Resources.GetString(Resource.String.search_view_search_text), $"{minimumLength}");
        }

        #endregion Public Methods

        #region Override Methods

        // Handle clicking on the toolbar button
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    this.DoBack();
                    // Returning true keeps Home from also reaching the base class.
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void DoBack()
        {
            // A caller-supplied Cancel takes over back handling; without one, the activity just
            // closes.
            if (this.Cancel != null)
            {
                this.Cancel();
            }
            else
            {
                this.Close();
            }
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.Title = this.Resources.GetString(Resource.String.search_view_title);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            this.SetContentView(Resource.Layout.JobSearch_Layout);

            this.list = this.FindViewById<ListView>(Resource.Id.search_view_item_list);
            // SetItems and SetSelectedItem depend on this adapter being in place.
            this.list.Adapter = new JobSearchItemAdapter(this);
            this.list.ItemClick += (s, e) =>
            {
                // The clicked position indexes straight into the adapter, and the item there is
                // passed to SelectedItemChanged.
                this.SelectedItemChanged?.Invoke((this.list.Adapter as JobSearchItemAdapter)[e.Position]);
            };

            this.search = this.FindViewById<EditText>(Resource.Id.search_view_item_search);
            this.search.TextChanged += (s, e) =>
            {
                // Every edit sends the whole current text, not just the change.
                this.SearchTextChanged?.Invoke(e.Text.ToString());
            };

            this.clear = this.FindViewById<TextView>(Resource.Id.search_view_item_clear);
            this.clear.Click += (s, e) =>
            {
                this.ClearSearchText();
            };

            // The search box gets focus as soon as the screen opens.
            this.search.RequestFocus();

            OnBackPressedDispatcher.AddCallback(this,
                    new BackPressedCallback(DoBack));
        }

        protected override void UpdateStatus(string message)
        {

        }

        #endregion Override Methods
    }
}
