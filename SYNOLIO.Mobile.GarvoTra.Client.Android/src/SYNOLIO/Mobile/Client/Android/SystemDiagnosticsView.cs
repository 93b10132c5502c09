/*
 * Activity that shows system diagnostics results grouped into four sections and passes run
 * requests to whatever RunDiagnostics holds. Pressing the run button hands the executing
 * assembly's version string to that delegate. Results and progress come back through
 * SetDiagnostics and UpdateProgress, which both post their work to the UI thread so they can be
 * called from any thread. SetDiagnostics replaces the held list, clears every section, toggles the
 * headers and rebuilds one row per test with SystemDiagnosticsTestResultView. Back navigation and
 * the Home button both call Close.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android;
using GarvoTra.Client.Android;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity]
    public class SystemDiagnosticsView : MobileActionBarActivity, ISystemDiagnosticsView
    {
        /// <summary>
        /// Starts empty, so GetDiagnostics returns a list before any results arrive. SetDiagnostics
        /// replaces the reference rather than copying into it.
        /// </summary>
        private IList<SystemDiagnosticsTestEntity> diagnostics = new List<SystemDiagnosticsTestEntity>();
        /// <summary>
        /// Created lazily by UpdateProgress and kept after dismissal, so later progress updates
        /// reuse the same dialog.
        /// </summary>
        private ProgressDialog progressDialog;

        /// <summary>
        /// Set by the code that drives this view. While it is null, the run button does nothing.
        /// </summary>
        public Action<string> RunDiagnostics { get; set; }

        public IList<SystemDiagnosticsTestEntity> GetDiagnostics()
        {
            return this.diagnostics;
        }

        public void UpdateProgress(string message, bool dismiss)
        {

            // Dismissing hides the dialog but keeps the instance, and a later call without dismiss
            // updates its message and shows it again. A dismiss before any dialog exists is
            // ignored.
            RunOnUiThread(() =>
            {
                if (dismiss)
                {
                    if (progressDialog != null)
                    {
                        progressDialog.Dismiss();
                    }
                }
                else
                {
                    if (progressDialog == null)
                    {
                        CreateProgressDialog(message);
                    }
                    else
                    {
                        progressDialog.SetMessage(message);
                    }

                    progressDialog.Show();
                }
            });
        }

        public void SetDiagnostics(IList<SystemDiagnosticsTestEntity> listOfDiagnostics)
        {

            RunOnUiThread(() =>
            {
                // The list reference is replaced inside the posted action, so GetDiagnostics keeps
                // returning the previous list until the UI thread runs it.
                diagnostics = listOfDiagnostics;
                var onDeviceList = FindViewById<LinearLayout>(Resource.Id.SystemDiagnosticsView_OnDeviceResultList);
                // All four sections are cleared first, so repeated calls don't stack old rows
                // under new ones.
                onDeviceList.RemoveAllViews();

                var mobileDiagnosticsview = FindViewById<LinearLayout>(Resource.Id.SystemDiagnosticsView_MobileDiagnosticsResultList);
                mobileDiagnosticsview.RemoveAllViews();

                var erpDiagnosticsView = FindViewById<LinearLayout>(Resource.Id.SystemDiagnosticsView_ERPDiagnosticResultList);
                erpDiagnosticsView.RemoveAllViews();

                var enabledFeaturesDiagnosticsView = FindViewById<LinearLayout>(Resource.Id.SystemDiagnosticsView_EnabledFeaturesDiagnosticResultList);
                enabledFeaturesDiagnosticsView.RemoveAllViews();

                var mobileDiagnosticsHeader = FindViewById<TextView>(Resource.Id.SystemDiagnosticsView_InformationHeader);
                // The information header shows only when there are no results, null or empty. The
                // four section headers use the opposite test, so a list of 3 hides it and shows
                // the section headers.
                mobileDiagnosticsHeader.Visibility = (this.diagnostics != null && this.diagnostics.Count > 0) ? ViewStates.Gone : ViewStates.Visible;


                var onDeviceDiagnosticsHeader = FindViewById<TextView>(Resource.Id.SystemDiagnosticsView_OnDeviceResultHeader);
                onDeviceDiagnosticsHeader.Visibility = (this.diagnostics != null && this.diagnostics.Count > 0) ? ViewStates.Visible : ViewStates.Gone;

                var mobileDiagnosticsHeaderResult = FindViewById<TextView>(Resource.Id.SystemDiagnosticsView_MobileDiagnosticResultHeader);
                mobileDiagnosticsHeaderResult.Visibility = (this.diagnostics != null && this.diagnostics.Count > 0) ? ViewStates.Visible : ViewStates.Gone;

                var erpDiagnosticsHeaderResult = FindViewById<TextView>(Resource.Id.SystemDiagnosticsView_ERPDiagnosticResultHeader);
                erpDiagnosticsHeaderResult.Visibility = (this.diagnostics != null && this.diagnostics.Count > 0) ? ViewStates.Visible : ViewStates.Gone;

                var enabledFeaturesDiagnosticsHeaderResult = FindViewById<TextView>(Resource.Id.SystemDiagnosticsView_EnabledFeaturesDiagnosticResultHeader);
                enabledFeaturesDiagnosticsHeaderResult.Visibility = (this.diagnostics != null && this.diagnostics.Count > 0) ? ViewStates.Visible : ViewStates.Gone;


                foreach (var test in diagnostics)
                {
                    var systemDiagnosticsTestResultView = new SystemDiagnosticsTestResultView();
                    var testView = systemDiagnosticsTestResultView.CreateSystemDiagnosticsTestResultView(test, this);
                    // Each test goes into the section matching its TestType. A type outside these
                    // four cases gets a row built but never added.
                    switch (test.TestType)
                    {
                        case TestTypeEnum.OnDevice:
                            {
                                onDeviceList.AddView(testView);
                                break;
                            }
                        case TestTypeEnum.MobileSettings:
                            {
                                mobileDiagnosticsview.AddView(testView);
                                break;
                            }

                        case TestTypeEnum.ERPServer:
                            {
                                erpDiagnosticsView.AddView(testView);
                                break;
                            }
                        case TestTypeEnum.EnabledFeatures:
                            {
                                enabledFeaturesDiagnosticsView.AddView(testView);
                                break;
                            }
                    }
                }
            });
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            Title = Resources.GetString(Resource.String.SystemDiagnosticsView_Title);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.SystemDiagnosticsView);

            var runDiagnosticsTestButton = this.FindViewById<Button>(Resource.Id.SystemDiagnosticsView_btnRunDiagnostics);
            runDiagnosticsTestButton.Click += btnRunDiagnosticsClick;

            // Routes the system back action to DoBack, which calls Close just as the Home button
            // does.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }


        protected override void UpdateStatus(string message)
        {
        }

        private void DoBack()
        {
            this.Close();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The base builds the shared action bar menu, then the Demos item is removed if
            // present so it isn't offered on this screen. Returning true shows the menu.
            base.OnCreateOptionsMenu(menu);

            if (menu.FindItem(Resource.Id.MobileActionBarActivity_ActionButton_Demos) != null)
            {
                menu.RemoveItem(Resource.Id.MobileActionBarActivity_ActionButton_Demos);
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home, the up arrow enabled in OnCreateActivity, closes the activity. Every item is
            // reported as handled, including any others.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.Close();
            }

            return true;
        }

        private void btnRunDiagnosticsClick(object sender, EventArgs e)
        {
            if (RunDiagnostics != null)
            {
                // The version of the assembly running this code is passed on, formatted by
                // Version.ToString as major.minor.build.revision.
                Assembly assembly = Assembly.GetExecutingAssembly();
                string version = assembly.GetName().Version.ToString();
                RunDiagnostics(version);
            }
        }


        private void CreateProgressDialog(string message)
        {
            progressDialog = new ProgressDialog(this);
            progressDialog.SetTitle(Resource.String.SystemDiagnosticsView_RunningDiagnosticsDialog_Title);
            progressDialog.SetMessage(message);
            // The user can't cancel the dialog. It is closed by calling UpdateProgress with
            // dismiss set.
            progressDialog.SetCancelable(false);
        }
    }
}
