/*
 * Turns booleans and strings into Android view visibility and back, and always uses Gone rather
 * than Invisible for the hidden state.
 */
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    using View = global::Android.Views.View;
    public static class ActivityViewExtensions
    {
        public static ViewStates ToVisibility(this bool isVisible)
        {
            return isVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        public static ViewStates ToVisibility(this string inString)
        {
            // A null or empty string hides the view; any other text, even whitespace, shows it.
            return !string.IsNullOrEmpty(inString) ? ViewStates.Visible : ViewStates.Gone;
        }

        public static bool ToState(this ViewStates state)
        {
            // Both Invisible and Gone map to false.
            return state == ViewStates.Visible;
        }

        public static void SetVisibility(this View component, bool visibility)
        {
            component.Visibility = visibility ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
