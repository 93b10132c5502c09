namespace SYNOLIO.Mobile.Client.Log
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SYNOLIO.Mobile.Log;

    /// <summary>
    /// Class AppCenterLogger.
    /// Implements the <see cref="SYNOLIO.Mobile.Log.ILogger" />
    /// </summary>
    /// <seealso cref="SYNOLIO.Mobile.Log.ILogger" />
    public abstract class AppCenterLogger : ILogger
    {
        /// <summary>
        /// The maximum length of an event property's value.
        /// </summary>
        public const int MaxEventPropertyNameLength = 125;

        /// <summary>
        /// Gets the maximum number of custom properties allowed on an event.
        /// </summary>
        public int MaxEventPropertyCount { get; set; } = 20;

        /// <summary>
        /// Gets the maximum length of a custom property value.
        /// </summary>
        public int MaxEventPropertyValueLength { get; set; } = 125;

        /// <summary>
        /// Gets the message property name.
        /// </summary>
        public string MessagePropertyName { get; set; } = "message";

        /// <summary>
        /// Gets the message split property string format.
        /// </summary>
        public string MessageSplitPropertyStringFormat { get; set; } = "message[{0}]";

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed { get; }
        
        /// <summary>
        /// Tracks an event with the given event name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        protected abstract void TrackEvent(string eventName, IDictionary<string, string> properties = null);
        
        /// <summary>
        /// Tracks an exception as an error event.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="attachments">The attachments.</param>
        /// <param name="properties">The properties.</param>
        protected abstract void TrackError(
            Exception exception,
            Dictionary<string, string> properties = null,
            IReadOnlyList<string> attachments = null);
        
        /// <summary>
        /// Logs the message information.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="threadId">The thread identifier.</param>
        public void LogMessage(
            string message,
            string threadId)
        {
            if (!this.IsLoggingLevelAtLeast(AppCenterIntegration.ConfigurationLogLevel.Info))
            {
                return;
            }

            var properties = new Dictionary<string, string>
            {
                // Set the type of this message (used for Azure Stream Analytics filtering).
                { 
                    "type", 
                    nameof(this.LogMessage)
                },
                { 
                    "threadId", 
                    threadId
                }
            };
            this.AddMessage(properties, message);
            this.TrackEvent(this.GetLoggerEventName(), properties);
        }
        
        /// <summary>
        /// Logs an event with App Center.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public void LogMessage(string message)
        {
            if (!this.IsLoggingLevelAtLeast(AppCenterIntegration.ConfigurationLogLevel.Info))
            {
                return;
            }

            var properties = new Dictionary<string, string>
            {
                // Set the type of this message (used for Azure Stream Analytics filtering).
                { "type", nameof(this.LogMessage) }
            };

            this.AddMessage(properties, message);
            this.TrackEvent(this.GetLoggerEventName(), properties);
        }

        /// <summary>
        /// Logs an error to App Center.
        /// </summary>
        /// <param name="error">The error to log.</param>
        /// <param name="extraInfo">Additional information</param>
        public void LogError(
            string error,
            Dictionary<string, string> extraInfo = null)
        {
            if (!this.IsLoggingLevelAtLeast(AppCenterIntegration.ConfigurationLogLevel.Error))
            {
                return;
            }

            var properties = new Dictionary<string, string>
            {
                // Set the type of this message (used for Azure Stream Analytics filtering).
                { "type", nameof(this.LogError) }
            };

            if (extraInfo?.Count > 0)
            {
                foreach (var item in extraInfo)
                {
                    properties[item.Key] = item.Value;
                }
            }

            this.AddMessage(properties, error);
            this.TrackEvent(this.GetLoggerEventName(), properties);
        }

        /// <summary>
        /// Logs an exception to App Center.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="caller">The originally calling method name.</param>
        /// <param name="extraInfo">An extra info dictionary to log.</param>
        /// <param name="attachments">The attachments.</param>
        /// <param name="unhandled">if set to <c>true</c> [unhandled].</param>
        public void LogException(
            System.Exception exception,
            string caller = null,
            Dictionary<string, string> extraInfo = null,
            IReadOnlyList<string> attachments = null,
            bool unhandled = false)
        {
            if (!ApplicationManager.IsInitialised ||
                !(ApplicationManager.Instance?.GetConfiguration() is AppCenterIntegration.IConfigurationCollection))
            {
                return;
            }

            var properties = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(caller))
            {
                properties["Method"] = caller;
            }

            if (extraInfo?.Count > 0)
            {
                foreach (var item in extraInfo)
                {
                    properties[item.Key] = item.Value;
                }
            }

            if (exception is MobileException mobileException)
            {
                if (mobileException.Parameters?.Count > 0)
                {
                    mobileException.Parameters.ToList().ForEach(p => properties[p.Key] = p.Value);
                }
            }

            this.TrackError(exception, properties, attachments);
        }

        /// <summary>
        /// Flush the logger.
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Performs the cleanup.
        /// </summary>
        public void PerformCleanup()
        {
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Gets the name of the logger event.
        /// </summary>
        /// <returns>System.String.</returns>
        protected virtual string GetLoggerEventName()
        {
            return nameof(AppCenterLogger);
        }

        /// <summary>
        /// Determines whether the current configured log level is greater that or equal too the specified log level.
        /// </summary>
        /// <param name="requiredLogLevel">The required log level.</param>
        /// <returns><c>true</c> if the configured log level is a higher or the same level as <paramref name="requiredLogLevel" />, <c>false</c> otherwise.</returns>
        protected bool IsLoggingLevelAtLeast(AppCenterIntegration.ConfigurationLogLevel requiredLogLevel)
        {
            if (!ApplicationManager.IsInitialised)
            {
                return false;
            }

            if (ApplicationManager.Instance.GetConfiguration() is AppCenterIntegration.IConfigurationCollection appCenterConfiguration)
            {
                if (requiredLogLevel >= appCenterConfiguration.AppCenterLogLevel)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddMessage(Dictionary<string, string> properties, string fullMessage)
        {
            properties.Add(this.MessagePropertyName, fullMessage);
            if (fullMessage.Length > this.MaxEventPropertyValueLength)
            {
                var chunks = this.MessageToArray(fullMessage, this.MaxEventPropertyValueLength);
                properties[this.MessagePropertyName] = chunks[0];
                for (int i = 0; i < chunks.Length; i++)
                {
                    string chunk = chunks[i];
                    if (properties.Count >= this.MaxEventPropertyCount)
                    {
                        break;
                    }

                    properties.Add(
                        string.Format(
                            this.MessageSplitPropertyStringFormat,
                            i),
                        chunk);
                }
            }
        }

        /// <summary>
        /// Validates the dictionary lengths.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public static Dictionary<string, string> EnrichProperties(Dictionary<string, string> properties)
        {
            var enrichedProperties = (properties?.Take(19).Select(p => (p.Key, DecreaseToMaxLength(p.Value))).ToList() ?? new List<(string Key, string Value)>());

            return enrichedProperties.ToDictionary(p => p.Key, p => p.Item2);
        }

        private static string DecreaseToMaxLength(string value)
        {
            try
            {
                if(value == null || value.Length <= MaxEventPropertyNameLength)
                {
                    return value;
                }

                return value.Substring(0, MaxEventPropertyNameLength);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Messages to array based on a specified length.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="maxLengthPerElement">The maximum length per element.</param>
        private string[] MessageToArray(string message, int maxLengthPerElement)
        {
            var list = new List<string>();
            for (var row = 0; row < message.Length; row += maxLengthPerElement)
            {
                var count = Math.Min(maxLengthPerElement, message.Length - row);
                list.Add(message.Substring(row, count));
            }

            return list.ToArray();
        }
    }
}
