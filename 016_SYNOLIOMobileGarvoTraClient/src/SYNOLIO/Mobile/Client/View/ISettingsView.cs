using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.Client.View
{
    public interface ISettingsView : IView
    {
        void SetSettings(IList<GroupedConfigurationSetting> settings);
        void SetIsSettingsLocked(bool isSettingsLocked);
        void SetBluetoothDevices(IList<string> devices);
        IList<GroupedConfigurationSetting> GetSettings();
    }
}
