using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IStartupWizardView : IView
    {
        void SetConfiguration(ConfigurationCollection configurationData);
        ConfigurationCollection GetConfiguration();
        void SetServerAddressPageRequired(bool isRequired);
        string GetDeviceName();
        void SetDeviceNamePageRequired(bool isRequired);
    }
}
