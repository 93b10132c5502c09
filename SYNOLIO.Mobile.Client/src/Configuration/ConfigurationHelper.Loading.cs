/*
 * Reads a template and a configuration file, both XML documents rooted at a settings element, and
 * applies their setting entries to the properties of the configuration collection. Load must run
 * first. It captures the collection, the template source and the file path into the Loaded*
 * properties and checks both roots. It then fills the settings dictionary through LoadSettings,
 * and only after that sets IsLoaded. LoadSettings builds setting objects from the template and
 * overlays the values from the configuration file, while Initialise converts the same entries by
 * reflection into typed values on the collection's properties. In both, a file value wins over the
 * template value for the same key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Autofac;

namespace SYNOLIO.Mobile.Client.Configuration
{
    /// <summary>
    ///     ConfigurationHelper helps manage and access XML Configuration Files.
    /// </summary>
    public partial class ConfigurationHelper : IConfigurationHelper
    {
        /// <summary>
        ///     Loads the currently defined source and destination paths.
        /// </summary>
        public void Load()
        {
            // Each source is checked in turn, and the first one missing throws
            // InvalidOperationException before any later Loaded* property changes; IsLoaded is set
            // only at the very end, so a failed Load leaves it as it was.
            if (ConfigurationCollection != null)
            {
                var instance = ConfigurationCollection;

                if (instance == null)
                {
                    throw new NullReferenceException(
                        "Specified ConfigurationCollection has returned a null. A reference to valid object required.");
                }

                LoadedConfigurationCollection = instance;
            } 
            else
            {
                throw new InvalidOperationException("Required ConfigurationCollection not defined.");
            }

            if (TemplateContentFactory != null)
            {
                // The factory is used in preference to TemplateFilePath when both are set; it is
                // called here to validate, and GetConfigurationFileTemplate calls it again each
                // time the template is read later, so those reads see whatever it returns at that
                // time.
                var templateContent = TemplateContentFactory();

                // XDocument.Parse throws XmlException on malformed content, and
                // EnsureValidTemplate rejects any root other than settings with
                // ConfigurationException.
                EnsureValidTemplate(XDocument.Parse(templateContent));

                LoadedTemplateApplicationConfigContent = templateContent;
            } 
            else if (TemplateFilePath != null)
            {
                var templatePath = TemplateFilePath;

                EnsureValidTemplate(XDocument.Load(templatePath));

                // Only the path is kept; the template file is read again from disk whenever it is
                // needed later.
                LoadedTemplateApplicationConfigPath = templatePath;
            } 
            else
            {
                throw new InvalidOperationException("Must have at least one of TemplateContentFactory or TemplateFilePath " +
                                                    "defined.");
            }

            if (ConfigurationFilePath != null)
            {
                var configPath = ConfigurationFilePath;

                // XDocument.Load throws if the file is missing or malformed, so Load cannot
                // complete without an existing, well-formed configuration file.
                EnsureValidConfigFile(XDocument.Load(configPath));

                LoadedApplicationConfigPath = configPath;
            }
            else
            {
                throw new InvalidOperationException("Required ConfigurationFilePath not defined.");
            }

            // Runs after all three Loaded* values are set, because LoadSettings reads the
            // collection type, the template and the configuration path from them.
            LoadSettings();

            IsLoaded = true;
        }

        /// <summary>
        ///     Updates the defined Configuration collection with the configuration file's values.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if this object has not Loaded.</exception>
        public void Initialise()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            var props = collection.GetType().GetProperties();

            // Both documents are read afresh instead of using the settings dictionary, so edits
            // made on disk since Load are picked up.
            var templateDoc = XDocument.Parse(GetConfigurationFileTemplate());
            var doc = XDocument.Load(LoadedApplicationConfigPath);

            // Template entries come first and file entries after, so when both hold a key the
            // file's value is applied last and wins. The projection runs while the foreach
            // enumerates, outside the try, so an entry lacking a key or value attribute throws
            // NullReferenceException without the wrapping message.
            var values = GetSettingElements(templateDoc).Concat(GetSettingElements(doc)).Select(setting =>
                new
                {
                    key = setting.Attribute("key").Value,
                    value = setting.Attribute("value").Value
                });

            foreach (var setting in values)
            {
                try
                {
                    // Property names are matched case-sensitively, and a key with no matching
                    // public property is skipped without error.
                    var settingProp = props.FirstOrDefault(p => p.Name == setting.key);

                    if (settingProp != null)
                    {
                        // Types are compared exactly, so a nullable int or any unlisted type falls
                        // through to the ConfigurationException branch; DateTime is the only type
                        // with a nullable branch.
                        if (settingProp.PropertyType.Equals(typeof(bool)))
                        {
                            // Convert.ToBoolean accepts true or false in any letter case but
                            // throws FormatException for text such as 1 or yes.
                            settingProp.SetValue(collection, Convert.ToBoolean(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(short)))
                        {
                            settingProp.SetValue(collection, Convert.ToInt16(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(int)))
                        {
                            settingProp.SetValue(collection, Convert.ToInt32(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(long)))
                        {
                            settingProp.SetValue(collection, Convert.ToInt64(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(decimal)))
                        {
                            settingProp.SetValue(collection, setting.value.ConvertToDecimal());
                        }
                        else if (settingProp.PropertyType.Equals(typeof(double)))
                        {
                            settingProp.SetValue(collection, setting.value.ConvertToDouble());
                        }
                        else if (settingProp.PropertyType.Equals(typeof(char)))
                        {
                            // Convert.ToChar on a string needs exactly one character; both an
                            // empty string and "ab" throw FormatException.
                            settingProp.SetValue(collection, Convert.ToChar(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(string)))
                        {
                            settingProp.SetValue(collection, Convert.ToString(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(TimeSpan)))
                        {
                            settingProp.SetValue(collection, TimeSpan.Parse(setting.value));
                        }
                        else if (settingProp.PropertyType.Equals(typeof(DateTime?)))
                        {
                            // A blank value or the word null in any case, for example "NULL",
                            // clears the property; anything else goes through DateTime.Parse under
                            // the current culture.
                            if (string.IsNullOrWhiteSpace(setting.value) || setting.value.ToLower() == "null")
                            {
                                settingProp.SetValue(collection, null);
                            }
                            else
                            {
                                settingProp.SetValue(collection, DateTime.Parse(setting.value));
                            }
                        }
                        else if (settingProp.PropertyType.IsEnum)
                        {
                            // EnumHelper.GetEnumFromString yields the zero value of the enum
                            // instead of failing when the text does not parse.
                            settingProp.SetValue(collection,
                                EnumHelper.GetEnumFromString(settingProp.PropertyType.AssemblyQualifiedName, setting.value));
                        }
                        else
                        {
                            throw new ConfigurationException(
                                "Unexpected configuration property type of " + settingProp.PropertyType.FullName +
                                " for property " + settingProp.Name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure inside the try, including the unsupported-type
                    // ConfigurationException, is rewrapped with the key and value in the message.
                    // It ends the loop, so properties set earlier keep their new values and later
                    // entries are not applied.
                    throw new Exception(
                        $"{nameof(ConfigurationHelper)}: Error setting '{setting.key}' to value '{setting.value}'.", ex);
                }
            }
        }

        /// <summary>
        ///     Loads the settings from the defined source locations into this instance.
        /// </summary>
        private void LoadSettings()
        {
            var props = LoadedConfigurationCollection.GetType().GetProperties();

            // Cleared first so that a repeated Load rebuilds the dictionary instead of failing on
            // keys that are already present.
            settings.Clear();

            using (var reader = GetConfigurationFileTemplateReader())
            {
                while (reader.Read())
                {
                    // Matches nodes named setting or add anywhere in the document, not only under
                    // the root, and compares reader.Name, which includes any namespace prefix.
                    if (validSettingElementNames.Contains(reader.Name))
                    {
                        // A fresh ConfigurationObjectType instance is made for each element, and
                        // every attribute is passed by name to SetProperty, which decides what
                        // each name means.
                        var setting = (IConfigurationSetting) Activator.CreateInstance(ConfigurationObjectType);
                        while (reader.MoveToNextAttribute())
                        {
                            setting.SetProperty(reader.Name, reader.Value);
                        }

                        // Only elements whose Key exactly equals a public property name of the
                        // collection are kept.
                        var settingFound = props.FirstOrDefault(p => p.Name == setting.Key);

                        if (settingFound != null)
                        {
                            var key = setting.Key.ToLower();
                            // Keys are stored lowercased, and a key repeated in the template makes
                            // Add throw ArgumentException.
                            settings.Add(key, setting);

                            // The hook runs during the template pass, so it sees the template's
                            // value before the configuration file's value is overlaid.
                            OnLoadedObjectFromProperty(settingFound, setting);
                        }
                    }
                }
            }

            // The configuration file is read directly from the stored path, skipping comments,
            // processing instructions and whitespace.
            using (var reader = XmlReader.Create(LoadedApplicationConfigPath, xmlReaderSettings))
            {
                while (reader.Read())
                {
                    if (validSettingElementNames.Contains(reader.Name))
                    {
                        var setting = (IConfigurationSetting) Activator.CreateInstance(ConfigurationObjectType);
                        while (reader.MoveToNextAttribute())
                        {
                            setting.SetProperty(reader.Name, reader.Value);
                        }

                        var settingFound = props.FirstOrDefault(p => p.Name == setting.Key);

                        if (settingFound != null)
                        {
                            var key = setting.Key.ToLower();

                            // Only the value of a key already taken from the template is replaced,
                            // and file entries with no template counterpart are dropped: template
                            // Foo=1 with file Foo=2 and Bar=3 leaves a single entry, foo, with
                            // value 2.
                            if (settings.ContainsKey(setting.Key.ToLower()))
                            {
                                settings[key].SetProperty("value", setting.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Returns the child setting elemeents from the given xmlDoc.
        /// </summary>
        private IEnumerable<XElement> GetSettingElements(XDocument xmlDoc)
        {
            // Only direct children of the root are considered, matched by local name, so namespace
            // prefixes are ignored here, unlike in LoadSettings.
            return xmlDoc.Root.Elements().Where(e => validSettingElementNames.Contains(e.Name.LocalName));
        }
    }
}
