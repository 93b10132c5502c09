// Stand-in of Xamarin.AndroidX.RecyclerView: the list asks its adapter for every row and holds the rows' views as children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private Adapter adapter;
        private LayoutManager layoutManager;

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ItemAnimator Animator { get; private set; }

        public bool HasFixedSize { get; private set; }

        public int ScrollPosition { get; private set; }

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter value)
        {
            if (adapter != null)
            {
                adapter.Views.Remove(this);
                adapter.OnDetachedFromRecyclerView(this);
            }

            adapter = value;
            if (adapter != null)
            {
                adapter.Views.Add(this);
                adapter.OnAttachedToRecyclerView(this);
            }

            LayoutRows();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            LayoutRows();
        }

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        public void SetItemAnimator(ItemAnimator animator) => Animator = animator;

        /// <summary>
        /// The cache size is ignored here, unlike AndroidX, which keeps that many detached row
        /// views for reuse.
        /// </summary>
        public void SetItemViewCacheSize(int size) { }

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public virtual void ScrollToPosition(int position)
        {
            ScrollPosition = position;
            layoutManager?.ScrollToPosition(position);
        }

        public virtual void SmoothScrollToPosition(int position) => ScrollToPosition(position);

        public virtual void OnScrollStateChanged(int state) { }

        // Rows are laid out on the UI loop, through the layout manager as on a device.
        internal void LayoutRows() => UiLoop.Run(() => layoutManager?.OnLayoutChildren(new Recycler(this), new State(adapter?.ItemCount ?? 0)));

        /// <summary>
        /// Builds a fresh holder, binds it and adds its view for every position, with no reuse
        /// between calls, whereas AndroidX binds only the rows that fit on screen and recycles
        /// holders as they scroll out.
        /// </summary>
        internal void BuildRows()
        {
            RemoveAllViews();
            if (adapter == null)
            {
                return;
            }

            for (int position = 0; position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                holder.LayoutPosition = position;
                holder.ItemViewType = adapter.GetItemViewType(position);
                holder.ItemId = adapter.HasStableIds ? adapter.GetItemId(position) : NoId;
                adapter.OnBindViewHolder(holder, position);
                if (holder.ItemView.Parent == null)
                {
                    AddView(holder.ItemView);
                }
            }
        }

        public const long NoId = -1;

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            protected Adapter() { }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoId;

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            public void NotifyDataSetChanged() => Views.ForEach(view => view.LayoutRows());

            /// <summary>
            /// Each fine-grained notification below rebuilds the whole list through
            /// NotifyDataSetChanged, whereas AndroidX updates and animates only the affected
            /// positions.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();

            public void NotifyItemInserted(int position) => NotifyDataSetChanged();

            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();

            public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => NotifyDataSetChanged();

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }

            public int LayoutPosition { get; internal set; } = -1;

            /// <summary>
            /// All three positions equal LayoutPosition here, whereas AndroidX can report them
            /// differently while updates are pending or when adapters are concatenated.
            /// </summary>
            public int AdapterPosition => LayoutPosition;

            public int BindingAdapterPosition => LayoutPosition;

            public int AbsoluteAdapterPosition => LayoutPosition;

            public int ItemViewType { get; internal set; }

            public long ItemId { get; internal set; } = NoId;

            public bool IsRecyclable { get; private set; } = true;

            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public virtual void OnLayoutChildren(Recycler recycler, State state) => recycler.View.BuildRows();

            public virtual void ScrollToPosition(int position) { }
        }

        public sealed class Recycler : Java.Lang.Object
        {
            internal Recycler(RecyclerView view) { View = view; }

            internal RecyclerView View { get; }
        }

        public sealed class State : Java.Lang.Object
        {
            internal State(int itemCount) { ItemCount = itemCount; }

            public int ItemCount { get; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
            protected ItemAnimator() { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Orientation { get; set; } = Vertical;

        public bool ReverseLayout { get; set; }

        public int FirstVisiblePosition { get; private set; }

        /// <summary>
        /// Only records the position; no rows move and Orientation and ReverseLayout never affect
        /// BuildRows, unlike AndroidX, which lays rows out from the given position in that
        /// orientation.
        /// </summary>
        public override void ScrollToPosition(int position) => FirstVisiblePosition = position;

        public void ScrollToPositionWithOffset(int position, int offset) => FirstVisiblePosition = position;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }

        public int Orientation { get; set; }
    }
}
