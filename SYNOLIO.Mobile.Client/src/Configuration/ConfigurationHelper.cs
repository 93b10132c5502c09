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
        ///     Identifies the name of the root element within a configuration file.
        /// </summary>
        private const string ConfigurationFileRootElementName = "settings";

        /// <summary>
        ///     Identifies the name of the default/common setting element in a configuration file.
        /// </summary>
        private const string DefaultSettingElementName = "setting";

        /// <summary>
        ///     Represents the known valid value Types
        /// </summary>
        public static readonly Type[] ValidValueTypes =
        [
            typeof(bool),
            typeof(short),
            typeof(int),
            typeof(long),
            typeof(decimal),
            typeof(double),
            typeof(char),
            typeof(string),
            typeof(TimeSpan)
        ];

        /// <summary>
        ///     Storage for the Configuration's contents.
        /// </summary>
        private readonly IDictionary<string, IConfigurationSetting> settings = new Dictionary<string, IConfigurationSetting>();

        /// <summary>
        ///     Known valid element names for the system configuration file.
        /// </summary>
        private readonly string[] validSettingElementNames = ["setting", "add"];

        /// <summary>
        ///     XmlReaderSettings used to define default behavour for all XmlReader instances.
        /// </summary>
        private readonly XmlReaderSettings xmlReaderSettings = new()
        {
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true
        };

        /// <summary>
        ///     Creates a new ConfigurationHelper for managing an XML Configuration file.
        /// </summary>
        public ConfigurationHelper(Type configurationObjectType)
        {
            // Null is rejected here so the later IsAssignableFrom check and
            // Activator.CreateInstance in LoadSettings always get a real type.
            if (configurationObjectType == null)
            {
                throw new ArgumentNullException(nameof(configurationObjectType));
            }

            // The type must implement IConfigurationSetting because LoadSettings casts each
            // created instance to it; an unrelated type would fail only at load time otherwise.
            if (!typeof(IConfigurationSetting).IsAssignableFrom(configurationObjectType))
            {
                throw new ArgumentException("Objects managed by this class must implement IConfigurationSetting",
                    nameof(configurationObjectType));
            }

            ConfigurationObjectType = configurationObjectType;
        }

        /// <summary>
        ///     Identifies the type of IConfigurationSetting object held by this instance.
        /// </summary>
        public Type ConfigurationObjectType { get; }

        /// <summary>
        ///     Identifies the file path that contains an IConfigurationSetting when loaded.
        /// </summary>
        public string ConfigurationFilePath { get; set; }

        /// <summary>
        ///     Identifies the file path that specifies the template configuration settings to be
        ///     used when loaded.
        /// </summary>
        public string TemplateFilePath { get; set; }

        /// <summary>
        ///     Identifies a function that will generate a string containing the template configuration
        ///     to be used when loaded.
        /// </summary>
        public Func<string> TemplateContentFactory { get; set; }

        /// <summary>
        ///     Identifies the IConfigurationCollection object reference that contains the
        ///     properties to be loaded.
        /// </summary>
        public IConfigurationCollection ConfigurationCollection { get; set; }

        /// <summary>
        ///     Identifies if this ConfigurationHelper has a valid instance loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        ///     Gets or sets the last loaded configuration file path.
        /// </summary>
        protected string LoadedApplicationConfigPath { get; set; }

        /// <summary>
        ///     Gets or sets the last loaded template configuration file path.
        /// </summary>
        protected string LoadedTemplateApplicationConfigPath { get; set; }

        /// <summary>
        ///     Gets or sets the last loaded template configuration file content.
        /// </summary>
        protected string LoadedTemplateApplicationConfigContent { get; set; }

        /// <summary>
        ///     Gets or sets the last loaded collection object.
        /// </summary>
        protected IConfigurationCollection LoadedConfigurationCollection { get; set; }

        /// <summary>
        ///     Checks if the given file is a valid configuration file.
        /// </summary>
        public bool IsValidConfigFile()
        {
            try
            {
                // Any read or parse failure, or a null path, yields false rather than an
                // exception; only a root named exactly "settings" counts as valid.
                return File.Exists(ConfigurationFilePath) &&
                       XDocument.Load(ConfigurationFilePath).Root.Name.LocalName ==
                       ConfigurationFileRootElementName;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Validates the given configuration file.
        /// </summary>
        protected virtual void EnsureValidConfigFile(XDocument configDocument)
        {
            // Only the root's local name is compared, so a namespaced "settings" root still
            // passes.
            if (configDocument.Root.Name.LocalName != ConfigurationFileRootElementName)
            {
                throw new ConfigurationException("configuration file root not called 'settings'");
            }
        }

        /// <summary>
        ///     Validates the given template.
        /// </summary>
        protected virtual void EnsureValidTemplate(XDocument templateDocument)
        {
            if (templateDocument.Root.Name.LocalName != ConfigurationFileRootElementName)
            {
                throw new ConfigurationException("template root not called 'settings'");
            }
        }

        /// <summary>
        ///     Returns an XmlReader object to be used to Load settings from the configuration file.
        /// </summary>
        protected XmlReader GetConfigurationFileReader()
        {
            if (ConfigurationFilePath != null)
            {

                // The existence test uses ConfigurationFilePath but the reader opens
                // LoadedApplicationConfigPath, which is set only by Load, so before Load this path
                // is null.
                var configurationFilePath = LoadedApplicationConfigPath;

                if (!File.Exists(configurationFilePath))
                {
                    throw new FileNotFoundException("Configuration file not found at '" + configurationFilePath +
                                                    "'.");
                }

                return XmlReader.Create(configurationFilePath, xmlReaderSettings);
            }

            throw new NotImplementedException("Missing required configuration file path factory");
        }

        /// <summary>
        ///     Returns a string containing the configuration template's content.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        protected string GetConfigurationFileTemplate()
        {
            // The content factory takes precedence over TemplateFilePath when both are set,
            // matching the order Load uses.
            if (TemplateContentFactory != null)
            {
                return TemplateContentFactory();
            }

            if (TemplateFilePath != null)
            {
                return File.ReadAllText(TemplateFilePath);
            }

            throw new NotImplementedException("Missing required template factory");
        }

        /// <summary>
        ///     Returns an XmlReader object to be used to Load settings from the configuration file.
        /// </summary>
        protected XmlReader GetConfigurationFileTemplateReader()
        {
            // The template is read fully into a string first, so factory and file sources go
            // through the same reader settings.
            return XmlReader.Create(new StringReader(GetConfigurationFileTemplate()), xmlReaderSettings);
        }

        /// <summary>
        ///     Provides the ability to take additional action when a property has been loaded.
        /// </summary>
        /// <param name="prop">Provides the property information.</param>
        /// <param name="setting">Provides the the setting object being reviewed.</param>
        protected virtual void OnLoadedObjectFromProperty(PropertyInfo prop, IConfigurationSetting setting)
        {
        }

        /// <summary>
        ///     Creates and returns a string representing a configuration file for the given configurationCollection.
        /// </summary>
        public static string CreateConfigurationFromCollection(IConfigurationCollection configurationCollection)
        {
            // Builds a file from the collection alone, without a template: one "setting" element
            // per readable and writable property of a supported type.
            var doc = new XDocument();
            var root = new XElement(ConfigurationFileRootElementName);

            foreach (var prop in configurationCollection.GetType().GetProperties())
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    // Enums are accepted in addition to ValidValueTypes; DateTime? properties are
                    // not written here even though Initialise can read them.
                    if (ValidValueTypes.Contains(prop.PropertyType) || typeof(Enum).IsAssignableFrom(prop.PropertyType))
                    {
                        var value = prop.GetValue(configurationCollection);

                        // Null values (such as null strings) are left out entirely rather than
                        // written as empty attributes.
                        if (value != null)
                        {
                            root.Add(
                                new XElement(DefaultSettingElementName,
                                    new XAttribute("key", prop.Name),
                                    new XAttribute("value", value.ToString())));
                        }
                    }
                }

            }

            doc.Add(root);

            return doc.ToString();
        }

        /// <summary>
        ///     Creates the configuration file from the application's current collection.
        /// </summary>
        public static void WriteConfiguration(Action<SettingConfigurationHelper> callBack)
        {
            // The helper starts with the working-directory "application.config" path, the
            // application's configuration and its template factory; the callback may override any
            // of these before loading.
            var suppliedHelper = new SettingConfigurationHelper
            {
                ConfigurationFilePath = Path.Combine(ApplicationManager.Instance.GetWorkingDirectory(), "application.config"),
                ConfigurationCollection = ApplicationManager.Instance.GetConfiguration(),
                TemplateContentFactory = ApplicationManager.Instance.GetConfigurationTemplate
            };

            callBack(suppliedHelper);

            // Load must precede Save, because Save throws unless IsLoaded is true; Load also
            // requires the configuration file to exist already.
            suppliedHelper.Load();
            suppliedHelper.Save();
        }
    }
}
