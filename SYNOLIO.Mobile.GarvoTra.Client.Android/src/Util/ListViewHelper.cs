/*
 * Sets a list view's height to fit every row by measuring each adapter view and adding padding and
 * dividers.
 */
using Android.Widget;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
	public class ListViewHelper
	{
		public static void SetListViewHeightBasedOnChildren(ListView listView)
		{
			if (listView.Adapter == null)
			{
				return;
			}

			var totalHeight = listView.PaddingTop + listView.PaddingBottom;
			for (var count = 0; count < listView.Count; count++)
			{
				var listItem = listView.Adapter.GetView(count, null, listView);
				if (listItem.GetType() == typeof(ViewGroup))
				{
					listItem.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				}
				// Zero specs let each row measure at its own wanted size.
				listItem.Measure(0, 0);
				totalHeight += listItem.MeasuredHeight;
			}
			// Dividers sit only between rows: three 50 px rows, 10 px top and bottom padding and 2
			// px dividers give 20 + 150 + 4 = 174.
			listView.LayoutParameters.Height = totalHeight + (listView.DividerHeight * (listView.Count - 1));
		}
	}
}
