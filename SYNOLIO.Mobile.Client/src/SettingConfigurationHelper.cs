/*
 * After the base class fills a setting from a property, records that property's type as a short
 * name, an assembly-qualified name and an enum flag, so each loaded setting carries its value's
 * type.
 */
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Entity;
using System.Reflection;

namespace SYNOLIO.Mobile.Client
{
    public class SettingConfigurationHelper : ConfigurationHelper<GroupedConfigurationSetting>
    {
        protected override void OnLoadedObjectFromProperty(PropertyInfo prop, GroupedConfigurationSetting setting)
        {
            base.OnLoadedObjectFromProperty(prop, setting);
            setting.Type = prop.PropertyType.Name;
            setting.TypeAssemblyQualified = prop.PropertyType.AssemblyQualifiedName;
            setting.IsEnum = prop.PropertyType.IsEnum;
        }
    }
}
