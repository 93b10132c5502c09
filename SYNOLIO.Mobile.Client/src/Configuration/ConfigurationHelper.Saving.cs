using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Configuration
{
    /// <summary>
    ///     ConfigurationHelper helps manage and access XML Configuration Files.
    /// </summary>
    public partial class ConfigurationHelper : IConfigurationHelper
    {
        /// <summary>
        ///     Save's the currently defined configuration values to the configuration file.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if this object has not been Loaded.</exception>
        public void Save()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            var props = collection.GetType().GetProperties();


            var doc = XDocument.Parse(GetConfigurationFileTemplate());

            foreach (var prop in props)
            {
                // Lookup is by exact, case-sensitive key; properties with no template element are
                // never written, so the output holds only template keys.
                var oldSetting = GetSettingElements(doc).FirstOrDefault(s => s.Attribute("key").Value == prop.Name);

                var newValue = prop.GetValue(collection)?.ToString();

                if (oldSetting != null)
                {
                    var oldValue = oldSetting.Attribute("value").Value;

                    // All attributes are removed, so any extra template attributes are dropped
                    // from the saved file.
                    oldSetting.RemoveAttributes();
                    oldSetting.SetAttributeValue("key", prop.Name);
                    // A null property value keeps the template's value instead of writing an empty
                    // one.
                    oldSetting.SetAttributeValue("value", newValue ?? oldValue);
                }
            }

            var fileContent = doc.ToString();

            // The file is rebuilt from the template each time, so comments or elements in the
            // existing file that are not in the template are lost.
            File.WriteAllText(LoadedApplicationConfigPath, fileContent);

            // A read-back length mismatch triggers a single rewrite; it is not checked again after
            // that.
            if (File.ReadAllText(LoadedApplicationConfigPath).Length != fileContent.Length)
            {
                File.WriteAllText(LoadedApplicationConfigPath, fileContent);
            }
        }

        /// <summary>
        ///     Returns a collection of settings currently available in this instance.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        public IList<IConfigurationSetting> GetConfigurations()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            // Returns a copy of the list, but the setting objects are the same instances held
            // internally.
            return settings.Values.ToList();
        }

        /// <summary>
        ///     Updates the valuer of a specifc typed configuration for this instance.  Instance is Saved
        ///     to file location.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        /// <exception cref="ArgumentException">If there is a mismatch of the object Key and property Key.</exception>
        public void Update(IConfigurationSetting configuration)
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            // Find the property that matches the setting's key

            var prop = collection.GetType().GetProperty(configuration.Key);

            if (prop == null)
            {
                throw new ArgumentException("Provided setting's key '" + configuration.Key +
                                            "' does not match a property of this application's configuration.");
            }

            prop.SetValue(collection, configuration.Value);

            Save();
        }

        /// <summary>
        ///     Updates the value of a specific collection of typed configurations.  Instance is Saved
        ///     to file location.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        /// <exception cref="ArgumentException">If there is a mismatch of the object Key and property Key.</exception>
        public void Update(IList<IConfigurationSetting> configurations)
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            foreach (var configuration in configurations)
            {
                // Find the property that matches the setting's key

                var prop = collection.GetType().GetProperty(configuration.Key);

                if (prop == null)
                {
                    throw new ArgumentException("Provided setting's key '" + configuration.Key +
                                                "' does not match a property of this application's configuration.");
                }

                prop.SetValue(collection, configuration.Value);
            }

            Save();
        }
    }
}
