/*
 * OpenTelemetry log processor that, as each log record ends, adds the attributes produced by the
 * injected builder to the record's own attributes, then hands the record on to the base processor.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Logs;
using OpenTelemetry;
using OpenTelemetry.Logs;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Log
{
    public class CustomLogProcess : BaseProcessor<LogRecord>
    {
        private readonly IAttributesBuilder attributesBuilder;

        public CustomLogProcess(IAttributesBuilder attributesBuilder)
        {
            this.attributesBuilder = attributesBuilder;
        }

        public override void OnStart(LogRecord data)
        {
            base.OnStart(data);
        }

        public override void OnEnd(LogRecord data)
        {
            // Existing attributes stay first, and Build runs once for every record.
            data.Attributes = data.Attributes.Concat(this.attributesBuilder.Build()).ToList();
            base.OnEnd(data);
        }
    }
}
