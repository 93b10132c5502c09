/*
 * Implements an activity offering three choices: continue the running demo, start the selected
 * demo, or start normally. Each button invokes the matching Action property set from outside. The
 * _demoNames list backs the spinner, with a placeholder at index 0 followed by real names, so
 * spinner position and list index line up. The public setters marshal onto the UI thread, and
 * SetDemoLoadProgress manages the lifecycle of a single progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.View;
using _Microsoft.Android.Resource.Designer;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class DemoConfigurationView : MobileActionBarActivity, IDemoConfigurationView
    {
        /// <summary>
        /// Index 0 is always the placeholder, while SetDemoNames has run. RefreshDemos builds the
        /// spinner adapter from this list once and afterwards only notifies it of changes.
        /// </summary>
        private readonly List<string> _demoNames = new();
        /// <summary>
        /// Holds a value only while a demo load is in progress. It is null before the first
        /// progress call and after completion.
        /// </summary>
        private ProgressDialog _demoLoadingProgress;

        public Action ContinueDemo { get; set; }

        public Action StartDemo { get; set; }

        public Action StartNormally { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.DemoConfigurationView);
            Title = Resources.GetString(Resource.String.DemoConfigurationView_Title);
            // The null checks mean taps before an action is assigned are ignored.
            FindViewById<Button>(Resource.Id.DemoConfigurationView_Button_ContinueCurrentDemo).Click += (s, e) =>
                {
                    if (ContinueDemo != null)
                    {
                        ContinueDemo();
                    }
                };
            FindViewById<Button>(Resource.Id.DemoConfigurationView_Button_StartDemo).Click += (s, e) =>
                {
                    if (StartDemo != null)
                    {
                        StartDemo();
                    }
                };
            FindViewById<Button>(Resource.Id.DemoConfigurationView_Button_StartNormal).Click += (s, e) =>
                {
                    if (StartNormally != null)
                    {
                        StartNormally();
                    }
                };
        }

        protected override void UpdateStatus(string message) { }

        /// <summary>
        /// Returning false shows no options menu for this screen.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return false;
        }

        public string GetDemoName()
        {
            var spinner = FindViewById<Spinner>(Resource.Id.DemoConfigurationView_Spinner_Demo);
            var selectedDemoIndex = spinner.SelectedItemPosition;
            // Example: demoNames ["A","B"] makes the list [placeholder,"A","B"], so position 2
            // returns "B". Position 0 (the placeholder) and -1 (no selection) return null.
            if (selectedDemoIndex < 1)
            {
                return null;
            }
            return _demoNames[selectedDemoIndex];
        }

        public void SetCurrentDemoName(string demoName)
        {
            RunOnUiThread(() =>
                {
                    var spinner = FindViewById<Spinner>(Resource.Id.DemoConfigurationView_Spinner_Demo);
                    // A name not in the list yields -1, which is what SetSelection then receives.
                    var match = _demoNames.FirstOrDefault(s => s == demoName);
                    var selectedIndex = _demoNames.IndexOf(match);
                    spinner.SetSelection(selectedIndex);
                });
        }

        public void SetDemoNames(string[] demoNames)
        {
            RunOnUiThread(() =>
                {
                    // The list is rebuilt from scratch, with the placeholder first, every time.
                    _demoNames.Clear();
                    _demoNames.Add(Resources.GetString(Resource.String.DemoConfigurationView_Spinner_NullDescription));
                    _demoNames.AddRange(demoNames);
                    RefreshDemos();
                });
        }

        public void SetIsDemoCurrentlyRunning(bool isRunningADemo)
        {
            RunOnUiThread(() =>
                {
                    var demoButton = FindViewById<Button>(Resource.Id.DemoConfigurationView_Button_ContinueCurrentDemo);
                    demoButton.Visibility = isRunningADemo ? ViewStates.Visible : ViewStates.Gone;
                });
        }

        /// <summary>
        /// Handles four cases. With no dialog and not complete, it creates and shows one. With a
        /// dialog and complete, it dismisses, disposes and clears it. With a dialog and not
        /// complete, it only updates the message. With no dialog and complete, it does nothing.
        /// </summary>
        public void SetDemoLoadProgress(string message, bool isComplete)
        {
            RunOnUiThread(() =>
            {
                if (_demoLoadingProgress == null && !isComplete)
                {
                    _demoLoadingProgress = new ProgressDialog(this);
                    _demoLoadingProgress.SetTitle(Resource.String.DemoConfigurationView_Dialog_LoadingDemo);
                    _demoLoadingProgress.SetMessage(message);
                    // Not cancellable, so only a completion call removes the dialog.
                    _demoLoadingProgress.SetCancelable(false);
                    _demoLoadingProgress.Show();
                    return;
                }

                if (_demoLoadingProgress != null && isComplete)
                {
                    _demoLoadingProgress.Dismiss();
                    _demoLoadingProgress.Dispose();
                    _demoLoadingProgress = null;
                    return;
                }

                if (_demoLoadingProgress != null)
                {
                    _demoLoadingProgress.SetMessage(message);
                }
            });
        }

        /// <summary>
        /// The first call attaches an ArrayAdapter over _demoNames. Later calls just notify that
        /// existing adapter, which ArrayAdapter&lt;string&gt; allows through the non-generic cast.
        /// </summary>
        private void RefreshDemos()
        {
            var spinnerView = FindViewById<Spinner>(Resource.Id.DemoConfigurationView_Spinner_Demo);
            if (spinnerView.Adapter == null)
            {
                spinnerView.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, _demoNames);
                return;
            }
            var arrayAdapter = spinnerView.Adapter as ArrayAdapter;
            arrayAdapter?.NotifyDataSetChanged();
        }
    }
}
