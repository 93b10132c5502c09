/*
 * View contract for first-run setup: the controller sets and reads back the configuration and
 * device name, and decides whether the server address and device name pages appear.
 */
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.View
{
    public interface IStartupWizardView : IView
    {
        Action Save { get; set; }
        void SetConfiguration(ConfigurationCollection configurationData);
        ConfigurationCollection GetConfiguration();
        void SetServerAddressPageRequired(bool isRequired);
        string GetDeviceName();
        void SetDeviceNamePageRequired(bool isRequired);
    }
}
