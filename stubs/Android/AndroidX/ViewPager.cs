// Stand-in of Xamarin.AndroidX.ViewPager: a pager that asks its adapter for the current page and its neighbours and shows the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public class PageSelectedEventArgs : EventArgs
    {
        public PageSelectedEventArgs(int position) { Position = position; }

        public int Position { get; }
    }

    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();
        private PagerAdapter adapter;
        private int currentItem;

        public ViewPager(Context context) : base(context) { }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class PageSelectedEventArgs : global::AndroidX.ViewPager.Widget.PageSelectedEventArgs
        {
            public PageSelectedEventArgs(int position) : base(position) { }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>
        /// Any value is accepted here, including 0 or negatives, whereas AndroidX raises values
        /// below 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public virtual PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.DataSetChanged -= OnDataSetChanged;
                    adapter.StartUpdate(this);
                    foreach (var item in items.ToList())
                    {
                        adapter.DestroyItem(this, item.Key, item.Value);
                    }

                    adapter.FinishUpdate(this);
                    items.Clear();
                }

                adapter = value;
                currentItem = 0;
                if (adapter != null)
                {
                    adapter.DataSetChanged += OnDataSetChanged;
                    Populate();
                }
            }
        }

        public int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored and the page switches at once, whereas AndroidX animates the
        /// change when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
            {
                return;
            }

            item = Math.Clamp(item, 0, adapter.Count - 1);
            bool changed = item != currentItem;
            currentItem = item;
            Populate();
            if (changed)
            {
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        public override void AddView(View child, int index, LayoutParams @params)
        {
            base.AddView(child, index, @params);
            ShowCurrentPage();
        }

        /// <summary>
        /// Only pages reporting PositionNone are destroyed, and the others keep their old key even
        /// if they report a new position, whereas AndroidX moves such pages to the position they
        /// report.
        /// </summary>
        private void OnDataSetChanged()
        {
            foreach (var item in items.ToList())
            {
                if (adapter.GetItemPosition(item.Value) == PagerAdapter.PositionNone)
                {
                    adapter.StartUpdate(this);
                    adapter.DestroyItem(this, item.Key, item.Value);
                    adapter.FinishUpdate(this);
                    items.Remove(item.Key);
                }
            }

            currentItem = Math.Max(0, Math.Min(currentItem, adapter.Count - 1));
            Populate();
        }

        // Keeps the current page and its neighbours instantiated, as the platform pager does.
        private void Populate()
        {
            int count = adapter.Count;
            adapter.StartUpdate(this);
            foreach (var item in items.ToList())
            {
                if (item.Key >= count || Math.Abs(item.Key - currentItem) > OffscreenPageLimit)
                {
                    adapter.DestroyItem(this, item.Key, item.Value);
                    items.Remove(item.Key);
                }
            }

            for (int position = Math.Max(0, currentItem - OffscreenPageLimit); position < count && position <= currentItem + OffscreenPageLimit; position++)
            {
                if (!items.ContainsKey(position))
                {
                    items[position] = adapter.InstantiateItem(this, position);
                }
            }

            if (items.TryGetValue(currentItem, out var primary))
            {
                adapter.SetPrimaryItem(this, currentItem, primary);
            }

            adapter.FinishUpdate(this);
            ShowCurrentPage();
        }

        // Only the current page is on screen; neighbour pages stay out of sight.
        private void ShowCurrentPage()
        {
            if (adapter == null)
            {
                return;
            }

            items.TryGetValue(currentItem, out var primary);
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child is PagerTitleStrip)
                {
                    continue;
                }

                // Neighbour pages are set to Gone here, whereas AndroidX keeps them visible and
                // lays them out beside the current page, off screen.
                child.Visibility = primary != null && adapter.IsViewFromObject(child, primary) ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        protected PagerAdapter() { }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method destroyItem was not overridden");

        public virtual void StartUpdate(ViewGroup container) { }

        public virtual void FinishUpdate(ViewGroup container) { }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    [Register("androidx/viewpager/widget/PagerTitleStrip")]
    public class PagerTitleStrip : ViewGroup
    {
        public PagerTitleStrip(Context context) : base(context) { }

        public PagerTitleStrip(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected PagerTitleStrip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("androidx/viewpager/widget/PagerTabStrip")]
    public class PagerTabStrip : PagerTitleStrip
    {
        public PagerTabStrip(Context context) : base(context) { }

        public PagerTabStrip(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected PagerTabStrip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
