/*
 * Drives an expandable settings list in which each group is a distinct setting group name and each
 * child is one setting of that group. Group positions index the sorted, de-duplicated groupNames
 * list, and child positions index that group's settings sorted by name. GetChildrenCount and
 * GetChildView therefore have to agree on that ordering. Child rows show a toggle for boolean
 * settings and an optional scan or clear button, each tagged with the setting key and wired to the
 * hosting activity as click listener.
 */
using Android.Widget;
using SYNOLIO.Mobile.Entity;

using System.Collections.Generic;
using System.Linq;

using Context = Android.Content.Context;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using ViewStates = Android.Views.ViewStates;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace SYNOLIO.Mobile.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    /// <summary>
    /// The setting adapter a grouped expandable list view adapter
    /// </summary>
    public class SettingAdapter : BaseExpandableListAdapter
    {
        global::Android.App.Activity context;
        IList<GroupedConfigurationSetting> settings;
        /// <summary>
        /// Sorted distinct group names; a group position is an index into this list and also serves
        /// as the group id.
        /// </summary>
        List<string> groupNames;

        public SettingAdapter(global::Android.App.Activity context, IList<GroupedConfigurationSetting> settings)
        {
            this.context = context;
            this.settings = settings;
            this.groupNames = settings.Select(s => s.Group).Distinct().OrderBy(s => s).ToList();
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override long GetGroupId(int groupPosition)
        {

            return groupPosition;
        }

        public override int GroupCount
        {
            // Counted afresh from the setting list on each call, so it matches groupNames only
            // while that list is unchanged since groupNames was built.
            get { return settings.Select(s => s.Group).Distinct().Count(); }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = (context.GetSystemService(Context.LayoutInflaterService) as global::Android.Views.LayoutInflater).Inflate(global::Android.Resource.Layout.SimpleExpandableListItem1, null);
            }

            TextView textView = view.FindViewById<TextView>(global::Android.Resource.Id.Text1);

            // A blank or whitespace group name is shown with a localized label for ungrouped
            // settings; because names are sorted, an empty name lands at position 0.
            if (string.IsNullOrWhiteSpace(groupNames[groupPosition]))
            {
                textView.Text = context.Resources.GetString(Resource.String.SettingsView_UngroupedGoup);
            }
            else
            {
                textView.Text = groupNames[groupPosition];
            }

            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Rebuilds the same sorted group list as groupNames to turn the position back into a
            // name, then counts that group's settings.
            var groups = this.settings.Select(s => s.Group).Distinct().OrderBy(s => s).ToList();
            return this.settings.Where(s => s.Group == groups[groupPosition]).Count();
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = (context.GetSystemService(Context.LayoutInflaterService) as global::Android.Views.LayoutInflater)
                    .Inflate(Resource.Layout.SettingsListItem, null);
            }

            var groupName = groupNames[groupPosition];
            // The group's settings are sorted by name on every call, e.g. with "Zoom" and "Alpha"
            // in a group, childPosition 1 picks "Zoom".
            var item = settings.Where(s => s.Group == groupName).OrderBy(s => s.Name).ToList()[childPosition];

            TextView textView = view.FindViewById<TextView>(Resource.Id.SettingListItem_Text);
            TextView subTextView = view.FindViewById<TextView>(Resource.Id.SettingListItem_SubText);
            TextView descriptionView = view.FindViewById<TextView>(Resource.Id.SettingListItem_Description);
            ToggleButton toggle = view.FindViewById<ToggleButton>(Resource.Id.SettingListItem_ToggleButton);
            ImageButton scanButton = view.FindViewById<ImageButton>(Resource.Id.SettingListItem_ScanButton);
            ImageButton clearButton = view.FindViewById<ImageButton>(Resource.Id.SettingListItem_ClearButton);

            textView.Text = item.Name;
            descriptionView.Text = item.Description;

            // All three controls are hidden first because rows are reused, and a row that last
            // showed a boolean or scan setting would otherwise keep its toggle or button.
            toggle.Visibility = ViewStates.Gone;
            scanButton.Visibility = ViewStates.Gone;
            clearButton.Visibility = ViewStates.Gone;

            // Boolean settings show their value through the toggle, checked when the value is
            // "true" in any letter case; other types show the raw value as sub text.
            if (item.Type == "Boolean")
            {
                toggle.Visibility = ViewStates.Visible;
                toggle.Checked = item.Value.ToLower() == "true";
                toggle.SetTag(Resource.Id.ListItem_ToggleButton, item.Key);
                // The cast requires the activity to implement the click listener interface,
                // otherwise it throws InvalidCastException; the setting key is stored in the tag
                // under the button's resource id.
                toggle.SetOnClickListener((global::Android.Views.View.IOnClickListener)context);
                subTextView.Text = string.Empty;
            }
            else
            {
                subTextView.Text = item.Value;
            }

            switch (item.Operation)
            {
                case GroupedConfigurationSetting.SettingOperation.Scan:
                    scanButton.Visibility = ViewStates.Visible;
                    scanButton.SetTag(Resource.Id.ListItem_ScanButton, item.Key);
                    scanButton.SetOnClickListener((global::Android.Views.View.IOnClickListener)context);
                    break;
                case GroupedConfigurationSetting.SettingOperation.Clear:
                    clearButton.Visibility = ViewStates.Visible;
                    clearButton.SetTag(Resource.Id.ListItem_ClearButton, item.Key);
                    clearButton.SetOnClickListener((global::Android.Views.View.IOnClickListener)context);
                    break;
            }

            // Only read-write settings leave the row enabled; any other state disables it.
            if (item.State == SettingStatus.ReadWrite)
            {
                view.Enabled = true;
            }
            else
            {
                view.Enabled = false;
            }            

            return view;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {

            return true;
        }

        /// <summary>
        /// Copies the given items into a new list, so later changes to refreshedItems do not reach
        /// the adapter, and rebuilds groupNames; the list view is not notified here.
        /// </summary>
        public void SetItems(IList<GroupedConfigurationSetting> refreshedItems, bool hasCalloutRejectReasons = false)
        {
            this.settings = new List<GroupedConfigurationSetting>();
            foreach(var item in refreshedItems)
            {                
                this.settings.Add(item);
            }
            this.groupNames = settings.Select(s => s.Group).Distinct().OrderBy(s => s).ToList();
        }
    }
}
