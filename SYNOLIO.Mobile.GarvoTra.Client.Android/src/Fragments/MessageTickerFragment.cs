/*
 * Shows a single-line scrolling ticker of unread route message contents, hidden when there are
 * none, and passes taps to the host activity when it implements the ticker context.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    using View = global::Android.Views.View;

    /// <summary>
    /// One scrolling line with the content of the unread messages; a tap goes to the host activity.
    /// </summary>
    public class MessageTickerFragment : Fragment
    {
        public interface IMessageTickerFragmentContext
        {
            void TickerClick();
        }

        private TextView tickerText;
        private IList<RouteMessageEntity> messages = new List<RouteMessageEntity>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A marquee only scrolls while the TextView is selected and single-line, hence
            // Selected here and SetSingleLine below.
            tickerText = new TextView(Activity)
            {
                Ellipsize = TextUtils.TruncateAt.Marquee,
                Selected = true
            };
            tickerText.SetSingleLine(true);
            tickerText.Click += (s, e) => (Activity as IMessageTickerFragmentContext)?.TickerClick();
            // Messages set before the view existed are shown now.
            ShowMessages();
            return tickerText;
        }

        public void SetMessages(IList<RouteMessageEntity> routeMessages)
        {
            // Null becomes an empty list, which hides the ticker.
            messages = routeMessages ?? new List<RouteMessageEntity>();
            ShowMessages();
        }

        private void ShowMessages()
        {
            if (tickerText == null)
                return;

            // Unread means no ReadDate, and empty content is skipped. Example: contents A unread,
            // B read and C unread give A  |  C.
            var unread = messages.Where(m => m.ReadDate == null && !string.IsNullOrEmpty(m.Content)).Select(m => m.Content).ToList();
            tickerText.Text = string.Join("  |  ", unread);
            tickerText.Visibility = unread.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
