/*
 * Builds a collapsible section. It reads a header title and a body layout name from XML
 * attributes, inflates a fixed header layout into itself, looks up the body layout by name,
 * inflates it and appends it. Tapping the header row toggles the body's visibility and swaps the
 * arrow icon. The constructors must run in this order: resolve the activity context, read the
 * attributes, then Init. After XML inflation finishes, the body starts hidden.
 */
namespace GarvoTra.Client.Android.CustomControl
{
    using global::Android.Content;
    using global::Android.Content.Res;
    using global::Android.OS;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using System;
    using global::Android.Graphics.Drawables;
    using SYNOLIO.Mobile.Client;
    using global::Android.App;
    using _Microsoft.Android.Resource.Designer;

    [global::Android.Runtime.RegisterAttribute("com.garvotra.widgets.ExpandableView")]
    public class ExpandableView : LinearLayout
    {
        private string headerName;
        private View body;
        /// <summary>
        /// Starts false and flips after every tap, so the first tap shows the body; it stays in
        /// step with the body hidden in OnFinishInflate.
        /// </summary>
        private bool IsExpanded { get; set; }
        private string layoutName;
        private Context context;

        public ExpandableView(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ExpandableView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // SetAttributes and Init both read this.context, so the view expects a context that is
            // an Activity or wraps one directly.
            this.context = GetActivityContext(context);
            SetAttributes(attrs);
            Init();
        }
        public ExpandableView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.context = GetActivityContext(context);
            SetAttributes(attrs);
            Init();
        }
        private Activity GetActivityContext(Context context)
        {
            if (context is Activity)
                return context as Activity;
            // Only one level of wrapping is unwrapped; a context that is neither form yields null.
            if (context is ContextThemeWrapper && ((ContextThemeWrapper)context).BaseContext is Activity)
                return ((ContextThemeWrapper)context).BaseContext as Activity;
            return null;
        }
        private void SetAttributes(IAttributeSet attrs)
        {
            // Without a theme, headerName and layoutName are never read and stay null.
            if (context.Theme != null)
            {
                TypedArray attr = context.Theme.ObtainStyledAttributes(attrs, _Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.ExpandableView, 0, 0);
                headerName = attr.GetString(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.ExpandableView_headerName);
                layoutName = attr.GetString(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.ExpandableView_layoutName);
            }
        }

        private void Init()
        {
            var rootView = Inflate(context, Resource.Layout.ExpandableView, this);
            var headerImage = FindViewById<ImageView>(Resource.Id.expHeaderImage);
            var headerTextView = FindViewById<TextView>(Resource.Id.expHeaderText);

            headerTextView.Text = headerName;

            // rootView is reassigned to the inner header row, so only taps on that row toggle the
            // section, not taps on the body.
            rootView = FindViewById<LinearLayout>(Resource.Id.LayoutExpanded);

            //Get Resource ID by name and package name
            var layoutId = Resources.GetIdentifier(layoutName.ToLower(), "Layout".ToLower(), context.PackageName);
            // Example: layoutName "MyBody" is lowercased to "mybody" and looked up as a "layout"
            // resource in the app package. The body is inflated without a parent and then added as
            // the last child, below the header.
            body = Inflate(context, layoutId, null);
            // These padding values are raw pixels, not density-independent units.
            body.SetPadding(2, 5, 2, 2);
            AddView(body);

            rootView.Click += (s, e) =>
            {
                global::Android.Graphics.Drawables.Drawable drawable;
                // Before the flag flips, it still holds the old state: collapsed shows the body
                // with a down arrow, and expanded hides it with a right arrow.
                if (!IsExpanded)
                {
                    drawable = this.Resources.GetDrawable(Resource.Drawable.ic_svg_keyboard_arrow_down_black_24dp);
                    body.Visibility = ViewStates.Visible;
                }
                else
                {
                    drawable = this.Resources.GetDrawable(Resource.Drawable.ic_svg_keyboard_arrow_right_black_24dp);
                    body.Visibility = ViewStates.Gone;
                }
                headerImage.SetImageDrawable(drawable);
                IsExpanded = !IsExpanded;
            };
        }
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // Runs after XML children are attached, so the section always appears collapsed to
            // match IsExpanded being false. Gone, unlike Invisible, frees the body's space.
            body.Visibility = ViewStates.Gone;
        }
    }
}
