/*
 * Keeps string settings in the app's default shared preferences, and commits each save at once
 * through one editor that the constructor creates and every save reuses.
 */
using Android.Content;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Broadcast.Notification;
using Android.Preferences;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
	public class AppPreferences : IAppPreference
	{
		private readonly ISharedPreferences mSharedPrefs;
		private readonly ISharedPreferencesEditor mPrefsEditor;

		public AppPreferences(Context context)
		{
			mSharedPrefs = PreferenceManager.GetDefaultSharedPreferences(context);
			mPrefsEditor = mSharedPrefs.Edit();
		}

		public string UpgradeAttemptVersion
		{
			get
			{
				// The stored key is the property name itself.
				return GetValue(nameof(UpgradeAttemptVersion));
			}
			set
			{
				SaveValue(nameof(UpgradeAttemptVersion), value);
			}
		}

		public void SaveValue(string key, string value)
		{
			mPrefsEditor.PutString(key, value);
			mPrefsEditor.Commit();
		}

		public string GetValue(string key)
		{
			// A key that was never saved reads back as an empty string.
			return mSharedPrefs.GetString(key, "");
		}
	}
}
