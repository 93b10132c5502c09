using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Configuration
{
    /// <summary>
    ///     ConfigurationHelper provides generic typing of managed ConfigurationSetting objects.
    /// </summary>
    public class ConfigurationHelper<T> : ConfigurationHelper, IConfigurationHelper<T> where T : IConfigurationSetting, new()
    {
        /// <summary>
        ///     Creates a new ConfigurationHelper for managing an XML Configuration file.
        /// </summary>
        public ConfigurationHelper() : base(typeof(T))
        {
        }

        /// <summary>
        ///     Returns a collection of settings currently available in this instance.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        public IList<T> GetSettings()
        {
            // Throws through GetConfigurations if not loaded; the cast succeeds because every
            // stored setting was created from typeof(T).
            return GetConfigurations().Cast<T>().ToList();
        }

        /// <summary>
        ///     Updates the valuer of a specifc typed configuration for this instance.  Loaded instance is Saved
        ///     to file location.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        /// <exception cref="ArgumentException">If there is a mismatch of the object Key and property Key.</exception>
        public void UpdateSetting(T setting)
        {
            // Same precondition as Save, checked first so nothing is changed on an unloaded
            // instance.
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            // Find the property that matches the setting's key

            var prop = collection.GetType().GetProperty(setting.Key);

            if (prop == null)
            {
                throw new ArgumentException("Provided setting's key '" + setting.Key +
                                            "' does not match a property of this application's configuration.");
            }

            // SetValue needs setting.Value to already match the property type; a mismatch throws
            // ArgumentException and nothing is saved.
            prop.SetValue(collection, setting.Value);

            Save();
        }

        /// <summary>
        ///     Updates the value of a specific collection of typed configurations.  Loaded Instance is Saved
        ///     to file location.
        ///     Must have Loaded object before invoking.
        /// </summary>
        /// <exception cref="InvalidOperationException">If this object has not Loaded.</exception>
        /// <exception cref="ArgumentException">If there is a mismatch of the object Key and property Key.</exception>
        public void UpdateSettings(IList<T> settings)
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("Must Load before invoking this method.");
            }

            var collection = LoadedConfigurationCollection;

            // Properties set before a failing key stay changed in memory, but Save is not reached,
            // so the file keeps its old values.
            foreach (var setting in settings)
            {
                // Find the property that matches the setting's key

                var prop = collection.GetType().GetProperty(setting.Key);

                if (prop == null)
                {
                    throw new ArgumentException("Provided setting's key '" + setting.Key +
                                                "' does not match a property of this application's configuration.");
                }

                prop.SetValue(collection, setting.Value);
            }

            Save();
        }

        /// <summary>
        ///     Provide ability to take additional action when a property setting is being loaded.
        /// </summary>
        /// <param name="prop">Provides the property information.</param>
        /// <param name="setting">Provides the the setting object being reviewed.</param>
        protected sealed override void OnLoadedObjectFromProperty(PropertyInfo prop, IConfigurationSetting setting)
        {
            // The cast holds because settings are created from ConfigurationObjectType, which is
            // typeof(T) in this class.
            OnLoadedObjectFromProperty(prop, (T) setting);
        }

        /// <summary>
        ///     Provide ability to take additional action when a property setting is being loaded.
        /// </summary>
        /// <param name="prop">Provides the property information.</param>
        /// <param name="setting">Provides the the setting object being reviewed.</param>
        protected virtual void OnLoadedObjectFromProperty(PropertyInfo prop, T setting)
        {
        }
    }
}
