/*
 * Recursively sets the enabled flag on a layout and every descendant view, walking nested view
 * groups depth first.
 */
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    public static class ReadOnlyModeHelper
    {
        public static void EnableDisablePage(ViewGroup layout, bool isEnabled)
        {
            // The flag is inverted: isEnabled true disables the views, and false enables them.
            layout.Enabled = !isEnabled;

            for (int idx = 0; idx < layout.ChildCount; idx++)
            {
                var child = layout.GetChildAt(idx);
                if (child is ViewGroup group)
                {
                    EnableDisablePage(group, isEnabled);
                    continue;
                }

                child.Enabled = !isEnabled;
            }
        }
    }
}
