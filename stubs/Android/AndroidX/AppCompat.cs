// Stand-in of Xamarin.AndroidX.AppCompat (AndroidX.AppCompat.App): AppCompatActivity with its support action bar and tabs, and AlertDialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        private ActionBar supportActionBar;

        public AppCompatActivity() { }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => supportActionBar ??= new ActionBar(this);

        public virtual bool OnSupportNavigateUp() => false;
    }

    // The bar keeps its tabs; selecting one runs its listener with a fragment transaction that is
    // committed afterwards, as the platform does.
    public class ActionBar : Java.Lang.Object
    {
        public const int NavigationModeStandard = 0;
        public const int NavigationModeList = 1;
        public const int NavigationModeTabs = 2;

        private readonly AppCompatActivity activity;
        private readonly List<Tab> tabs = new List<Tab>();

        internal ActionBar(AppCompatActivity activity) { this.activity = activity; }

        public int NavigationMode { get; set; }

        public bool IsShowing { get; private set; } = true;

        public bool DisplayHomeAsUpEnabled { get; private set; }

        public Tab SelectedTab { get; private set; }

        public int TabCount => tabs.Count;

        public Tab GetTabAt(int index) => tabs[index];

        /// <summary>
        /// Hide and Show only set IsShowing in this stub; AppCompat also hides or shows the bar on
        /// screen.
        /// </summary>
        public void Hide() => IsShowing = false;

        public void Show() => IsShowing = true;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;

        /// <summary>
        /// Both SetHomeAsUpIndicator overloads do nothing in this stub, unlike AppCompat, which
        /// replaces the drawable shown for the up button.
        /// </summary>
        public void SetHomeAsUpIndicator(int resId) { }

        public void SetHomeAsUpIndicator(Drawable indicator) { }

        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);

        public void AddTab(Tab tab, bool setSelected) => AddTab(tab, tabs.Count, setSelected);

        public void AddTab(Tab tab, int position) => AddTab(tab, position, tabs.Count == 0);

        public void AddTab(Tab tab, int position, bool setSelected)
        {
            tabs.Insert(position, tab);
            if (setSelected)
            {
                SelectTab(tab);
            }
        }

        public void RemoveTab(Tab tab)
        {
            int index = tabs.IndexOf(tab);
            if (index < 0)
            {
                return;
            }

            tabs.RemoveAt(index);
            if (SelectedTab == tab)
            {
                SelectedTab = null;
                SelectTab(tabs.Count == 0 ? null : tabs[Math.Max(0, index - 1)]);
            }
        }

        public void RemoveAllTabs()
        {
            tabs.Clear();
            SelectedTab = null;
        }

        public void SelectTab(Tab tab)
        {
            var transaction = activity.SupportFragmentManager.BeginTransaction().DisallowAddToBackStack();
            if (SelectedTab == tab)
            {
                tab?.Listener?.OnTabReselected(tab, transaction);
            }
            else
            {
                var previous = SelectedTab;
                SelectedTab = tab;
                if (previous != null)
                {
                    previous.Listener?.OnTabUnselected(previous, transaction);
                }

                tab?.Listener?.OnTabSelected(tab, transaction);
            }

            if (!transaction.IsEmpty)
            {
                transaction.Commit();
            }
        }

        public interface ITabListener
        {
            void OnTabReselected(Tab tab, FragmentTransaction ft);

            void OnTabSelected(Tab tab, FragmentTransaction ft);

            void OnTabUnselected(Tab tab, FragmentTransaction ft);
        }

        public class Tab : Java.Lang.Object
        {
            private readonly ActionBar bar;

            internal Tab(ActionBar bar) { this.bar = bar; }

            public string Text { get; set; }

            public string ContentDescription { get; set; }

            public int IconResourceId { get; private set; }

            public Java.Lang.Object Tag { get; set; }

            public int Position => bar.tabs.IndexOf(this);

            internal ITabListener Listener { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetText(int resId) => SetText(bar.activity.Resources.GetString(resId));

            public Tab SetIcon(int resId)
            {
                IconResourceId = resId;
                return this;
            }

            public Tab SetContentDescription(string contentDesc)
            {
                ContentDescription = contentDesc;
                return this;
            }

            public Tab SetTabListener(ITabListener listener)
            {
                Listener = listener;
                return this;
            }

            public Tab SetTag(Java.Lang.Object tag)
            {
                Tag = tag;
                return this;
            }

            public void Select() => bar.SelectTab(this);
        }
    }

    // Shown like the platform alert dialog, whose buttons and message it shares.
    public class AlertDialog : global::Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public new class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly int theme;
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                this.context = context;
                theme = themeResId;
            }

            public Context Context => context;

            public Builder SetTitle(string title) => With(d => d.SetTitle(title));

            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));

            public Builder SetMessage(string message) => With(d => d.SetMessage(message));

            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));

            public Builder SetIcon(int iconId) => With(d => d.SetIcon(iconId));

            public Builder SetView(global::Android.Views.View view) => With(d => d.SetView(view));

            public Builder SetCancelable(bool cancelable) => With(d => d.SetCancelable(cancelable));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Positive, text, handler));

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Negative, text, handler));

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(context.GetString(textId), handler);

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context, theme);
                steps.ForEach(step => step(dialog));
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder With(Action<AlertDialog> step)
            {
                steps.Add(step);
                return this;
            }
        }
    }
}
