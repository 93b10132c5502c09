/*
 * Key/value configuration setting whose fields are filled by name through SetProperty.
 */
namespace SYNOLIO.Mobile.Entity
{
    public interface IConfigurationSetting
    {
        string Key { get; }

        string Value { get; }

        void SetProperty(string name, string value);
    }
}
