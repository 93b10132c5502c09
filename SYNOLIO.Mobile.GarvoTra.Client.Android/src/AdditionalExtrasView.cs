/*
 * Shows a two-tab screen where the user reviews work item extras and secondary job charges, then
 * saves or discards them. A caller sets WorkItemExtras, SecondaryJobs and the Save callback before
 * the activity resumes. OnResume looks up the views, binds each non-empty list to its adapter and
 * wires the save and cancel buttons. Save hands the items the two adapters return to the Save
 * callback. Cancel and the back gesture both reset ChargesTobeCreatedCount to zero on each extra
 * and close the screen, while OnTabChanged switches between the lists and the empty-list message.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using MobileActivity = global::SYNOLIO.Mobile.Client.Android.MobileActivity;
    [global::Android.App.Activity(Theme = "@style/BasicAppTheme", Name = "com.amcsgroup.garvotra.views.AdditionalExtrasView")]
    public class AdditionalExtrasView : global::SYNOLIO.Mobile.Client.Android.MobileActivity, global::SYNOLIO.Mobile.Client.View.IView, global::SYNOLIO.Mobile.Client.View.ITruckMovingDialog, global::SYNOLIO.Mobile.Client.View.ILoadingDialog, global::SYNOLIO.Mobile.GarvoTra.Client.View.IAdditionalExtrasView
    {
        /// <summary>
        /// Looked up again on every resume; OnTabChanged tells tabs apart by comparing the selected
        /// item with the objects in its Tabs list.
        /// </summary>
        protected TabComponent tabComponent;
        private ListView extrasList;
        private ListView secondaryJobsList;
        private TextView errorText;
        /// <summary>
        /// Kept so the next resume can detach the handler it attached before; it is null on the
        /// first resume.
        /// </summary>
        private EventHandler saveClickHandler;
        private EventHandler cancelClickHandler;

        public List<JobPriceEntity> SecondaryJobs { get; set; }
        public List<WorkItemExtraEntity> WorkItemExtras { get; set; }
        /// <summary>
        /// Receives the selected extras first and the checked secondary jobs second; when it is
        /// unset, tapping save does nothing.
        /// </summary>
        public Action<List<WorkItemExtraEntity>, List<JobPriceEntity>> Save { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected virtual List<TabItem> GetAvailableTabs()
        {
            List<TabItem> tabs = new List<TabItem>()
            {
                new TabItem() { Title = Resources.GetString(Resource.String.button_extras), IsSelected = true },
                new TabItem() { Title = Resources.GetString(Resource.String.secondary_charge), IsSelected = false }
            };

            return tabs;
        }

        /// <summary>
        /// Sets the title and layout once, and registers DoBack with the back-pressed dispatcher,
        /// tied to this activity's lifecycle.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            this.Title = this.Resources.GetString(Resource.String.activity_title_extras);

            this.SetContentView(Resource.Layout.AdditionalExtras);

            this.OnBackPressedDispatcher.AddCallback(this, new global::SYNOLIO.Mobile.Client.Android.BackPressedCallback(DoBack, true)); 
        }

        /// <summary>
        /// Discards pending charges the same way the cancel button does: each extra's
        /// ChargesTobeCreatedCount goes back to zero before Close. A null list is skipped.
        /// </summary>
        private void DoBack()
        {
            WorkItemExtras?.ForEach(x =>
            {
                x.ChargesTobeCreatedCount = 0;
            });

            Close();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so the tabs are reset to the defaults with Extras selected.
            // The -= before += keeps a single OnTabChanged subscription across repeated resumes.
            tabComponent = this.FindViewById<TabComponent>(Resource.Id.tabBar);
            tabComponent.Tabs = this.GetAvailableTabs();
            tabComponent.TabChanged -= this.OnTabChanged;
            tabComponent.TabChanged += this.OnTabChanged;

            errorText = FindViewById<TextView>(Resource.Id.tv_error_message);

            extrasList = FindViewById<ListView>(Resource.Id.workitem_extras_list);
            secondaryJobsList = FindViewById<ListView>(Resource.Id.secondary_jobs_list);

            // An adapter set on an earlier resume is still attached to its ListView; it is
            // refilled with SetItems instead of replaced. These locals also decide whether save
            // reads from an adapter.
            WorkItemExtrasAdapter extrasAdapter = extrasList.Adapter as WorkItemExtrasAdapter;
            SecondaryChargeAdapter secondaryJobsAdapter = secondaryJobsList.Adapter as SecondaryChargeAdapter;

            // A null or empty list skips binding entirely. For example, zero extras leaves the
            // adapter null (or holding its earlier items), and the no-extras message below is
            // shown instead.
            if (WorkItemExtras?.Count > 0)
            {
                if (extrasAdapter == null)
                {
                    extrasAdapter = new WorkItemExtrasAdapter(this, WorkItemExtras);
                    extrasList.Adapter = extrasAdapter;
                }
                else
                {
                    extrasAdapter.SetItems(WorkItemExtras);
                }
            }

            if (SecondaryJobs?.Count > 0)
            {
                if (secondaryJobsAdapter == null)
                {
                    secondaryJobsAdapter = new SecondaryChargeAdapter(this, SecondaryJobs);
                    secondaryJobsList.Adapter = secondaryJobsAdapter;
                }
                else
                {
                    secondaryJobsAdapter.SetItems(SecondaryJobs);
                }
            }

            var saveButton = FindViewById<Button>(Resource.Id.button_save);
            // This handler, like the cancel handler below, replaces the one added on the previous
            // resume, so one tap runs it once.
            saveButton.Click -= saveClickHandler;
            // The lambda captures this resume's adapter locals and reads their items at tap time.
            // A list that never got an adapter is passed to Save as an empty list, never null.
            saveClickHandler = (s, e) =>
            {
                List<JobPriceEntity> secondaryJobChecked = new List<JobPriceEntity>();
                if (secondaryJobsAdapter != null)
                {
                    secondaryJobChecked.AddRange(secondaryJobsAdapter.GetItems());
                }

                List<WorkItemExtraEntity> extrasSelected = new List<WorkItemExtraEntity>();
                if (extrasAdapter != null)
                {
                    extrasSelected.AddRange(extrasAdapter.GetItems());
                }

                Save?.Invoke(extrasSelected, secondaryJobChecked);
            };
            saveButton.Click += saveClickHandler;

            var cancelButton = FindViewById<Button>(Resource.Id.button_cancel);
            cancelButton.Click -= cancelClickHandler;
            cancelClickHandler = (s, e) =>
            {
                WorkItemExtras?.ForEach(x =>
                {
                    x.ChargesTobeCreatedCount = 0;
                });

                Close();
            };
            cancelButton.Click += cancelClickHandler;

            // The starting state matches the first tab, which GetAvailableTabs marks selected.
            // With no extras, the error text carries the no-extras message.
            if(WorkItemExtras?.Count > 0)
            {
                extrasList.Visibility = global::Android.Views.ViewStates.Visible;
            }
            else
            {
                extrasList.Visibility = global::Android.Views.ViewStates.Gone;
                errorText.Visibility = global::Android.Views.ViewStates.Visible;
                errorText.Text = this.Resources.GetString(Resource.String.workitem_extras_no_extras);
            }

            // Secondary jobs stay hidden until the second tab is chosen.
            secondaryJobsList.Visibility = global::Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Matches the tab by reference against Tabs[0] and Tabs[1], so any other TabItem changes
        /// nothing. Each branch hides the other list, then shows either its own list or errorText
        /// with the matching empty message.
        /// </summary>
        protected virtual void OnTabChanged(object sender, TabItem e)
        {
            if (e == tabComponent.Tabs[0])
            {
                secondaryJobsList.Visibility = global::Android.Views.ViewStates.Gone;
                if (WorkItemExtras?.Count > 0)
                {
                    extrasList.Visibility = global::Android.Views.ViewStates.Visible;
                    errorText.Visibility = global::Android.Views.ViewStates.Gone;
                }
                else
                {
                    extrasList.Visibility = global::Android.Views.ViewStates.Gone;
                    errorText.Visibility = global::Android.Views.ViewStates.Visible;
                    errorText.Text = this.Resources.GetString(Resource.String.workitem_extras_no_extras);
                }
            }
            else if (e == tabComponent.Tabs[1])
            {
                extrasList.Visibility = global::Android.Views.ViewStates.Gone;
                if (SecondaryJobs?.Count > 0)
                {
                    secondaryJobsList.Visibility = global::Android.Views.ViewStates.Visible;
                    errorText.Visibility = global::Android.Views.ViewStates.Gone;
                }
                else
                {
                    secondaryJobsList.Visibility = global::Android.Views.ViewStates.Gone;
                    errorText.Visibility = global::Android.Views.ViewStates.Visible;
                    errorText.Text = this.Resources.GetString(Resource.String.workitem_extras_no_secondary_jobs);
                }
            }
        }

        /// <summary>
        /// Status messages are ignored on this screen.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }
    }
}
