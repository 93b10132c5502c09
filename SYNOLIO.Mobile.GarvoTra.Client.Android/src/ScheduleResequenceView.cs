/*
 * Shows a list of jobs in an Android activity and lets the user pick one and step it up or down
 * through action bar items. SetJobs fills a single-choice ListView, and a tap selects or deselects
 * a row. The move items invoke the MoveUp and MoveDown callbacks and then shift the checked row by
 * one. The selected index is shared by the click handler, the move handlers and the menu builder,
 * which enables or dims the arrows from it whenever the menu is invalidated. Done invokes Save,
 * and home or system back opens a confirmation dialog whose exit button invokes Cancel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using Android.Graphics.Drawables;
using Android.Runtime;
using Java.Interop;
using AndroidX;
using AndroidX.Activity;
using AndroidX.AppCompat;
using AndroidX.AppCompat.App;
using AndroidX.Core;
using AndroidX.Lifecycle;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class ScheduleResequenceView : MobileActionBarActivity, IScheduleResequenceView
    {
        /// <summary>
        /// A value of -1 means no job is selected, and every handler treats a negative index as
        /// nothing chosen.
        /// </summary>
        private int _selectedJobPosition = -1;
        private Drawable _downIcon;
        /// <summary>
        /// Holds whatever IList&lt;T&gt; SetJobs last received, so Count and the indexer are
        /// resolved at runtime. It stays null until a non-empty list arrives.
        /// </summary>
        private dynamic _jobs;
        private ScheduleEntity _schedule;
        private Drawable _upIcon;

        public Action Cancel { get; set; }
        public Action MoveDown { get; set; }
        public Action MoveUp { get; set; }
        public Action Save { get; set; }

        /// <summary>
        /// Returns the selected job only when it is a RouteJobEntity, ContainerJobEntity or
        /// CollectionJobEntity. It checks those three types in that order and passes the job
        /// through Convert.ChangeType before casting it to T.
        /// </summary>
        public T GetSelectedJob<T>()
        {
            if (_jobs != null && _selectedJobPosition >= 0 && _selectedJobPosition < _jobs.Count)
            {
                if (_jobs[_selectedJobPosition] is RouteJobEntity)
                {
                    return (T)Convert.ChangeType(_jobs[_selectedJobPosition], typeof(RouteJobEntity));
                }

                if (_jobs[_selectedJobPosition] is ContainerJobEntity)
                {
                    return (T)Convert.ChangeType(_jobs[_selectedJobPosition], typeof(ContainerJobEntity));
                }

                if (_jobs[_selectedJobPosition] is CollectionJobEntity)
                {
                    return (T)Convert.ChangeType(_jobs[_selectedJobPosition], typeof(CollectionJobEntity));
                }
            }

            // Converting null gives null, so a reference-type T yields null when there is no
            // selection, the index is out of range or the job is none of the three types.
            return (T)Convert.ChangeType(null, typeof(object));
        }

        private void DoBack()
        {
            OnHome();
        }

        /// <summary>
        /// Runs again on each InvalidateOptionsMenu call, so the arrow states always follow the
        /// current _selectedJobPosition.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ResequenceJobMenu, menu);

            var downIcon = menu.FindItem(Resource.Id.action_move_job_down);
            var upIcon = menu.FindItem(Resource.Id.action_move_job_up);
            _upIcon = upIcon.Icon;
            _downIcon = downIcon.Icon;

            var disableDown = false;
            var disableUp = false;

            // Both icons are reset to full opacity on every pass, so an arrow dimmed earlier
            // brightens again once its move becomes possible.
            _downIcon.SetAlpha(255);
            _upIcon.SetAlpha(255);

            // For example, with five jobs: index -1 disables both arrows, 0 disables up, 4
            // disables down, and 1 to 3 leave both enabled. A single job at index 0 disables both.
            if (_selectedJobPosition < 0)
            {
                disableDown = true;
                disableUp = true;
            }

            if (_selectedJobPosition == 0)
            {
                disableUp = true;
            }

            if (_jobs != null && _selectedJobPosition == _jobs.Count - 1)
            {
                disableDown = true;
            }

            if (disableDown)
            {
                downIcon.SetEnabled(false);
                // An alpha of 100 out of 255 dims the icon to show it is disabled.
                _downIcon.SetAlpha(100);
            }

            if (disableUp)
            {
                upIcon.SetEnabled(false);
                _upIcon.SetAlpha(100);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The move and home cases break to InvalidateOptionsMenu below, so the arrows are
                // recomputed for the new index. Done returns without invalidating.
                case Resource.Id.action_move_job_down:
                    OnMoveJobDown();
                    break;
                case Resource.Id.action_move_job_up:
                    OnMoveJobUp();
                    break;
                case Resource.Id.action_done:
                    Save?.Invoke();
                    return base.OnOptionsItemSelected(item);
                case global::Android.Resource.Id.Home:
                    OnHome();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);

            }

            InvalidateOptionsMenu();

            return base.OnOptionsItemSelected(item);
        }

        public void SetJobs<T>(IList<T> jobs)
        {
            // Touches views, so the work is posted to the UI thread. A null or empty list is
            // ignored, which keeps the previous jobs and adapter.
            RunOnUiThread(() =>
                {
                    if (jobs != null && jobs.Count > 0)
                    {
                        _jobs = jobs;

                        var view = FindViewById<ListView>(Resource.Id.listView);

                        // On the first call, the adapter type is chosen from the first element,
                        // and single choice and the click handler are set up. Later calls refill
                        // the existing adapter in place.
                        if (view.Adapter == null)
                        {
                            if (jobs[0] is JobEntity)
                            {
                                view.Adapter = new SimpleJobListAdapter(this, jobs.Cast<JobEntity>().ToList());
                            }
                            else if (jobs[0] is RouteJobEntity)
                            {
                                view.Adapter = new SimpleRouteJobListAdapter(this, jobs.Cast<RouteJobEntity>().ToList());
                            }

                            view.ChoiceMode = ChoiceMode.Single;

                            view.ItemClick += OnClickJob;
                        }
                        else if (view.Adapter is SimpleJobListAdapter)
                        {
                            (view.Adapter as SimpleJobListAdapter).SetJobs(jobs.Cast<JobEntity>().ToList());
                        }
                        else if (view.Adapter is SimpleRouteJobListAdapter)
                        {
                            (view.Adapter as SimpleRouteJobListAdapter).SetJobs(jobs.Cast<RouteJobEntity>().ToList());
                        }

                        InvalidateOptionsMenu();
                    }
                }
            );
        }

        public void SetSchedule(ScheduleEntity schedule)
        {
            _schedule = schedule;
        }

        /// <summary>
        /// Compares the given job with == against each entry and checks its row at the first match.
        /// Jobs that are neither JobEntity nor RouteJobEntity, or that are not found, leave the
        /// selection unchanged.
        /// </summary>
        public void SetSelectedJob<T>(T job)
        {
            if (_jobs != null)
            {
                var view = FindViewById<ListView>(Resource.Id.listView);

                for (var i = 0; i < _jobs.Count; i++)
                {
                    if (job is JobEntity)
                    {
                        if (_jobs[i] == job)
                        {
                            view.SetItemChecked(i, true);
                            _selectedJobPosition = i;
                            return;
                        }
                    }
                    else if (job is RouteJobEntity)
                    {
                        if (_jobs[i] == job)
                        {
                            view.SetItemChecked(i, true);
                            _selectedJobPosition = i;
                            return;
                        }
                    }
                }
            }
        }

        public void SetTitle(bool isSchedule)
        {
            if (isSchedule)
            {
                Title = Resources.GetString(Resource.String.resequence_schedule);
            }
            else
            {
                Title = Resources.GetString(Resource.String.resequence_job);
            }
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // Sets up the layout that holds the listView used by every other method.
            SetContentView(Resource.Layout.activity_resequence_job);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Routes the system back action through DoBack to the same exit confirmation that the
            // home button shows.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        protected override void OnPause()
        {
            // Puts the cached icons back to full opacity before the activity pauses, so dimming
            // applied by the menu builder is not left on them.
            RestoreIconStates();
            base.OnPause();
        }

        /// <summary>
        /// Status messages are ignored in this view.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }

        private void OnClickJob(object sender, AdapterView.ItemClickEventArgs e)
        {
            var view = FindViewById<ListView>(Resource.Id.listView);

            // Tapping the selected row again unchecks it and clears the selection. Any other row
            // becomes the selected one, and the single-choice list checks it.
            if (_selectedJobPosition == e.Position)
            {
                view.SetItemChecked(e.Position, false);
                _selectedJobPosition = -1;
            }
            else
            {
                _selectedJobPosition = e.Position;
            }

            InvalidateOptionsMenu();
        }

        private void OnHome()
        {
            // Exit invokes Cancel. The negative button only closes the dialog, leaving the
            // resequencing in place.
            new global::Android.App.AlertDialog.Builder(this)
                .SetPositiveButton(Resources.GetString(Resource.String.exit),
                    delegate { Cancel?.Invoke(); })
                .SetNegativeButton(Resources.GetString(Resource.String.cancel), delegate { })
                .SetMessage(Resources.GetString(Resource.String.resequence_confirm_exit))
                .SetTitle(Resources.GetString(Resource.String.exit_resequencing))
                .Show();
        }

        private void OnMoveJobDown()
        {
            // The index is incremented after the callback so the checked row follows the moved
            // job: a job at 2 moved down leaves row 3 checked. The menu disables down at the last
            // row, keeping the new index in range.
            MoveDown?.Invoke();
            var view = FindViewById<ListView>(Resource.Id.listView);
            _selectedJobPosition++;
            view.SetItemChecked(_selectedJobPosition, true);
        }

        private void OnMoveJobUp()
        {
            // Mirrors the down move: a job at 2 moved up leaves row 1 checked. Up is disabled at
            // row 0, so the index does not drop below zero here.
            MoveUp?.Invoke();

            var view = FindViewById<ListView>(Resource.Id.listView);
            _selectedJobPosition--;
            view.SetItemChecked(_selectedJobPosition, true);
        }

        private void RestoreIconStates()
        {
            _downIcon?.SetAlpha(255);
            _upIcon?.SetAlpha(255);
        }
    }
}
