/*
 * Extends the key/value setting with presentation fields: name, description, group, type details,
 * password protection, a display state and an operation to apply after editing. SetProperty is the
 * parsing entry point for textual name/value pairs. It matches names case-insensitively and maps
 * "state", "operation", "group" and "ispasswordprotected" onto typed properties. Every other name
 * goes to the base class, which only understands "key" and "value". Name, Description, Type,
 * TypeAssemblyQualified and IsEnum are therefore never filled through SetProperty and must be set
 * directly.
 */
namespace SYNOLIO.Mobile.Entity;

/// <summary>
/// A generic grouped configuration setting - that allows the presentation name, description
/// and readonly / hidden state to be defined in XAML.
/// </summary>
public class GroupedConfigurationSetting : ConfigurationSetting
{
    public string Name { get; set; }

    public string Description { get; set; }

    public string Group { get; set; }

    public string Type { get; set; }

    public string TypeAssemblyQualified { get; set; }

    public bool IsEnum { get; set; }

    public bool IsPasswordProtected { get; set; }

    public SettingStatus State { get; set; }

    /// <summary>
    /// When the value is NOT edited by the user, after the edititing is complete,
    /// it shows the operation with which the value is replaced if the condition
    /// is true.
    /// </summary>
    public SettingOperation Operation { get; set; }

    /// <summary>
    /// None is the zero value, so a setting that never receives an "operation" pair applies no
    /// replacement.
    /// </summary>
    public enum SettingOperation
    {
        None = 0,

        Scan = 1,
        Clear = 2
    }

    /// <summary>
    /// Both the name and, for the state, operation and password branches, the value are lower-cased
    /// with ToLower, so a null argument there throws a NullReferenceException rather than being
    /// ignored.
    /// </summary>
    public override void SetProperty(string name, string value)
    {
        switch (name.ToLower())
        {
            case ("state"):
                {
                    // Any unrecognised state falls back to Editable, including an empty string;
                    // for example "Visible" or "" both give Editable.
                    switch (value.ToLower())
                    {
                        case "hidden":
                            State = SettingStatus.Hidden;
                            break;
                        case "readonly":
                            State = SettingStatus.ReadOnly;
                            break;
                        default:
                            State = SettingStatus.Editable;
                            break;
                    }
                    break;
                }
            case "operation":
                {
                    // Unknown operation text, such as "rescan", resets Operation to None rather
                    // than keeping an earlier value.
                    switch (value.ToLower())
                    {
                        case "scan":
                            {
                                Operation = SettingOperation.Scan;
                                break;
                            }
                        case "clear":
                            {
                                Operation = SettingOperation.Clear;
                                break;
                            }
                        default:
                            {
                                Operation = SettingOperation.None;
                                break;
                            }
                    }

                    break;
                }
            case "group":
                {
                    Group = value;
                    break;
                }
            case "ispasswordprotected":
                {
                    // Only "true" in any case sets the flag; "false" or any other text leaves the
                    // previous value untouched, so this path can switch password protection on but
                    // never off.
                    if (value.ToLower() == "true")
                    {
                        IsPasswordProtected = true;
                    }
                    break;
                }

            // Names such as "name", "description" and "type" land here and are silently dropped by
            // the base switch.
            default:
                {
                    base.SetProperty(name, value);

                    break;
                }
        }

    }

}
