/*
 * Provides a horizontal tab strip. Assigning the Tabs list rebuilds the strip: one TabHeaderView
 * per TabItem in a horizontal scroll view, with a one-dp border line below. Tapping a header
 * clears the selection on every header, selects the tapped one and raises TabChanged with its
 * TabItem. Each header stores its selected state as its indicator bar's visibility and copies it
 * back into TabItem.IsSelected, so the items keep the selection across rebuilds. TabItem holds a
 * title, a selected flag and a GUID id.
 */
namespace GarvoTra.Client.Android
{
    using System;
    using System.Collections.Generic;
    using global::Android.Content;
    using global::Android.Util;
    using global::Android.Widget;
    using global::Android.Views;
    using Java.Lang;
    using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
    using _Microsoft.Android.Resource.Designer;
    using Math = System.Math;

    [global::Android.Runtime.Register("com.garvotra.widgets.TabComponent")]
    public class TabComponent : LinearLayout
    {
        #region Public Properties

        /// <summary>
        /// Assigning rebuilds every child at once. Adding to or removing from the same list later
        /// has no visible effect until InitializeView runs again.
        /// </summary>
        public List<TabItem> Tabs
        {
            get
            {
                return this.tabs;
            }
            set
            {
                this.tabs = value;
                this.InitializeView();
            }
        }

        #endregion Public Properties

        #region Constructors and Destructors

        public TabComponent(Context context) : base(context)
        {
            this.SetDefaultSettings();
        }

        public TabComponent(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetDefaultSettings();
        }

        public TabComponent(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.SetDefaultSettings();
        }

        public TabComponent(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.SetDefaultSettings();
        }

        protected TabComponent(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.SetDefaultSettings();
        }

        #endregion Constructors and Destructors

        #region Public Events

        /// <summary>
        /// The sender is the tapped TabHeaderView, and the argument is its TabItem.
        /// </summary>
        public event EventHandler<TabItem> TabChanged;

        #endregion Public Events

        #region Public Methods and Operators

        /// <summary>
        /// Clears existing children first, so repeated calls replace the strip rather than stacking
        /// copies. The result is two children: the scroll view, then the border line.
        /// </summary>
        public void InitializeView()
        {
            this.RemoveAllViews();

            var tabLayout = new LinearLayout(this.Context) { LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) { }, Orientation = global::Android.Widget.Orientation.Horizontal };

            // Tabs must be non-null here because it is enumerated directly.
            foreach (var tab in this.Tabs)
            {
                // Setting TabItem through the initializer applies the item's Title and IsSelected
                // to the new header.
                var header = new TabHeaderView(this.Context)
                {
                    TabItem = tab
                };
                // The handler captures tabLayout, so it always walks the current strip's headers.
                header.Click += (sender, e) =>
                    {
                        // Every child of tabLayout is a TabHeaderView, since nothing else is
                        // added, so this cast holds. Clearing all headers before selecting one
                        // leaves exactly one selected.
                        for (var i = 0; i < tabLayout.ChildCount; i++)
                        {
                            (tabLayout.GetChildAt(i) as TabHeaderView).IsSelected = false;
                        }

                        (sender as TabHeaderView).IsSelected = true;
                        // The event is raised after the selection state is updated, so handlers
                        // see each TabItem.IsSelected already correct.
                        this.TabChanged?.Invoke(sender, (sender as TabHeaderView).TabItem);
                    };

                tabLayout.AddView(header);
            }

            var horizontalScrollView = new HorizontalScrollView(this.Context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent),
                HorizontalFadingEdgeEnabled = false,
                HorizontalScrollBarEnabled = false
            };
            horizontalScrollView.AddView(tabLayout);
            this.AddView(horizontalScrollView);

            var borderLine = new global::Android.Views.View(this.Context);

            // Converts one dp to whole pixels. Example: density 2.625 gives 2.625, which rounds to
            // 3 px. Density 1.0 gives 1 px.
            var density = this.Context.Resources.DisplayMetrics.Density;
            var px = Math.Round(1f * density);
            borderLine.LayoutParameters = new LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, (int)px);
            borderLine.SetBackgroundColor(Resources.GetColor(Resource.Color.LIGHT_GREEN, null));
            this.AddView(borderLine);
        }

        #endregion Public Methods and Operators

        #region Methods

        private void SetDefaultSettings()
        {
            this.Orientation = global::Android.Widget.Orientation.Vertical;
        }

        #endregion Methods

        #region Fields

        private List<TabItem> tabs;

        #endregion Fields
    }

    /// <summary>
    /// Each instance gets a new GUID string as Id, fixed for its lifetime, so two items with the
    /// same Title are still distinguishable.
    /// </summary>
    public class TabItem : Java.Lang.Object
    {
        #region Constructors and Destructors

        public TabItem()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public string Id { get; }

        public bool IsSelected { get; set; }

        public string Title { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// Displays one tab header as a title TextView above a thin indicator bar. It has no separate
    /// selected field; its selection is the indicator's visibility.
    /// </summary>
    public class TabHeaderView : LinearLayout
    {
        #region Constructors and Destructors

        public TabHeaderView(Context context) : base(context)
        {
            this.SetDefaultSettings();
        }

        public TabHeaderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetDefaultSettings();
        }

        public TabHeaderView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.SetDefaultSettings();
        }

        public TabHeaderView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.SetDefaultSettings();
        }

        protected TabHeaderView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.SetDefaultSettings();
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// The getter derives its value from the indicator's visibility. The setter does nothing
        /// while the indicator is missing. A deselected bar becomes Invisible, not Gone, so the
        /// header keeps the bar's height and does not jump when selection moves.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.SelectedIndicator != null && this.SelectedIndicator.Visibility == ViewStates.Visible;
            }
            set
            {
                if (this.SelectedIndicator != null)
                {
                    this.SelectedIndicator.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                    // The title colour follows selection: SYNOLIO_GREEN when selected and
                    // LIGHT_GREEN otherwise.
                    this.TextView.SetTextColor(Resources.GetColor(value ? Resource.Color.SYNOLIO_GREEN : Resource.Color.LIGHT_GREEN, null));
                    // Writing back to the item lets a later rebuild from the same Tabs list
                    // restore the selected tab.
                    if (this.TabItem != null)
                    {
                        this.TabItem.IsSelected = value;
                    }
                }
            }
        }

        /// <summary>
        /// The setter refreshes the title and reapplies the item's selected flag. A null item gives
        /// a null title and an unselected header.
        /// </summary>
        public TabItem TabItem
        {
            get
            {
                return this.tabItem;
            }
            set
            {
                this.tabItem = value;
                if (this.TextView != null)
                {
                    this.TextView.Text = this.tabItem?.Title;
                }
                this.IsSelected = this.tabItem?.IsSelected ?? false;
            }
        }

        #endregion Public Properties

        #region Properties

        private TextView TextView { get; set; }

        private global::Android.Views.View SelectedIndicator { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs from the constructors while TabItem is still null, so it creates the unselected
        /// look with no text. The TabItem setter later fills in the title and selection. The title
        /// must be added before the indicator, so the bar sits under the text.
        /// </summary>
        private void SetDefaultSettings()
        {
            this.Orientation = global::Android.Widget.Orientation.Vertical;
            this.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

            ((this.LayoutParameters as LayoutParams)).SetMargins(0, 0, (int)(Math.Round(this.Context.ToPx(30))), 0);
            this.TextView = new TextView(this.Context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent),
                Text = this.TabItem?.Title,
                Gravity = GravityFlags.Center,
                TextAlignment = TextAlignment.Center
            };
            // The colour is set after the text appearance, so it takes precedence over any colour
            // the style applies.
            this.TextView.SetTextAppearance(this.Context, Resource.Style.TabComponentView);
            this.TextView.SetTextColor(Resources.GetColor((this.TabItem?.IsSelected ?? false) ? Resource.Color.SYNOLIO_GREEN : Resource.Color.LIGHT_GREEN, null));

            // The indicator spans the header's width and is 2 units tall through ToPx, with a top
            // margin of 3 units.
            var selectedParams = new LayoutParams(LayoutParams.MatchParent, (int)(Math.Round(this.Context.ToPx(2))));
            selectedParams.SetMargins(0, (int)(Math.Round(this.Context.ToPx(3))), 0, 0);
            this.SelectedIndicator = new global::Android.Views.View(this.Context)
            {
                LayoutParameters = selectedParams,
                Visibility = (this.TabItem?.IsSelected ?? false) ? ViewStates.Visible : ViewStates.Gone
            };
            this.SelectedIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.SYNOLIO_GREEN_LIGHTEST, null));
            this.AddView(this.TextView);
            this.AddView(this.SelectedIndicator);
        }

        #endregion Methods

        #region Fields

        private TabItem tabItem;

        #endregion Fields
    }
}
