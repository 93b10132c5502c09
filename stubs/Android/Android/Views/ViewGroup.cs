// Stand-in of Mono.Android (.NET for Android): Android.Views.ViewGroup.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android's ViewGroup as a plain list of child views. Adding a child sets its parent,
    /// applies any layout params it is given, and reports it attached. Removing a child clears its
    /// parent and reports it detached. Focus and id lookups walk the children in order. Nothing
    /// here measures, lays out or draws.
    /// </summary>
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null) child.LayoutParameters = @params;
            child.Parent = this;
            // An index past the end is appended here, while Android throws
            // IndexOutOfBoundsException. A child whose params are null keeps null, while Android
            // puts default params on it.
            if (index < 0 || index > children.Count) children.Add(child);
            else children.Insert(index, child);
            // The child is reported attached even when this group is not in a window, while
            // Android waits until the parent is attached.
            child.DispatchAttached(true);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
                view.DispatchAttached(false);
            }
        }

        public void RemoveViewAt(int index) => RemoveView(children[index]);

        public void RemoveViews(int start, int count)
        {
            for (int i = 0; i < count && start < children.Count; i++) RemoveView(children[start]);
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToArray()) RemoveView(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        public override View FindFocus()
        {
            if (base.FindFocus() != null) return this;
            foreach (var child in children)
            {
                var found = child.FindFocus();
                if (found != null) return found;
            }
            return null;
        }

        public override void ClearFocus()
        {
            base.ClearFocus();
            foreach (var child in children) child.ClearFocus();
        }

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            foreach (var child in children.ToArray()) child.DispatchAttached(attached);
        }

        public void RequestChildFocus(View child, View focused) => focused?.RequestFocus();

        IViewParent IViewParent.Parent => Parent;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            /// <summary>
            /// The attributes are ignored and both sizes are WrapContent. Android reads
            /// layout_width and layout_height from the attributes.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : this(WrapContent, WrapContent) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Only this overload exists, so passing a MarginLayoutParams copies its size but not
            /// its margins. Android has a separate overload that copies the margins too.
            /// </summary>
            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
