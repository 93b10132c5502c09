/*
 * Loads, updates and saves configuration settings kept at ConfigurationFilePath, with a template
 * path or content factory for the defaults and an IsLoaded flag to report state. The generic form
 * adds typed access for one settings type.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Configuration
{
    public interface IConfigurationHelper
    {
        Type ConfigurationObjectType { get; }
        string ConfigurationFilePath { get; set; }
        string TemplateFilePath { get; set; }
        Func<string> TemplateContentFactory { get; set; }
        IConfigurationCollection ConfigurationCollection { get; set; }
        bool IsLoaded { get; }

        IList<IConfigurationSetting> GetConfigurations();

        void Initialise();
        void Load();
        void Save();
        void Update(IConfigurationSetting configuration);
        void Update(IList<IConfigurationSetting> configurations);
    }

    /// <summary>
    /// T must implement IConfigurationSetting and have a public parameterless constructor, so an
    /// implementation can create settings with new T().
    /// </summary>
    public interface IConfigurationHelper<T> : IConfigurationHelper where T : IConfigurationSetting, new()
    {
        IList<T> GetSettings();

        void UpdateSetting(T setting);
        void UpdateSettings(IList<T> settings);
    }
}
