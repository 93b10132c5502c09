/*
 * Adds a Log4NetLevel property to each Serilog event, holding a bracketed label chosen from the
 * event's level, which output templates can reference by that name.
 */
namespace SYNOLIO.Mobile.Log
{
    using System;

    using Serilog.Core;
    using Serilog.Events;

    public class Log4NetLevelMapperEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var level = String.Empty;
            switch (logEvent.Level)
            {
                case LogEventLevel.Debug:
                    level = "[DEBUG]";
                    break;
                case LogEventLevel.Error:
                    level = "* [ERR]";
                    break;
                case LogEventLevel.Fatal:
                    level = "[FATAL]";
                    break;
                case LogEventLevel.Information:
                    level = "[Info]";
                    break;
                case LogEventLevel.Verbose:
                    level = "[ALL]";
                    break;
                case LogEventLevel.Warning:
                    level = "[WARN]";
                    break;
                // Any level outside the six named values throws rather than letting the event pass
                // without a label.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // If the event already carries a Log4NetLevel property, that value is kept rather than
            // overwritten.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Log4NetLevel", level));
        }
    }
}
