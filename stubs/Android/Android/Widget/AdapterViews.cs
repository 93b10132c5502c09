// Stand-in of Mono.Android (.NET for Android): Android.Widget adapter views. Their children are the rows
// the adapter gives, rebuilt whenever the adapter reports a change.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android adapter views by building one child view for every adapter row, with no
    /// scrolling or recycling window. An adapter set through RawAdapter is observed, and each
    /// change rebuilds the rows through OnDataChanged. Selection changes are posted to UiLoop and
    /// reported by FireSelection unless the view has been detached. Click handling adds check state
    /// in AbsListView and group toggling in ExpandableListView. ListView wraps its adapter for
    /// header and footer rows, and Spinner keeps its selection inside the row count.
    /// </summary>
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public abstract class AdapterView : ViewGroup, IViewParent
    {
        private IAdapter adapter;
        private readonly Observer observer;
        private int selectedPosition = -1;

        protected AdapterView(Context context) : base(context) { observer = new Observer(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }
        protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { observer = new Observer(this); }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        internal IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                selectedPosition = -1;
                OnDataChanged();
            }
        }

        public int Count => adapter?.Count ?? 0;
        public int SelectedItemPosition => selectedPosition;
        public Java.Lang.Object SelectedItem => selectedPosition >= 0 && selectedPosition < Count ? adapter.GetItem(selectedPosition) : null;

        public Java.Lang.Object GetItemAtPosition(int position) => adapter == null || position < 0 || position >= Count ? null : adapter.GetItem(position);
        public long GetItemIdAtPosition(int position) => adapter == null || position < 0 || position >= Count ? long.MinValue : adapter.GetItemId(position);

        public virtual void SetSelection(int position)
        {
            if (position == selectedPosition) return;
            selectedPosition = position;
            UiLoop.Post(FireSelection);
        }

        // As on Android, a selection still pending when the view leaves its window (its fragment removed) is not reported.
        private bool detached;

        internal override void DispatchAttached(bool attached)
        {
            detached = !attached;
            base.DispatchAttached(attached);
        }

        internal void FireSelection()
        {
            if (detached) return;
            if (selectedPosition >= 0 && selectedPosition < Count)
            {
                // Every row is a child, so the child index equals the adapter position. On
                // Android, GetChildAt counts only from the first visible row.
                var view = GetChildAt(selectedPosition);
                OnItemSelectedListener?.OnItemSelected(this, view, selectedPosition, adapter.GetItemId(selectedPosition));
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, selectedPosition, adapter.GetItemId(selectedPosition)));
            }
            else
            {
                OnItemSelectedListener?.OnNothingSelected(this);
            }
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool handled = false;
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
            return handled;
        }

        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, args);
            return args.Handled;
        }

        // Taps the row at this position, as a finger would: a row with its own click listener (e.g. a footer) takes the tap itself.
        public bool TapRow(int position) => GetChildAt(position) is { HasOnClickListeners: true } row ? row.PerformClick() : PerformItemClick(GetChildAt(position), position, GetItemIdAtPosition(position));

        // Rebuilds the row views from the adapter, reusing the old ones as convert views.
        internal virtual void OnDataChanged()
        {
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++) old.Add(GetChildAt(i));
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++)
            {
                // The old view at the same index is offered whatever its item view type is.
                // Android offers only recycled views of the matching type.
                var convert = i < old.Count && !IsFixedRow(old[i]) ? old[i] : null;
                var row = adapter.GetView(i, convert, this);
                if (row == null) continue;
                if (row.Parent is ViewGroup parent) parent.RemoveView(row);
                AddView(row);
            }
        }

        internal virtual bool IsFixedRow(View view) => false;

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView owner;
            public Observer(AdapterView owner) { this.owner = owner; }
            public override void OnChanged() => UiLoop.Run(owner.OnDataChanged);
            public override void OnInvalidated() => UiLoop.Run(owner.OnDataChanged);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual T Adapter
        {
            get => (T)RawAdapter;
            set => RawAdapter = value;
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private readonly SparseBooleanArray checkedStates = new SparseBooleanArray();

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            switch (attrs?.GetAttributeValue(ResourceTable.AndroidNs, "choiceMode"))
            {
                case "singleChoice": ChoiceMode = ChoiceMode.Single; break;
                case "multipleChoice": ChoiceMode = ChoiceMode.Multiple; break;
            }
        }

        public ChoiceMode ChoiceMode { get; set; }
        public bool TextFilterEnabled { get; set; }

        public int CheckedItemPosition
        {
            get
            {
                if (ChoiceMode != ChoiceMode.Single) return -1;
                for (int i = 0; i < checkedStates.Size(); i++)
                    if (checkedStates.ValueAt(i)) return checkedStates.KeyAt(i);
                return -1;
            }
        }

        public SparseBooleanArray CheckedItemPositions => ChoiceMode == ChoiceMode.None ? null : checkedStates;

        public int CheckedItemCount
        {
            get
            {
                int n = 0;
                for (int i = 0; i < checkedStates.Size(); i++) if (checkedStates.ValueAt(i)) n++;
                return n;
            }
        }

        public bool IsItemChecked(int position) => checkedStates.Get(position);

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            if (ChoiceMode == ChoiceMode.Single && value) checkedStates.Clear();
            checkedStates.Put(position, value);
            if (GetChildAt(position) is ICheckable row) row.Checked = value;
        }

        public void ClearChoices() => checkedStates.Clear();
        /// <summary>
        /// These have no effect here, since nothing scrolls or filters.
        /// </summary>
        public void ClearTextFilter() { }
        public void SmoothScrollToPosition(int position) { }
        public void SmoothScrollToPositionFromTop(int position, int offset) { }
        public void SetScrollContainer(bool isScrollContainer) { }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            else if (ChoiceMode == ChoiceMode.Multiple) SetItemChecked(position, !checkedStates.Get(position));
            return base.PerformItemClick(view, position, id);
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public class ListView : AbsListView
    {
        private readonly List<View> headers = new List<View>();
        private readonly List<View> footers = new List<View>();
        private IListAdapter inner;

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ListView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public int DividerHeight { get; set; }
        public int HeaderViewsCount => headers.Count;

        public override IListAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                inner = value;
                base.Adapter = headers.Count + footers.Count > 0 ? new HeaderViewListAdapter(headers, footers, value) : value;
            }
        }

        public void AddHeaderView(View v) => AddHeaderView(v, null, true);

        /// <summary>
        /// The data and isSelectable arguments are ignored. Re-setting the adapter also resets the
        /// selection to -1 through RawAdapter.
        /// </summary>
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            headers.Add(v);
            if (inner != null) Adapter = inner;
        }

        public void AddFooterView(View v) => AddFooterView(v, null, true);

        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable)
        {
            footers.Add(v);
            if (inner != null) Adapter = inner;
        }

        internal override bool IsFixedRow(View view) => headers.Contains(view) || footers.Contains(view);

        /// <summary>
        /// Unlike Android, this leaves the selection unchanged.
        /// </summary>
        public void SetSelectionFromTop(int position, int y) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Spinner(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                if (Count > 0) SetSelection(0);
            }
        }

        public void SetSelection(int position, bool animate) => SetSelection(position);

        // As on Android, only a position >= 0 is applied.
        public override void SetSelection(int position)
        {
            if (position >= 0) base.SetSelection(position);
        }

        public void SetPopupBackgroundResource(int resId) { }

        internal override void OnDataChanged()
        {
            base.OnDataChanged();
            if (SelectedItemPosition < 0 && Count > 0) SetSelection(0);
            else if (SelectedItemPosition >= Count) base.SetSelection(Count - 1);
        }
    }

    public class ExpandableListView : ListView
    {
        private readonly HashSet<int> expanded = new HashSet<int>();
        private readonly Observer observer;
        private IExpandableListAdapter adapter;

        public ExpandableListView(Context context) : base(context) { observer = new Observer(this); }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }

        public IExpandableListAdapter ExpandableListAdapter => adapter;

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        /// <summary>
        /// This adapter is not set as the base adapter here, so Count is 0 and GetItemAtPosition
        /// gives null. On Android, the base adapter is a wrapper over the visible rows.
        /// </summary>
        public void SetAdapter(IExpandableListAdapter value)
        {
            adapter?.UnregisterDataSetObserver(observer);
            adapter = value;
            adapter?.RegisterDataSetObserver(observer);
            OnDataChanged();
        }

        public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPosition)
        {
            if (!expanded.Add(groupPosition)) return false;
            OnDataChanged();
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition)) return false;
            OnDataChanged();
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
            return true;
        }

        // Row order: each group, then its children when expanded.
        private List<(int Group, int Child)> Rows()
        {
            var rows = new List<(int, int)>();
            if (adapter == null) return rows;
            for (int g = 0; g < adapter.GroupCount; g++)
            {
                rows.Add((g, -1));
                if (expanded.Contains(g))
                    for (int c = 0; c < adapter.GetChildrenCount(g); c++) rows.Add((g, c));
            }
            return rows;
        }

        internal override void OnDataChanged()
        {
            if (adapter == null) { base.OnDataChanged(); return; }
            RemoveAllViews();
            var rows = Rows();
            for (int i = 0; i < rows.Count; i++)
            {
                var (g, c) = rows[i];
                var last = c >= 0 && c == adapter.GetChildrenCount(g) - 1;
                // No convert view is ever passed, so a new group or child view is requested for
                // every row on each rebuild.
                var view = c < 0 ? adapter.GetGroupView(g, expanded.Contains(g), null, this) : adapter.GetChildView(g, c, last, null, this);
                if (view.Parent is ViewGroup parent) parent.RemoveView(view);
                AddView(view);
            }
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (adapter == null) return base.PerformItemClick(view, position, id);
            var rows = Rows();
            var (g, c) = rows[position];
            if (c < 0)
            {
                if (expanded.Contains(g)) CollapseGroup(g);
                else ExpandGroup(g);
                return true;
            }
            var childArgs = new ChildClickEventArgs(true, this, view, g, c, adapter.GetChildId(g, c));
            ChildClick?.Invoke(this, childArgs);
            // Handled starts true, so with no ChildClick subscriber this returns true. Android
            // returns false when there is no child click listener. There is also no group click
            // event before a group toggles.
            return childArgs.Handled;
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly ExpandableListView owner;
            public Observer(ExpandableListView owner) { this.owner = owner; }
            /// <summary>
            /// Only OnChanged rebuilds here, so an invalidated adapter leaves the old rows in
            /// place.
            /// </summary>
            public override void OnChanged() => UiLoop.Run(owner.OnDataChanged);
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }
    }
}
