/*
 * Holds a feature name, its display name and an on/off flag.
 */
namespace SYNOLIO.Mobile.Entity;

public class FeatureMetadata
{
    public bool IsEnabled { get; set; }

    public string Feature { get; set; }

    public string DisplayName { get; set; }
}
