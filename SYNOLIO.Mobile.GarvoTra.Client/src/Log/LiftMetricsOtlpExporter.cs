/*
 * Periodically pushes lift-event counters to an OpenTelemetry collector as OTLP/HTTP JSON metrics.
 * A 60-second timer, or a call to TriggerBaseline, goes through TryStartExport, which lets only
 * one background export run at a time. ExportAsync takes a snapshot from LiftMetricsService and
 * skips the send when every counter is zero; otherwise it builds the JSON with BuildJsonPayload
 * and POSTs it. On a non-success response or an exception the snapshot is passed to
 * LiftMetricsService.ReAddSnapshot, and only a successful send moves the window start kept in
 * previousFlushNanos. The most recently constructed exporter is published through the static
 * Instance until it is disposed.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;

namespace SYNOLIO.Mobile.GarvoTra.Client.Log;

internal sealed class LiftMetricsOtlpExporter : IDisposable
{
    private readonly string endpoint;
    private readonly string? authHeader;
    private readonly string serviceVersion;
    private readonly string serviceName;
    private readonly HttpClient httpClient;
    private readonly Timer timer;
    private bool disposed;
    /// <summary>
    /// Holds 0 when no export is running and 1 while one is. It is changed only through
    /// Interlocked, so the timer thread and TriggerBaseline callers agree on its value.
    /// </summary>
    private int exportInFlight;
    /// <summary>
    /// Holds the flush time of the last successful send in Unix nanoseconds. It stays 0 until the
    /// first success, which makes ExportAsync fall back to a 60-second window.
    /// </summary>
    private long previousFlushNanos;

    /// <summary>
    /// Each constructor sets this, so a second exporter replaces the first. Dispose clears it only
    /// if it still points at the exporter being disposed.
    /// </summary>
    internal static LiftMetricsOtlpExporter? Instance { get; private set; }
    /// <summary>
    /// Holds the exception from the latest background export that threw. A non-success HTTP status
    /// returns false and does not set it.
    /// </summary>
    internal Exception? LastExportError { get; private set; }

    internal LiftMetricsOtlpExporter(
        string otlpEndpoint,
        string? token,
        string serviceVersion,
        string serviceName)
    {
        // Trailing slashes are dropped before the path is added, so both "base/" and "base" become
        // "base/v1/metrics".
        this.endpoint = otlpEndpoint.TrimEnd('/') + "/v1/metrics";
        // A null or empty token means no Authorization header is sent. Any other token is sent as
        // given after "Basic ", with no further encoding.
        this.authHeader = string.IsNullOrEmpty(token) ? null : "Basic " + token;
        this.serviceVersion = serviceVersion;
        this.serviceName = serviceName;
        this.httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        // The first tick comes 60 seconds after construction and then every 60 seconds, each on a
        // thread-pool thread.
        this.timer = new Timer(
            OnTimerFired,
            null,
            TimeSpan.FromSeconds(60),
            TimeSpan.FromSeconds(60));
        LiftMetricsOtlpExporter.Instance = this;
    }

    private void OnTimerFired(object? state)
    {
        TryStartExport();
    }

    internal static void TriggerBaseline()
    {
        Instance?.TryStartExport();
    }

    private void TryStartExport()
    {
        // This atomically swaps 0 for 1. If an export is already running, the request is dropped
        // rather than queued, and the counts wait for the next tick or trigger.
        if (Interlocked.CompareExchange(ref exportInFlight, 1, 0) != 0)
            return;
        // The task is not awaited. Failures are caught inside it and recorded in LastExportError,
        // and the finally always resets the flag so later ticks can export again.
        _ = Task.Run(async () =>
        {
            try
            {
                await ExportAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LastExportError = ex;
            }
            finally
            {
                Interlocked.Exchange(ref exportInFlight, 0);
            }
        });
    }

    internal async Task<bool> ExportAsync()
    {
        // The millisecond clock is scaled to nanoseconds, e.g. 120,000 ms becomes 120,000,000,000
        // ns. With no earlier success the window starts 60 s before that, at 60,000,000,000. After
        // a successful send at that flush, the next window starts at 120,001,000,000.
        long flushNanos = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1_000_000L;
        // startTimeUnixNano = previous flush + 1ms (cumulative window start).
        long startNanos = previousFlushNanos > 0
            ? previousFlushNanos + 1_000_000L
            : flushNanos - 60_000_000_000L;

        // From here on, each path that does not end in a successful send passes this snapshot to
        // ReAddSnapshot.
        LiftMetricsSnapshot snapshot = LiftMetricsService.GetSnapshotAndReset();

        // An all-zero snapshot returns true without making a request, so the initialized gauge is
        // not sent either. previousFlushNanos also stays unchanged, which widens the next window.
        if (snapshot.Received == 0 && snapshot.Matched == 0 && snapshot.Unmatched == 0
            && snapshot.Synced == 0 && snapshot.Blocked == 0)
        {
            return true;
        }

        byte[] jsonBytes = BuildJsonPayload(snapshot, startNanos, flushNanos);

        using HttpRequestMessage request = new(HttpMethod.Post, endpoint);
        request.Content = new ByteArrayContent(jsonBytes);
        // The body is declared as UTF-8 JSON to match what Utf8JsonWriter produces, and OTLP/HTTP
        // receivers choose JSON decoding from this content type.
        request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        if (authHeader is not null)
            request.Headers.TryAddWithoutValidation("Authorization", authHeader);

        try
        {
            using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
            // Only a 2xx status advances the window. Any other status hands the counts back and
            // returns false without throwing.
            if (response.IsSuccessStatusCode)
            {
                previousFlushNanos = flushNanos;
                return true;
            }
            LiftMetricsService.ReAddSnapshot(snapshot);
            return false;
        }
        catch
        {
            // Network errors and the 30-second timeout end up here. The snapshot is handed back
            // and the exception is rethrown, and TryStartExport then records it in
            // LastExportError.
            LiftMetricsService.ReAddSnapshot(snapshot);
            throw;
        }
    }

    /// <summary>
    /// Writes one resourceMetrics entry holding the service resource attributes, one scope and six
    /// metrics. Every data point carries the snapshot's Tags as its attributes.
    /// </summary>
    private byte[] BuildJsonPayload(LiftMetricsSnapshot snapshot, long startNanos, long flushNanos)
    {
        using MemoryStream ms = new();
        using (var w = new System.Text.Json.Utf8JsonWriter(ms))
        {
            KeyValuePair<string, object?>[] tags = snapshot.Tags;
            w.WriteStartObject();
            w.WritePropertyName("resourceMetrics");
            w.WriteStartArray();
            {
                w.WriteStartObject();
                w.WritePropertyName("resource");
                w.WriteStartObject();
                w.WritePropertyName("attributes");
                w.WriteStartArray();
                {
                    WriteStringKv(w, "service.name", serviceName);
                    WriteStringKv(w, "service.version", serviceVersion);
                }
                w.WriteEndArray();
                w.WriteEndObject();

                w.WritePropertyName("scopeMetrics");
                w.WriteStartArray();
                {
                    w.WriteStartObject();
                    w.WritePropertyName("scope");
                    w.WriteStartObject();
                    w.WriteString("name", "GarvoTraApp.LiftMetrics");
                    w.WriteString("version", "1.0");
                    w.WriteEndObject();

                    w.WritePropertyName("metrics");
                    w.WriteStartArray();
                    {
                        // The gauge is always 1 at flushNanos. Each sum then gets two data points,
                        // a 0 at startNanos and the snapshot count at flushNanos, and both share
                        // startNanos as their start time.
                        WriteGauge(w, "garvotra.lift.service.initialized",
                            "Always 1 — confirms the lift metrics service is running and exporting",
                            1, tags, flushNanos);
                        WriteSum(w, "garvotra.lift.received",
                            "Hardware lift events received by Mobile (hardware path only; manual lift completions do not increment this counter)",
                            tags, startNanos, (startNanos, 0), (flushNanos, snapshot.Received));
                        WriteSum(w, "garvotra.lift.matched",
                            "Lift events matched to a route visit (hardware auto-match and driver manual-match)",
                            tags, startNanos, (startNanos, 0), (flushNanos, snapshot.Matched));
                        WriteSum(w, "garvotra.lift.unmatched",
                            "Lift events sent to ERP without a route-visit match",
                            tags, startNanos, (startNanos, 0), (flushNanos, snapshot.Unmatched));
                        WriteSum(w, "garvotra.lift.synced",
                            "Lift events uploaded to ERP (includes manual lift completions)",
                            tags, startNanos, (startNanos, 0), (flushNanos, snapshot.Synced));
                        WriteSum(w, "garvotra.lift.blocked",
                            "Lift events skipped because they belong to a different active route",
                            tags, startNanos, (startNanos, 0), (flushNanos, snapshot.Blocked));
                    }
                    w.WriteEndArray();
                    w.WriteEndObject();
                }
                w.WriteEndArray();
                w.WriteEndObject();
            }
            w.WriteEndArray();
            w.WriteEndObject();
            // Flush pushes the buffered bytes into the MemoryStream before ToArray reads it.
            w.Flush();
        }

        return ms.ToArray();
    }

    private static void WriteStringKv(System.Text.Json.Utf8JsonWriter w, string key, string? value)
    {
        w.WriteStartObject();
        w.WriteString("key", key);
        w.WritePropertyName("value");
        w.WriteStartObject();
        // A null value becomes an empty stringValue, so every attribute is written as a string.
        w.WriteString("stringValue", value ?? string.Empty);
        w.WriteEndObject();
        w.WriteEndObject();
    }

    private static void WriteAttributesFromTags(System.Text.Json.Utf8JsonWriter w, KeyValuePair<string, object?>[] tags)
    {
        // A null Tags array leaves the attributes array empty instead of failing.
        if (tags is null) return;
        foreach (KeyValuePair<string, object?> kv in tags)
        {
            // Each tag value is turned into text with ToString, and null values end up as empty
            // strings in WriteStringKv.
            WriteStringKv(w, kv.Key, kv.Value?.ToString());
        }
    }

    private static void WriteGauge(System.Text.Json.Utf8JsonWriter w, string name, string description, long value,
        KeyValuePair<string, object?>[] tags, long nowNanos)
    {
        w.WriteStartObject();
        w.WriteString("name", name);
        w.WriteString("description", description);
        w.WritePropertyName("gauge");
        w.WriteStartObject();
        w.WritePropertyName("dataPoints");
        w.WriteStartArray();
        w.WriteStartObject();
        w.WritePropertyName("attributes");
        w.WriteStartArray();
        WriteAttributesFromTags(w, tags);
        w.WriteEndArray();
        // 64-bit integers are written as decimal strings, which is the form the OTLP JSON encoding
        // uses for int64 fields.
        w.WriteString("timeUnixNano", nowNanos.ToString());
        w.WriteString("asInt", value.ToString());
        w.WriteEndObject();
        w.WriteEndArray();
        w.WriteEndObject();
        w.WriteEndObject();
    }

    private static void WriteSum(System.Text.Json.Utf8JsonWriter w, string name, string description,
        KeyValuePair<string, object?>[] tags, long startNanos, params (long Start, long Value)[] points)
    {
        w.WriteStartObject();
        w.WriteString("name", name);
        w.WriteString("description", description);
        w.WritePropertyName("sum");
        w.WriteStartObject();
        w.WritePropertyName("dataPoints");
        w.WriteStartArray();
        // The point's Start is written as timeUnixNano, its own time, while startNanos is the same
        // window start for every point.
        foreach ((long pointStartNanos, long pointValue) in points)
        {
            w.WriteStartObject();
            w.WritePropertyName("attributes");
            w.WriteStartArray();
            WriteAttributesFromTags(w, tags);
            w.WriteEndArray();
            w.WriteString("startTimeUnixNano", startNanos.ToString());
            w.WriteString("timeUnixNano", pointStartNanos.ToString());
            w.WriteString("asInt", pointValue.ToString());
            w.WriteEndObject();
        }
        w.WriteEndArray();
        // Marking the sum cumulative and monotonic makes a backend read each point as a running
        // total since startTimeUnixNano.
        w.WriteString("aggregationTemporality", "AGGREGATION_TEMPORALITY_CUMULATIVE");
        w.WriteBoolean("isMonotonic", true);
        w.WriteEndObject();
        w.WriteEndObject();
    }

    public void Dispose()
    {
        // Repeat calls return here and do nothing.
        if (disposed) return;
        disposed = true;
        if (LiftMetricsOtlpExporter.Instance == this)
            LiftMetricsOtlpExporter.Instance = null;
        // The finally makes sure the HttpClient is disposed even if disposing the timer throws.
        try { timer.Dispose(); }
        finally { httpClient.Dispose(); }
    }
}
