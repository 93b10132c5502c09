// Stand-in of Xamarin.AndroidX.Fragment: fragments, their manager and transactions, run on the UI loop with their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, AndroidX.Lifecycle.ILifecycleOwner
    {
        internal const int Initial = 0, Attached = 1, Created = 2, ViewCreated = 3, Started = 4, Resumed = 5;

        internal int state;
        internal FragmentManager manager;
        internal bool detached;
        internal bool hidden;
        internal ViewGroup layoutParent;
        private FragmentManager childManager;

        public Fragment() { }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Bundle Arguments { get; set; }

        public FragmentActivity Activity => manager?.Activity;

        public Context Context => Activity;

        public View View { get; internal set; }

        /// <summary>
        /// A fragment that is not attached gets Resources.Instance in this stub; AndroidX throws
        /// IllegalStateException here because it needs an attached context.
        /// </summary>
        public Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.Instance;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);

        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public Fragment ParentFragment => manager?.Parent;

        public FragmentManager FragmentManager => manager;

        public FragmentManager ParentFragmentManager => manager;

        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(null, this) { State = state };

        public bool IsAdded => manager != null && !IsRemoving;

        public bool IsRemoving { get; internal set; }

        public bool IsDetached => detached;

        public bool IsHidden => hidden;

        public bool IsResumed => state == Resumed;

        public bool IsVisible => IsAdded && !hidden && View != null && View.Visibility == ViewStates.Visible;

        public bool RetainInstance { get; set; }

        public bool HasOptionsMenu { get; private set; }

        /// <summary>
        /// Only the flag is stored in this stub; AndroidX also asks the host to rebuild its options
        /// menu when the fragment is added and not hidden.
        /// </summary>
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Context context) { }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnStop() { }

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual void OnHiddenChanged(bool hidden) { }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // The highest state the fragment may reach now: its manager's, less while detached or
        // while the container it goes into is not there yet.
        internal int MaxState()
        {
            if (manager == null || IsRemoving)
            {
                return Initial;
            }

            int max = manager.State;
            if (detached)
            {
                max = Math.Min(max, Created);
            }

            if (max >= ViewCreated && View == null && !CanCreateView())
            {
                max = Created;
            }

            // A fragment written in a layout has its view as soon as the layout is inflated.
            if (layoutParent != null && max >= Created)
            {
                max = Math.Max(max, ViewCreated);
            }

            return max;
        }

        internal virtual bool CanCreateView() => Id == 0 || layoutParent != null || manager.FindContainer(Id) != null;

        internal void MoveToState(int target)
        {
            while (state < target)
            {
                switch (state)
                {
                    case Initial:
                        OnAttach(Activity);
                        state = Attached;
                        break;
                    case Attached:
                        // OnCreate, and later OnCreateView, OnViewCreated and OnActivityCreated,
                        // always get a null bundle in this stub, unlike AndroidX, which passes the
                        // state saved before the fragment was re-created.
                        OnCreate(null);
                        state = Created;
                        childManager?.Dispatch(Created);
                        break;
                    case Created:
                        CreateView();
                        state = ViewCreated;
                        childManager?.Dispatch(ViewCreated);
                        break;
                    case ViewCreated:
                        OnStart();
                        StartView();
                        state = Started;
                        childManager?.Dispatch(Started);
                        break;
                    default:
                        OnResume();
                        state = Resumed;
                        childManager?.Dispatch(Resumed);
                        break;
                }
            }

            while (state > target)
            {
                switch (state)
                {
                    case Resumed:
                        childManager?.Dispatch(Started);
                        OnPause();
                        state = Started;
                        break;
                    case Started:
                        childManager?.Dispatch(ViewCreated);
                        StopView();
                        OnStop();
                        state = ViewCreated;
                        break;
                    case ViewCreated:
                        childManager?.Dispatch(Created);
                        OnDestroyView();
                        DestroyView();
                        state = Created;
                        break;
                    case Created:
                        childManager?.Dispatch(Attached);
                        OnDestroy();
                        state = Attached;
                        break;
                    default:
                        OnDetach();
                        state = Initial;
                        break;
                }
            }
        }

        // Creates the view and puts it into the container view the fragment was added to.
        internal virtual void CreateView()
        {
            var container = layoutParent ?? (Id == 0 ? null : manager.FindContainer(Id));
            View = OnCreateView(LayoutInflater, container, null);
            if (View != null)
            {
                if (container != null && View.Parent == null && layoutParent == null)
                {
                    container.AddView(View);
                }

                if (hidden)
                {
                    View.Visibility = ViewStates.Gone;
                }

                OnViewCreated(View, null);
            }

            OnActivityCreated(null);
        }

        internal virtual void StartView() { }

        internal virtual void StopView() { }

        internal virtual void DestroyView()
        {
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }

        internal void SaveState(Bundle outState)
        {
            OnSaveInstanceState(outState);
            childManager?.SaveState(outState);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity host;
        private readonly List<Fragment> fragments = new List<Fragment>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private bool executing;

        internal FragmentManager(FragmentActivity host, Fragment parent)
        {
            this.host = host;
            Parent = parent;
        }

        internal Fragment Parent { get; }

        internal FragmentActivity Activity => host ?? Parent?.Activity;

        internal int State { get; set; }

        public IList<Fragment> Fragments => fragments.Where(f => !f.detached).ToList();

        public int BackStackEntryCount => backStack.Count;

        public event EventHandler BackStackChanged;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id && !f.detached) ?? fragments.LastOrDefault(f => f.Id == id);

        public Fragment FindFragmentByTag(string tag) => tag == null ? null : fragments.LastOrDefault(f => f.Tag == tag);

        public bool ExecutePendingTransactions()
        {
            if (executing)
            {
                return false;
            }

            bool any = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var transaction = pending[0];
                    pending.RemoveAt(0);
                    transaction.Run(false);
                    any = true;
                }
            }
            finally
            {
                executing = false;
            }

            return any;
        }

        public void PopBackStack() => UiLoop.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0)
            {
                return false;
            }

            var transaction = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            transaction.Run(true);
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            UiLoop.Post(() => ExecutePendingTransactions());
        }

        internal void PushBackStack(FragmentTransaction transaction)
        {
            backStack.Add(transaction);
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        internal ViewGroup FindContainer(int id)
        {
            if (Parent != null)
            {
                return Parent.View?.FindViewById(id) as ViewGroup;
            }

            return host?.FindViewById(id) as ViewGroup;
        }

        internal void AddFragment(Fragment fragment)
        {
            fragment.manager = this;
            fragment.IsRemoving = false;
            if (!fragments.Contains(fragment))
            {
                fragments.Add(fragment);
            }

            fragment.MoveToState(fragment.MaxState());
        }

        internal void RemoveFragment(Fragment fragment)
        {
            fragment.IsRemoving = true;
            fragment.MoveToState(Fragment.Initial);
            fragments.Remove(fragment);
            fragment.manager = null;
            fragment.IsRemoving = false;
            fragment.detached = false;
        }

        internal void Update(Fragment fragment) => fragment.MoveToState(fragment.MaxState());

        internal IEnumerable<Fragment> InContainer(int id) => fragments.Where(f => f.Id == id).ToList();

        // Moves the manager and every fragment in it to the host's state.
        internal void Dispatch(int newState)
        {
            State = newState;
            foreach (var fragment in fragments.ToList())
            {
                fragment.MoveToState(fragment.MaxState());
            }
        }

        internal void SaveState(Bundle outState)
        {
            foreach (var fragment in fragments.ToList())
            {
                // Each fragment saves into a fresh Bundle that is then dropped, so nothing reaches
                // outState in this stub; AndroidX stores the fragments' states in the activity's
                // saved state and restores them later.
                fragment.SaveState(new Bundle());
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private enum Op
        {
            Add,
            Replace,
            Remove,
            Detach,
            Attach,
            Hide,
            Show,
        }

        private readonly FragmentManager manager;
        private readonly List<(Op op, Fragment fragment, int containerId, string tag)> ops = new List<(Op, Fragment, int, string)>();
        private readonly List<Fragment> replaced = new List<Fragment>();
        private bool addToBackStack;
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public bool IsEmpty => ops.Count == 0;

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(Op.Add, fragment, containerViewId, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(Op.Replace, fragment, containerViewId, tag);

        public FragmentTransaction Remove(Fragment fragment) => With(Op.Remove, fragment, 0, null);

        public FragmentTransaction Detach(Fragment fragment) => With(Op.Detach, fragment, 0, null);

        public FragmentTransaction Attach(Fragment fragment) => With(Op.Attach, fragment, 0, null);

        public FragmentTransaction Hide(Fragment fragment) => With(Op.Hide, fragment, 0, null);

        public FragmentTransaction Show(Fragment fragment) => With(Op.Show, fragment, 0, null);

        /// <summary>
        /// The name is ignored in this stub; AndroidX keeps it on the back stack entry, where
        /// PopBackStack with a name and BackStackEntry.Name can use it.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            return this;
        }

        public FragmentTransaction DisallowAddToBackStack()
        {
            addToBackStack = false;
            return this;
        }

        /// <summary>
        /// The animation, transition and reordering settings are ignored in this stub; AndroidX
        /// plays the animations and may reorder or merge operations when reordering is allowed.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetTransition(int transit) => this;

        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        /// <summary>
        /// Commit and CommitAllowingStateLoss behave the same in this stub; AndroidX's Commit
        /// throws IllegalStateException after the host has saved its state.
        /// </summary>
        public int Commit() => Enqueue();

        public int CommitAllowingStateLoss() => Enqueue();

        /// <summary>
        /// This stub runs the transaction even when AddToBackStack was called and then pushes it;
        /// AndroidX's CommitNow throws IllegalStateException for a transaction marked for the back
        /// stack.
        /// </summary>
        public void CommitNow()
        {
            Check();
            Run(false);
        }

        public void CommitNowAllowingStateLoss() => CommitNow();

        private FragmentTransaction With(Op op, Fragment fragment, int containerId, string tag)
        {
            ops.Add((op, fragment, containerId, tag));
            return this;
        }

        private int Enqueue()
        {
            Check();
            manager.Enqueue(this);
            return addToBackStack ? manager.BackStackEntryCount : -1;
        }

        private void Check()
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }

            committed = true;
        }

        // Runs the operations, or undoes them in reverse order when the back stack is popped.
        internal void Run(bool undo)
        {
            var steps = undo ? Enumerable.Reverse(ops).ToList() : ops;
            foreach (var (op, fragment, containerId, tag) in steps)
            {
                switch (op)
                {
                    case Op.Add when !undo:
                        fragment.Id = containerId;
                        fragment.Tag = tag ?? fragment.Tag;
                        manager.AddFragment(fragment);
                        break;
                    case Op.Replace when !undo:
                        foreach (var old in manager.InContainer(containerId).Where(f => f != fragment))
                        {
                            replaced.Add(old);
                            manager.RemoveFragment(old);
                        }

                        fragment.Id = containerId;
                        fragment.Tag = tag ?? fragment.Tag;
                        manager.AddFragment(fragment);
                        break;
                    case Op.Add:
                        manager.RemoveFragment(fragment);
                        break;
                    case Op.Replace:
                        manager.RemoveFragment(fragment);
                        foreach (var old in replaced)
                        {
                            manager.AddFragment(old);
                        }

                        replaced.Clear();
                        break;
                    case Op.Remove when !undo:
                        manager.RemoveFragment(fragment);
                        break;
                    case Op.Remove:
                        manager.AddFragment(fragment);
                        break;
                    case Op.Detach:
                    case Op.Attach:
                        fragment.detached = (op == Op.Detach) != undo;
                        manager.Update(fragment);
                        break;
                    default:
                        bool hide = (op == Op.Hide) != undo;
                        if (fragment.hidden != hide)
                        {
                            fragment.hidden = hide;
                            if (fragment.View != null)
                            {
                                fragment.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
                            }

                            fragment.OnHiddenChanged(hide);
                        }

                        break;
                }
            }

            if (!undo && addToBackStack)
            {
                manager.PushBackStack(this);
            }
        }
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        private bool cancelable = true;
        private bool dismissing;

        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.App.Dialog Dialog { get; private set; }

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        public int Style { get; private set; }

        public bool Cancelable
        {
            get => cancelable;
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// Style is only stored in this stub, and only Theme reaches the dialog; AndroidX also
        /// applies the style to the dialog window, for example by removing the title or blocking
        /// input.
        /// </summary>
        public void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity, Theme);

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissing = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissing = false;
            return transaction.Add(this, tag).Commit();
        }

        public void ShowNow(FragmentManager manager, string tag)
        {
            dismissing = false;
            manager.BeginTransaction().Add(this, tag).CommitNow();
        }

        public virtual void Dismiss() => DismissInternal();

        public virtual void DismissAllowingStateLoss() => DismissInternal();

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissing)
            {
                DismissInternal();
            }
        }

        /// <summary>
        /// This stub always dismisses by committing a Remove, even after Show(FragmentTransaction,
        /// string) put the dialog on the back stack; AndroidX instead pops that back stack entry.
        /// </summary>
        private void DismissInternal()
        {
            if (dismissing)
            {
                return;
            }

            dismissing = true;
            Dialog?.Dismiss();
            if (manager != null)
            {
                manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
            }
        }

        internal override bool CanCreateView() => ShowsDialog || base.CanCreateView();

        // The view goes into the dialog instead of a container; the dialog shows while the
        // fragment is started.
        internal override void CreateView()
        {
            if (!ShowsDialog)
            {
                base.CreateView();
                return;
            }

            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(cancelable);
            var dialog = Dialog;
            dialog.CancelEvent += (s, e) => OnCancel(dialog);
            dialog.DismissEvent += (s, e) => OnDismiss(dialog);
            View = OnCreateView(LayoutInflater.From(Dialog.Context), null, null);
            if (View != null)
            {
                Dialog.SetContentView(View);
                OnViewCreated(View, null);
            }

            OnActivityCreated(null);
        }

        internal override void StartView()
        {
            if (Dialog != null && !dismissing)
            {
                Dialog.Show();
            }
        }

        internal override void StopView() => Dialog?.Hide();

        internal override void DestroyView()
        {
            if (Dialog != null)
            {
                dismissing = true;
                Dialog.Dismiss();
                Dialog = null;
            }

            View = null;
        }
    }

    // Makes the views of <fragment> elements in layouts: support fragments go to the activity's
    // support fragment manager, platform fragments (such as MapFragment) to its fragment manager.
    internal sealed class FragmentInflation
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private readonly Func<Context, string, Android.Util.IAttributeSet, ViewGroup, View> previous;

        private FragmentInflation(Func<Context, string, Android.Util.IAttributeSet, ViewGroup, View> previous) { this.previous = previous; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            var current = LayoutInflater.FragmentViewFactory;
            if (current?.Target is FragmentInflation)
            {
                return;
            }

            LayoutInflater.FragmentViewFactory = new FragmentInflation(current).Create;
        }

        private View Create(Context context, string className, Android.Util.IAttributeSet attrs, ViewGroup parent)
        {
            var type = FindType(className);
            var idValue = attrs.GetAttributeValue(ResourceTable.AndroidNs, "id");
            int id = idValue == null ? 0 : ResourceTable.ResolveReference(idValue);
            var tag = attrs.GetAttributeValue(ResourceTable.AndroidNs, "tag");
            View view;
            if (type != null && typeof(Fragment).IsAssignableFrom(type) && context is FragmentActivity activity)
            {
                var manager = activity.SupportFragmentManager;
                var fragment = (id != 0 ? manager.FindFragmentById(id) : null) ?? manager.FindFragmentByTag(tag) ?? (Fragment)Activator.CreateInstance(type, true);
                fragment.Id = id;
                fragment.Tag = tag;
                fragment.layoutParent = parent;
                manager.AddFragment(fragment);
                view = fragment.View;
            }
            else if (previous == null && type != null && typeof(Android.App.Fragment).IsAssignableFrom(type) && context is Android.App.Activity platformActivity)
            {
                var fragment = (Android.App.Fragment)Activator.CreateInstance(type, true);
                platformActivity.FragmentManager.Add(id, fragment, tag);
                view = fragment.View;
            }
            else
            {
                return previous != null ? previous(context, className, attrs, parent) : new Android.Widget.FrameLayout(context, attrs);
            }

            view ??= new Android.Widget.FrameLayout(context);
            if (view.Id == -1 && id != 0)
            {
                view.Id = id;
            }

            return view;
        }

        private static Type FindType(string className)
        {
            lock (types)
            {
                if (types.TryGetValue(className, out var found))
                {
                    return found;
                }

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] candidates;
                    try
                    {
                        candidates = assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        candidates = e.Types.Where(t => t != null).ToArray();
                    }

                    found ??= candidates.FirstOrDefault(t => t.FullName == className
                        || System.Reflection.CustomAttributeExtensions.GetCustomAttribute<RegisterAttribute>(t, false)?.Name.Replace('/', '.') == className);
                }

                types[className] = found;
                return found;
            }
        }
    }

    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager supportFragmentManager;

        public FragmentActivity() { }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this, null);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            FragmentInflation.Install();
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.Dispatch(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.Dispatch(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            OnResumeFragments();
        }

        protected virtual void OnResumeFragments() => SupportFragmentManager.Dispatch(Fragment.Resumed);

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.Dispatch(Fragment.Started);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.Dispatch(Fragment.ViewCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.Dispatch(Fragment.Initial);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            SupportFragmentManager.SaveState(outState);
        }

        /// <summary>
        /// This stub pops the back stack only after no enabled OnBackPressedCallback took the
        /// press; in AndroidX the fragment manager registers its own callback, so callbacks added
        /// before it give way to a non-empty back stack.
        /// </summary>
        internal override bool PopFragmentBackStack() => SupportFragmentManager.PopBackStackImmediate();
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        private readonly FragmentManager fragmentManager;
        private FragmentTransaction transaction;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }

        /// <summary>
        /// The behavior is ignored in this stub, so every page fragment can reach the resumed
        /// state; with BehaviorResumeOnlyCurrentFragment, AndroidX keeps fragments other than the
        /// current page at the started state.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { fragmentManager = fm; }

        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            transaction ??= fragmentManager.BeginTransaction();
            string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = fragmentManager.FindFragmentByTag(name);
            if (fragment != null)
            {
                transaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                transaction.Add(container.Id, fragment, name);
            }

            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            transaction ??= fragmentManager.BeginTransaction();
            transaction.Detach((Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (transaction != null)
            {
                var current = transaction;
                transaction = null;
                current.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
