using Android.Content;
using Android.Runtime;
using System.Globalization;
using System.Threading;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
	[BroadcastReceiver(Exported = false)]
	[Register("com.amcsgroup.garvotra.LocaleReceiver")]
	public class LocaleReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Keeps the .NET culture in step with the device locale, for example "en" and "US" give
		/// "en-US".
		/// </summary>
		public override void OnReceive(Context? context, Intent? intent)
		{
			if (intent.Action == Intent.ActionLocaleChanged)
			{
				try
				{
					var locale = context.Resources.Configuration.Locale; // this is an android specific class
					var culture = new CultureInfo(locale.Language + "-" + locale.Country); // this is a net specific class

					Thread.CurrentThread.CurrentCulture = culture; // this is a net specific class 
					Thread.CurrentThread.CurrentUICulture = culture; // this is a net specific class 
				}
				catch (System.Exception generalException)
				{
					// Errors are reported to the app's notification broadcast and not thrown back
					// to the receiver.
					ApplicationManager.Instance.Broadcast(new NotificationMessage(generalException));
				}
			}
		}
	}
}
