/*
 * Drives app dialogs, a wizard pager and a list adapter through the static Screen and UiLoop, and
 * checks what each one reports to its host. Every test except the adapter test runs its body
 * through OnUiThread, which uses a fresh thread attached to UiLoop. Pump runs queued UI work
 * between steps, so shows, clicks and dismissals take effect before the next assertion. A test
 * points Screen.AppAssembly at the app assembly, starts an Application only if none exists yet,
 * and starts a small activity whose callbacks record what it receives. It then finds views in the
 * dialog's decor view with Find and finishes the activity at the end, so no activity is left
 * running for the next test.
 */
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Widget;
using Android.StandIn;
using AndroidX.AppCompat.App;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Xunit;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace GarvoTra.Tests
{
    // The Android stand-in's screen and UI loop are static: tests that use them in-process run one at a time.
    [CollectionDefinition(nameof(AndroidScreen), DisableParallelization = true)]
    public class AndroidScreen { }

    // A dialog built on MobileDialogFragment, shown from an activity; its buttons are clicked as the host taps them.
    [Collection(nameof(AndroidScreen))]
    public class DialogTests
    {
        /// <summary>
        /// Implements the password dialog's context interface; each input the dialog submits is
        /// added to Submitted in arrival order.
        /// </summary>
        public class PasswordActivity : AppCompatActivity, PasswordInputDialog.IPasswordInputDialogContext
        {
            public List<string> Submitted { get; } = new List<string>();
            public void OnPasswordInputSubmitted(string input) => Submitted.Add(input);
        }

        [Fact]
        public void PasswordDialogHandsWhatWasTypedToItsActivityOnOkOnly()
        {
            OnUiThread(() =>
            {
                Screen.AppAssembly = typeof(PasswordInputDialog).Assembly;
                // Screen.Application is static and outlives a test, so only the first test in the
                // collection starts one.
                if (Screen.Application == null) Screen.StartApplication(typeof(Application));
                Screen.StartActivity(typeof(PasswordActivity));
                // The launch is queued, so CurrentActivity is read only after pumping.
                Pump();
                var activity = Assert.IsType<PasswordActivity>(Screen.CurrentActivity);

                // Each call shows a new dialog fragment; Last() takes the newest dialog Screen
                // lists, which is the one just shown.
                Dialog Open()
                {
                    PasswordInputDialog.NewInstance(activity, "Password").Show(activity.SupportFragmentManager, "password");
                    Pump();
                    return Assert.IsAssignableFrom<Dialog>(Screen.Dialogs.Last());
                }

                var dialog = Open();
                // The always-true predicate takes the first EditText in Find's depth-first walk of
                // the dialog.
                Find<EditText>(dialog.Window.DecorView, v => true).Text = "secret";
                Assert.True(Find<Button>(dialog.Window.DecorView, b => b.Text == "Ok").PerformClick());
                Pump();
                // After Ok the activity has received exactly one value, and the dialog is no
                // longer listed.
                Assert.Equal(new[] { "secret" }, activity.Submitted);
                Assert.DoesNotContain(dialog, Screen.Dialogs);

                // Second round: Cancel must close the dialog without handing on "other", so
                // Submitted still holds only the "secret" from the first round.
                dialog = Open();
                Find<EditText>(dialog.Window.DecorView, v => true).Text = "other";
                Assert.True(Find<Button>(dialog.Window.DecorView, b => b.Text == "Cancel").PerformClick());
                Pump();
                Assert.Equal(new[] { "secret" }, activity.Submitted);
                Assert.DoesNotContain(dialog, Screen.Dialogs);
                activity.Finish();
                Pump();
            });
        }

        /// <summary>
        /// Records each (jobChargeId, quantity) pair the charge editor reports through its context
        /// interface.
        /// </summary>
        public class ChargeActivity : AppCompatActivity, SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog.ChargeEditorDialog.IEditJobChargeContext
        {
            public List<(int, decimal?)> Updated { get; } = new List<(int, decimal?)>();
            public void UpdateJobCharge(int jobChargeId, decimal? quantity) => Updated.Add((jobChargeId, quantity));
        }

        [Fact]
        public void ChargeEditorKeepsAFractionalQuantityOnACommaDecimalDevice()
        {
            OnUiThread(() =>
            {
                // The culture is set on the thread OnUiThread creates, which ends with the test,
                // so it needs no reset. de-DE uses a comma as decimal separator, so 1.5 is written
                // "1,5" in this culture.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
                Screen.AppAssembly = typeof(PasswordInputDialog).Assembly;
                if (Screen.Application == null) Screen.StartApplication(typeof(Application));
                Screen.StartActivity(typeof(ChargeActivity));
                Pump();
                var activity = Assert.IsType<ChargeActivity>(Screen.CurrentActivity);

                // ActualQuantity 1.5 differs from ExpectedQuantity 1, and nothing is typed, so the
                // OK click must report 1.5 unchanged, not 1 and not a value lost in the comma
                // culture.
                var charge = new SYNOLIO.Mobile.GarvoTra.Entity.JobChargeEntity { JobChargeId = 7, Name = "Extra bag", ExpectedQuantity = 1m, ActualQuantity = 1.5m };
                SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog.ChargeEditorDialog.NewInstance(activity, charge).Show(activity.SupportFragmentManager, "charge");
                Pump();
                var dialog = Assert.IsAssignableFrom<Dialog>(Screen.Dialogs.Last());
                // The match is exact text, "OK" here against "Ok" in the password dialog.
                Assert.True(Find<Button>(dialog.Window.DecorView, b => b.Text == "OK").PerformClick());
                Pump();
                Assert.Equal(new[] { (7, (decimal?)1.5m) }, activity.Updated);
                activity.Finish();
                Pump();
            });
        }

        // Back on a yes/no question answers no, so the code awaiting the answer goes on.
        [Fact]
        public void ConfirmDialogClosedWithBackAnswersNo()
        {
            OnUiThread(() =>
            {
                Screen.AppAssembly = typeof(PasswordInputDialog).Assembly;
                if (Screen.Application == null) Screen.StartApplication(typeof(Application));
                Screen.StartActivity(typeof(PasswordActivity));
                Pump();
                var activity = Assert.IsType<PasswordActivity>(Screen.CurrentActivity);

                // The answer comes back as a task that completes when the dialog is answered or
                // closed.
                var answer = SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog.DialogExtensions.ShowConfirmDialog(activity, "Delete the photo?");
                Pump();
                // Back dismisses the top dialog without pressing either button.
                Screen.Back();
                Pump();
                Assert.True(answer.IsCompleted, "the answer is still pending after Back");
                // Result is read only after IsCompleted is asserted. On an unfinished task it
                // would block this UI thread, and no Pump could then run to finish it.
                Assert.False(answer.Result);
                activity.Finish();
                Pump();
            });
        }

        /// <summary>
        /// Needs no callback interface: the part editor reports through its Saved event, which the
        /// test subscribes to directly.
        /// </summary>
        public class PartActivity : AppCompatActivity { }

        [Fact]
        public void PartEditorReportsTheEditedPartAndItsQuantity()
        {
            OnUiThread(() =>
            {
                Screen.AppAssembly = typeof(PasswordInputDialog).Assembly;
                if (Screen.Application == null) Screen.StartApplication(typeof(Application));
                Screen.StartActivity(typeof(PartActivity));
                Pump();
                var activity = Assert.IsType<PartActivity>(Screen.CurrentActivity);

                var part = new SYNOLIO.Mobile.GarvoTra.Entity.ContainerJobDetailEntity { JobDetailId = 42, ContainerTypeDescription = "1100L bin", PlannedQuantity = 2, Quantity = 2 };
                var saved = new List<(double, double)>();
                var editor = SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog.PartEditorDialog.NewInstance(activity, part);
                // ContainerJobDetailId and Quantity are collected as doubles, so 42 and 3 are
                // compared as 42d and 3d.
                editor.Saved += (s, e) => saved.Add((e.ContainerJobDetailId, e.Quantity));
                editor.Show(activity.SupportFragmentManager, "part");
                Pump();
                // Taken as an AlertDialog so the OK button is found by its Positive role rather
                // than by its text.
                var dialog = Assert.IsAssignableFrom<Android.App.AlertDialog>(Screen.Dialogs.Last());
                Find<EditText>(dialog.Window.DecorView, v => true).Text = "3";
                Assert.True(dialog.GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick());
                Pump();
                Assert.Equal(new[] { (42d, 3d) }, saved);
                activity.Finish();
                Pump();
            });
        }

        // A pager with an ordinary adapter under a wizard tab strip changes page as the pager alone does.
        [Fact]
        public void WizardTabStripLetsAPagerWithAnOrdinaryAdapterChangePage()
        {
            OnUiThread(() =>
            {
                Screen.AppAssembly = typeof(PasswordInputDialog).Assembly;
                if (Screen.Application == null) Screen.StartApplication(typeof(Application));
                Screen.StartActivity(typeof(PartActivity));
                Pump();
                var activity = Screen.CurrentActivity;
                var pager = new WizardPager(activity);
                // The tab strip becomes a child of the pager before the adapter is set.
                pager.AddView(new WizardPagerTabStrip(activity));
                activity.SetContentView(pager);
                pager.Adapter = new TwoPages();
                // With smoothScroll false the page changes at once, so CurrentItem is read without
                // a Pump.
                pager.SetCurrentItem(1, false);
                Assert.Equal(1, pager.CurrentItem);
                activity.Finish();
                Pump();
            });
        }

        // A site audit item row the user checked keeps its check when its view is bound to it again; the view reused for
        // another row brings no check there.
        [Fact]
        public void SiteOrderItemRowKeepsItsCheckWhenItsViewIsBoundAgainOrReused()
        {
            // Runs on the test thread with no Pump, as it only calls GetView and reads the
            // returned views.
            Screen.AppAssembly = typeof(CustomerSiteAuditSiteOrderItemsSearchResultListAdapter).Assembly;
            var adapter = new CustomerSiteAuditSiteOrderItemsSearchResultListAdapter(new Activity(), new List<SiteOrderItemAuditEntity> { new SiteOrderItemAuditEntity(), new SiteOrderItemAuditEntity() });
            // A null convertView makes the adapter create a new row view.
            var row = (CheckableLinearLayout)adapter.GetView(0, null, null);
            row.Checked = true;
            // The same view is passed back as convertView each time. Position 0 keeps its check,
            // position 1 gets none in that view, and going back to position 0 restores the check,
            // so the check must be kept per row rather than only in the view.
            Assert.True(((CheckableLinearLayout)adapter.GetView(0, row, null)).Checked);
            Assert.False(((CheckableLinearLayout)adapter.GetView(1, row, null)).Checked);
            Assert.True(((CheckableLinearLayout)adapter.GetView(0, row, null)).Checked);
        }

        /// <summary>
        /// Minimal two-page adapter: each page is an empty View added to the container, and the
        /// page object is the view itself, so IsViewFromObject compares identity.
        /// </summary>
        private class TwoPages : AndroidX.ViewPager.Widget.PagerAdapter
        {
            public override int Count => 2;
            public override bool IsViewFromObject(View view, Java.Lang.Object page) => view == page;
            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                var page = new View(container.Context);
                container.AddView(page);
                return page;
            }
            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object page) => container.RemoveView((View)page);
        }

        /// <summary>
        /// Called after every step that queues UI work, with the two fixed durations given to
        /// UiLoop.Pump.
        /// </summary>
        private static void Pump() => UiLoop.Pump(TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(50));

        /// <summary>
        /// Depth-first, parent before children. A view of type T that matches is returned itself;
        /// otherwise the first match among a group's children in index order is returned; otherwise
        /// null. A leaf that does not match gives null.
        /// </summary>
        private static T Find<T>(View view, Func<T, bool> match) where T : View =>
            view is T found && match(found) ? found
            : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(i => Find(group.GetChildAt(i), match)).FirstOrDefault(v => v != null)
            : null;

        // The stand-in's UI thread, on a thread of its own so that the test runner's thread keeps its context.
        private static void OnUiThread(Action body)
        {
            // An exception on another thread would not fail the test, so it is kept here. After
            // Join it is rethrown through ExceptionDispatchInfo, which keeps its original stack
            // trace.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                // Attach runs on the new thread before any Screen or Pump call in the body.
                UiLoop.Attach();
                try { body(); } catch (Exception e) { failure = e; }
            });
            thread.Start();
            thread.Join();
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }
}
