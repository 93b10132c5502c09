/*
 * Key names for hardware configuration settings, fit for dictionaries like
 * SetHardwareConfigurationSettingsRequestMessage.Settings. Each constant's value equals its name,
 * and changing a value changes the key that is sent.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public static class HardwareConfigurationSettingKeys
    {
        public const string ERPServiceUrl = "ERPServiceUrl";
        public const string ERPServiceAuthKey = "ERPServiceAuthKey";
        public const string StoplistEnabled = "StoplistEnabled";
        public const string NoTagStopEnabled = "NoTagStopEnabled";
        public const string RouteId = "RouteId";
        public const string ErpServiceType = "ErpServiceType";
        public const string ZeroWeightCount = "ZeroWeightCount";
        public const string NoRFIDReadCount = "NoRFIDReadCount";
    }
}
