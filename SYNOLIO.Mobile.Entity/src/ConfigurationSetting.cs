namespace SYNOLIO.Mobile.Entity;

public class ConfigurationSetting : IConfigurationSetting
{
    public string Key { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// This just contains the minimum definition
    /// of a configuration setting - so that it works
    /// also in limited methods such as the SQLite 
    /// config service where manual parsing of the XML
    /// is used.
    /// </summary>
    public virtual void SetProperty(string name, string value)
    {
        // Names are matched case-insensitively; unknown names are ignored so that subclasses can
        // add their own keys on top.
        switch (name.ToLower())
        {
            case "key":
                Key = value;
                break;
            case "value":
                Value = value;
                break;
            default:
                break;
        }
    }
}
