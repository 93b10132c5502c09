// Stand-in of Mono.Android (.NET for Android): Android.Widget adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        bool HasStableIds { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        /// <summary>
        /// Null and duplicate observers are accepted here, and removing an observer that was never
        /// registered does nothing; the real DataSetObservable throws in each of these cases.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Remove(observer); }

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] current;
            lock (observers) current = observers.ToArray();
            // Observers are called in the order they were registered; the real DataSetObservable
            // calls them from the last registered to the first.
            foreach (var observer in current) observer.OnChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => JavaWrap(this[position]);

        internal static Java.Lang.Object JavaWrap(object value) => value as Java.Lang.Object ?? (value == null ? null : new Java.Lang.Boxed(value));
    }

    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context context;
        private readonly int resource;
        private readonly int textViewResourceId;
        private int dropDownResource;
        internal readonly List<object> items;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects.Cast<object>().ToList()) { }
        protected ArrayAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { items = new List<object>(); }

        internal ArrayAdapter(Context context, int resource, int textViewResourceId, List<object> items)
        {
            this.context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            dropDownResource = resource;
            this.items = items;
        }

        public Context Context => context;
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => BaseAdapter<object>.JavaWrap(items[position]);
        public override long GetItemId(int position) => position;

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, 0, context.Resources.GetStringArray(textArrayResId).Cast<object>().ToList());

        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, resource);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, dropDownResource);

        private View CreateView(int position, View convertView, ViewGroup parent, int layout)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
            var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            // The real ArrayAdapter throws IllegalStateException with this text only when the cast
            // fails, and a RuntimeException naming the ID when FindViewById finds nothing.
            if (text == null) throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            // A null item shows as empty text here; the real adapter calls toString on it and so
            // throws.
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource, 0, new List<object>()) { }
        protected ArrayAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }

        public new T GetItem(int position) => (T)items[position];
        public int GetPosition(T item) => items.IndexOf(item);

        public void Add(T item) { items.Add(item); NotifyDataSetChanged(); }
        public void Insert(T item, int index) { items.Insert(index, item); NotifyDataSetChanged(); }
        public void Remove(T item) { items.Remove(item); NotifyDataSetChanged(); }
        public void Clear() { items.Clear(); NotifyDataSetChanged(); }
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        bool HasStableIds { get; }
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToArray()) observer.OnChanged();
        }
    }

    // What ListView.Adapter returns once header or footer views are added.
    public class HeaderViewListAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly IList<View> headers;
        private readonly IList<View> footers;

        public HeaderViewListAdapter(IList<View> headerViewInfos, IList<View> footerViewInfos, IListAdapter adapter)
        {
            headers = headerViewInfos;
            footers = footerViewInfos;
            WrappedAdapter = adapter;
        }

        public IListAdapter WrappedAdapter { get; }
        private int Inner => WrappedAdapter?.Count ?? 0;

        public int Count => headers.Count + Inner + footers.Count;
        public bool HasStableIds => WrappedAdapter?.HasStableIds ?? false;

        public Java.Lang.Object GetItem(int position)
        {
            var p = position - headers.Count;
            // Header and footer positions give null here; the real HeaderViewListAdapter returns
            // the data object stored with that header or footer.
            return p >= 0 && p < Inner ? WrappedAdapter.GetItem(p) : null;
        }

        public long GetItemId(int position)
        {
            var p = position - headers.Count;
            return p >= 0 && p < Inner ? WrappedAdapter.GetItemId(p) : -1;
        }

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < headers.Count) return headers[position];
            var p = position - headers.Count;
            return p < Inner ? WrappedAdapter.GetView(p, convertView, parent) : footers[p - Inner];
        }

        public bool IsEnabled(int position)
        {
            var p = position - headers.Count;
            // Header and footer rows are never enabled here; the real adapter returns the
            // isSelectable flag stored with each one.
            return p >= 0 && p < Inner && WrappedAdapter.IsEnabled(p);
        }

        public void RegisterDataSetObserver(DataSetObserver observer) => WrappedAdapter?.RegisterDataSetObserver(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => WrappedAdapter?.UnregisterDataSetObserver(observer);
    }
}
