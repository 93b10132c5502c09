/*
 * Shows the progress of a stress test. The run button starts the injected RunStressTest action on
 * a new thread. Each outcome arrives through PublishResult as a success flag and a message, and
 * the list and three counters are rebuilt on the UI thread after every result. Finished enables
 * the button again, and results stay in memory for the life of the activity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Android;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Activity()]
    public class StressTestView : MobileActionBarActivity, IStressTestView
    {
        /// <summary>
        /// Each entry pairs a success flag with the text shown in the list. The list grows by one
        /// per published result and is not cleared here.
        /// </summary>
        private List<Tuple<bool, string>> Results { get; set; } = new List<Tuple<bool, string>>();
        /// <summary>
        /// Static, so every instance of this activity shares the one lock object.
        /// </summary>
        private static object lockObj = new object();
        private ListView _listView;

        /// <summary>
        /// Invoked off the UI thread, on the thread started by the run button.
        /// </summary>
        public Action RunStressTest { get; set; }
        public Action CancelStressTest { get; set; }

        protected override void UpdateStatus(string message)
        {
            // Intentionally left deliberately empty
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            Title = "Run In-Memory Queue Stress Test";
            SetContentView(Resource.Layout.StressTestView);

            var btnRunStressTest = FindViewById<Button>(Resource.Id.stresstestRunButton);
            btnRunStressTest.Click += RunStressTestButton_Click;

            _listView = FindViewById<ListView>(Resource.Id.stresstestResultsListBox);
            // Binds the list to the message texts only; on a fresh activity Results is empty, so
            // the list starts blank.
            _listView.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItem1, Results.Select(x => x.Item2).ToArray());
        }

        /// <summary>
        /// Returns the live list itself, not a copy; the lock spans only the return.
        /// </summary>
        public List<Tuple<bool, string>> GetResults()
        {
            lock (lockObj)
            {
                return Results;
            }
        }

        public void PublishResult(Tuple<bool, string> result)
        {
            // Posted to the UI thread because results come from the test thread and views may only
            // be changed there.
            RunOnUiThread(() =>
            {
                GetResults().Add(result);
                // Update the ListView adapter with the new data
                _listView.Adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItem1, GetResults().Select(x => x.Item2).ToArray());
                // The adapter just assigned is an ArrayAdapter<string>, so the cast succeeds.
                // Selecting Count - 1 scrolls the newest result into view.
                var adapter = _listView.Adapter as ArrayAdapter;
                if (adapter != null)
                {
                    adapter.NotifyDataSetChanged();
                    _listView.SetSelection(adapter.Count - 1);
                }
                // Compute and display stats
                var resultsList = new List<Tuple<bool, string>>(GetResults());
                // Counts come from a snapshot of the results. For example, results (true, a),
                // (false, b), (true, c) give Calls Made: 3, Successful: 2, Exceptions: 1.
                int total = resultsList.Count();
                int successes = resultsList.Where(x => x.Item1).Count();
                int failures = resultsList.Where(x => !x.Item1).Count();
                FindViewById<TextView>(Resource.Id.stresstestLblExceptions).Text = $"Exceptions: {failures}";
                FindViewById<TextView>(Resource.Id.stresstestLblCallsMade).Text = $"Calls Made: {total}";
                FindViewById<TextView>(Resource.Id.stresstestLblSuccesses).Text = $"Successful: {successes}";
            });
        }

        public void Finished()
        {
            FindViewById<Button>(Resource.Id.stresstestRunButton).Enabled = true;
        }

        private void RunStressTestButton_Click(object sender, EventArgs e)
        {
            // Stays disabled until Finished is called, so a second run can't be started from this
            // button while one is in progress.
            FindViewById<Button>(Resource.Id.stresstestRunButton).Enabled = false;

            // Runs the test body off the UI thread; a null RunStressTest just lets the thread end
            // at once.
            var thread = new Thread(() =>
            {
                RunStressTest?.Invoke();
            });

            thread.Start();
        }
    }
}
