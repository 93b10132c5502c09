/*
 * Extends the collection review with a table of the job's container type and material
 * combinations. OnCreateView lets the base class inflate and wire the review layout, then inflates
 * the combination layout into its content frame. Refresh runs the base summary and hides the
 * single container type and material rows. It then rebuilds one row per combination showing
 * container type, material and actual quantity, or hides the table when there are no combinations.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments
{
    public class FlexiblePrePricedReviewPage : CollectionReviewPage
    {
        protected global::Android.Views.View FlexiblePrePricedCombinationReviewContent;

        /// <summary>
        /// This property hides the inherited DataContext and returns the flexible pre-priced
        /// context from the hosting activity. Code in CollectionReviewPage, including its Refresh,
        /// still binds to the inherited property.
        /// </summary>
        protected SYNOLIO.Mobile.GarvoTra.Client.Collection.View.IFlexiblePrePricedJobContext DataContext
        {
            get { return (SYNOLIO.Mobile.GarvoTra.Client.Collection.View.IFlexiblePrePricedJobContext)ParentFragment.Activity; }
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var frameLayout = view.FindViewById<FrameLayout>(Resource.Id.ReviewContentFrameLayout);
            // With attachToRoot true, Inflate returns frameLayout itself rather than the inflated
            // content. This field therefore holds the frame, and the visibility changes in Refresh
            // apply to the whole frame.
            FlexiblePrePricedCombinationReviewContent = inflater.Inflate(
                Resource.Layout.ReviewFlexiblePrePricedCombinations,
                frameLayout,
                attachToRoot: true);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            var containerTypeLayout = this.View.FindViewById<LinearLayout>(Resource.Id.ReviewContainerTypeLayout);
            if (containerTypeLayout != null)
                containerTypeLayout.Visibility = ViewStates.Gone;

            var materialTypeLayout = this.View.FindViewById<LinearLayout>(Resource.Id.ReviewMaterialTypeLayout);
            if (materialTypeLayout != null)
                materialTypeLayout.Visibility = ViewStates.Gone;

            if (this.FlexiblePrePricedCombinationReviewContent != null)
            {
                var combinations = DataContext.GetContainerJobCombinations();
                if (combinations != null && combinations.Any())
                {
                    this.FlexiblePrePricedCombinationReviewContent.Visibility = ViewStates.Visible;
                    var container = this.FlexiblePrePricedCombinationReviewContent.FindViewById<LinearLayout>(Resource.Id.ReviewFlexiblePrePricedRowsContainer);
                    // Existing rows are removed before the rows are rebuilt, so repeated refreshes
                    // do not stack duplicate rows.
                    container.RemoveAllViews();

                    // One layout parameter object is shared by every row: full width, with height
                    // fitting the content.
                    var rowParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

                    foreach (var c in combinations)
                    {
                        var rowLayout = new LinearLayout(this.Context);
                        rowLayout.LayoutParameters = rowParams;

                        var containerTextView = new TextView(this.Context);
                        containerTextView.Text = c.ContainerTypeDescription;
                        // The new LinearLayout is horizontal by default. Each of the three columns
                        // has width 0 and weight 1, so the row splits into equal thirds whatever
                        // the text length.
                        containerTextView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent) { Weight = 1 };
                        // The container and material columns use the same text appearance
                        // resource; the quantity column keeps the default appearance.
                        containerTextView.SetTextAppearance(this.Context, 2131886351);
                        rowLayout.AddView(containerTextView);

                        var materialTextView = new TextView(this.Context);
                        materialTextView.Text = c.MaterialDescription;
                        materialTextView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent) { Weight = 1 };
                        materialTextView.Gravity = GravityFlags.Center;
                        materialTextView.SetTextAppearance(this.Context, 2131886351);
                        rowLayout.AddView(materialTextView);

                        var quantityTextView = new TextView(this.Context);
                        // A missing actual quantity is shown as "0": null displays 0, and 12
                        // displays 12.
                        quantityTextView.Text = c.ActualQuantity.HasValue ? c.ActualQuantity.Value.ToString() : "0";
                        quantityTextView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent) { Weight = 1 };
                        quantityTextView.Gravity = GravityFlags.Right;
                        rowLayout.AddView(quantityTextView);

                        container.AddView(rowLayout);
                    }
                }
                else
                {
                    // When the combination list is null or empty, the whole combination area is
                    // hidden.
                    this.FlexiblePrePricedCombinationReviewContent.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
