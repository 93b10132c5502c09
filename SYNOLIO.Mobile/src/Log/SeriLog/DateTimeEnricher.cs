/*
 * Stamps each Serilog event with a CustomDate property: the local time at enrichment, formatted
 * with the en-US "G" pattern; an existing CustomDate is kept.
 */
namespace SYNOLIO.Mobile.Log.SeriLog
{
    using System;
    using System.Globalization;

    using Serilog.Core;
    using Serilog.Events;

    public class DateTimeEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var date = DateTime.Now.ToString("G", new CultureInfo("en-us"));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("CustomDate", date));
        }
    }
}
