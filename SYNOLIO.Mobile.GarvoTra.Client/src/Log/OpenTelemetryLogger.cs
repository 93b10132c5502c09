/*
 * Implements the app's ILogger on top of Microsoft.Extensions.Logging with OpenTelemetry. Logs go
 * to the configured endpoint's /v1/logs and traces go to /v1/traces over OTLP protobuf, and both
 * are also written to the console. The lift metrics exporter is started alongside them. The
 * constructor registers the logging pipeline into a service collection, builds the tracer provider
 * and creates the metrics exporter. Only then does it build the service provider and resolve the
 * typed logger that every Log method writes through. Extra info passed to the Log methods becomes
 * a logging scope, which IncludeScopes turns into log attributes, and ActivityProcessor stamps
 * builder attributes on each finished trace activity.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Logs;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Logs;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using System.Diagnostics;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Log;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace SYNOLIO.Mobile.GarvoTra.Client.Log
{
    public class OpenTelemetryLogger : SYNOLIO.Mobile.Log.ILogger, IDisposable
    {
        public bool IsDisposed { get; private set; }
        private TracerProvider tracerProvider;
        private readonly LiftMetricsOtlpExporter liftMetricsExporter;
        private ServiceProvider serviceProvider;
        private Microsoft.Extensions.Logging.ILogger<OpenTelemetryLogger> logger;
        private readonly IApplicationBootstrapper applicationBootstrapper;
        /// <summary>
        /// This name is used as the service name for logs, traces and lift metrics, and as the only
        /// ActivitySource name the tracer listens to. Its initializer runs before the constructor
        /// body calls InitTracing.
        /// </summary>
        private string serviceName = "GarvoTraApp";
        private readonly Logs.IAttributesBuilder attributesBuilder;
        private readonly ICrashReportService crashReportService;

        public OpenTelemetryLogger(IAttributesBuilder attributesBuilder, IApplicationBootstrapper applicationBootstrapper, ICrashReportService crashReportService) {
            this.attributesBuilder = attributesBuilder;
            this.crashReportService = crashReportService;
            this.applicationBootstrapper = applicationBootstrapper;
            ServiceCollection serviceCollection = new ServiceCollection();
            InitLogging(serviceCollection);
            InitTracing();
            liftMetricsExporter = new LiftMetricsOtlpExporter(
                applicationBootstrapper.GetConfiguration().OpenTelemetryEndpoint,
                applicationBootstrapper.GetConfiguration().OpenTelemetryToken,
                applicationBootstrapper.ApplicationVersion,
                serviceName);
            // The provider is built after InitLogging so that the OpenTelemetry logging
            // registrations are part of it.
            serviceProvider = serviceCollection.BuildServiceProvider();
            logger = serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILogger<OpenTelemetryLogger>>();
        }

        public async Task SendCrashLogs()
        {
            // A null report or a count of zero does nothing. Otherwise each stored exception is
            // logged as unhandled under the report's user. The store is cleared only after the
            // loop finishes, so an exception thrown while logging leaves it in place.
            CrashReport crashReport = await crashReportService.LoadCrashReportAsync();
            if (crashReport?.ReportCount > 0)
            {
                foreach (var crash in crashReport.Exceptions)
                {
                    LogException(crash, ExceptionType.Unhandled, crashReport.User);
                }

                crashReportService.Clear();
            }
        }

        public void Dispose() {
            IsDisposed = true;
            // Disposal order is the metrics exporter first, then the service provider that owns
            // the logging pipeline, then the tracer provider.
            liftMetricsExporter?.Dispose();
            serviceProvider.Dispose();
            tracerProvider.Dispose();
        }

        public void Flush()
        {
        }

        public void LogError(string error, Dictionary<string, string>? extraInfo = null) {
            // Every call gets a fresh random RequestId. Dictionary.Add throws ArgumentException if
            // extraInfo also contains a RequestId key.
            Dictionary<string, object?> scopeParams = new Dictionary<string, object?> { { "RequestId", Guid.NewGuid().ToString() } };
            if (extraInfo != null && extraInfo.Count > 0) {
                foreach (var info in extraInfo) {
                    // IsAnrEvent is stored as a bool so it is exported as a boolean attribute.
                    // bool.Parse throws FormatException for any value other than true or false,
                    // compared case-insensitively.
                    if (info.Key == "IsAnrEvent") {
                        scopeParams.Add(info.Key, bool.Parse(info.Value));
                    } else {
                        scopeParams.Add(info.Key, info.Value);
                    }
                }
            }
            using (logger?.BeginScope(scopeParams)) {
                logger?.LogError("{Error}", error);
            }
        }

        public void LogException(
            Exception exception,
            string caller = null,
            Dictionary<string, string>? extraInfo = null,
            IReadOnlyList<string> attachments = null,
            bool unhandled = false
        ) {
            // Maps unhandled to ExceptionType.Unhandled and forwards extraInfo with no affected
            // user.
            LogException(exception, unhandled ? ExceptionType.Unhandled : ExceptionType.Handled, null, extraInfo);
        }

        public void LogException(Exception exception, ExceptionType exceptionType, string? affectedUser = null, Dictionary<string, string>? extraInfo = null) {
            // IsCrashEvent is true only for ExceptionType.Unhandled. The fixed keys are added with
            // Add, so ArgumentException is thrown if extraInfo contains RequestId or IsCrashEvent,
            // or contains LoggedInUser together with a non-empty affectedUser.
            Dictionary<string, object?> scopeParams = new() { { "RequestId", Guid.NewGuid().ToString() }, {"IsCrashEvent", exceptionType == ExceptionType.Unhandled} };
            if (extraInfo != null && extraInfo.Count > 0) {
                foreach (KeyValuePair<string, string> info in extraInfo) {
                        scopeParams.Add(info.Key, info.Value);
                }
            }
            if (!string.IsNullOrEmpty(affectedUser))
                scopeParams.Add("LoggedInUser", affectedUser);
            using (logger?.BeginScope(scopeParams)) {
                // A null message means the record carries the exception alone.
                logger?.LogError(exception, null);
            }
        }

        public void LogMessage(string message, Dictionary<string, string>? extraInfo = null) {
            // Null extraInfo becomes an empty scope. Values are cast to object so they fit the
            // scope dictionary.
            var scopeParams = extraInfo?.ToDictionary(
                                kvp => kvp.Key,
                                kvp => (object?)kvp.Value
                              );
            using (logger?.BeginScope(scopeParams ?? new Dictionary<string, object?>()))
            {
                logger?.LogInformation("{Message}", message);
            }
        }

        public void LogMessage(string message, string threadId)
        {
            LogMessage(message);
        }

        public void LogMessage(string message)
        {
            logger?.LogInformation(message, null, null);
        }

        public void PerformCleanup()
        {
        }

        private void InitTracing()
        {
            // Records only ActivitySources named serviceName plus outgoing HttpClient calls.
            // ActivityProcessor is added before the exporters, so its tags are already on each
            // activity when it is exported.
            tracerProvider = Sdk.CreateTracerProviderBuilder()
                .AddSource(serviceName)
                .SetResourceBuilder(ResourceBuilder.CreateDefault().AddService(serviceName, serviceVersion: applicationBootstrapper.ApplicationVersion))
                .AddHttpClientInstrumentation()
                .AddProcessor(new ActivityProcessor(attributesBuilder))
                .AddConsoleExporter()
                .AddOtlpExporter(opt =>
                {
                    opt.Protocol = OtlpExportProtocol.HttpProtobuf;
                    // Trace export appends "/v1/traces" to the configured endpoint, as log export
                    // below appends "/v1/logs" itself.
                    opt.Endpoint = new Uri(applicationBootstrapper.GetConfiguration().OpenTelemetryEndpoint + "/v1/traces");
                    opt.HttpClientFactory = CreateTelemetryHttpClient;
                })
                .Build();
        }

        private void InitLogging(ServiceCollection serviceCollection)
        {
            serviceCollection.AddLogging(builder =>
            {
                builder.AddOpenTelemetry(opt =>
                {
                    opt.SetResourceBuilder(ResourceBuilder.CreateDefault().AddService(serviceName,
                        serviceVersion: applicationBootstrapper.ApplicationVersion));
                    // With ParseStateValues and IncludeScopes on, the {Error} and {Message}
                    // template values and the scope dictionaries become attributes on each log
                    // record.
                    opt.ParseStateValues = true;
                    opt.IncludeFormattedMessage = true;
                    opt.IncludeScopes = true;
                    opt.AddProcessor(new CustomLogProcess(attributesBuilder));
                    opt.AddConsoleExporter();
                    opt.AddOtlpExporter(a =>
                    {
                        a.Protocol = OtlpExportProtocol.HttpProtobuf;
                        a.Endpoint = new Uri(applicationBootstrapper.GetConfiguration().OpenTelemetryEndpoint + "/v1/logs");
                        a.HttpClientFactory = CreateTelemetryHttpClient;
                    });
                });
            });
        }

        private HttpClient CreateTelemetryHttpClient()
        {
            // A new client is created on each call, with a 10-second timeout and the Basic token
            // header. An empty token still produces the header "Basic ".
            HttpClient client = new()
            {
                Timeout = TimeSpan.FromSeconds(10),
                DefaultRequestHeaders =
                {
                    { "Authorization", $"Basic {applicationBootstrapper.GetConfiguration().OpenTelemetryToken}" }
                }
            };
            return client;
        }
    }
}

namespace SYNOLIO.Mobile.GarvoTra.Client.Logs
{
    public class ActivityProcessor(IAttributesBuilder attributesBuilder): BaseProcessor<Activity>
    {
        public override void OnStart(Activity data)
        {
            base.OnStart(data);
        }

        public override void OnEnd(Activity data)
        {
            // Build is called on every activity end, so the values reflect the device and user at
            // that moment. SetTag overwrites any existing tag with the same key.
            foreach (var attribute in attributesBuilder.Build())
            {
                data.SetTag(attribute.Key, attribute.Value);
            }

            base.OnEnd(data);
        }
    }
}
