/*
 * View contract for grouped configuration settings: the controller fills settings, lock state and
 * Bluetooth device names, reads edited settings back, and handles Save and UnlockSettings.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface ISettingsView : IView
    {
        void SetSettings(IList<GroupedConfigurationSetting> settings);
        void SetIsSettingsLocked(bool isSettingsLocked);
        void SetBluetoothDevices(IList<string> devices);
        IList<GroupedConfigurationSetting> GetSettings();
        Action Save { get; set; }
        Action UnlockSettings { get; set; }
    }
}
