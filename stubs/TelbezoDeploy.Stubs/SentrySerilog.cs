// Stand-in for the Sentry.Serilog package: WriteTo.Sentry(o => ...) hands Serilog events to the Sentry SDK.
using Sentry;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog;

public class SentrySerilogOptions : SentryOptions
{
    public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
    public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
}

public static class SentrySinkExtensions
{
    public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configureOptions)
    {
        var options = new SentrySerilogOptions();
        configureOptions?.Invoke(options);
        var level = options.MinimumBreadcrumbLevel < options.MinimumEventLevel ? options.MinimumBreadcrumbLevel : options.MinimumEventLevel;
        return loggerConfiguration.Sink(new SentrySink(options), level);
    }
}

internal sealed class SentrySink(SentrySerilogOptions options) : ILogEventSink, IDisposable
{
    private IDisposable? _sdk;

    public void Emit(LogEvent logEvent)
    {
        // This stub starts the SDK lazily, on the first event and only when no SDK is enabled yet;
        // the real package starts it when the sink is set up, if a DSN is given.
        if (!SentrySdk.IsEnabled && !string.IsNullOrEmpty(options.Dsn))
            _sdk = SentrySdk.Init(options);
        var message = logEvent.RenderMessage();
        if (logEvent.Level >= options.MinimumEventLevel)
        {
            var evt = new SentryEvent(logEvent.Exception)
            {
                Message = new SentryMessage { Formatted = message, Message = logEvent.MessageTemplate.Text },
                Level = ToSentryLevel(logEvent.Level),
                Logger = GetContext(logEvent)
            };
            foreach (var p in logEvent.Properties)
                evt.SetExtra(p.Key, p.Value is ScalarValue s ? s.Value : p.Value.ToString());
            SentrySdk.CaptureEvent(evt);
        }
        if (logEvent.Level >= options.MinimumBreadcrumbLevel)
            SentrySdk.AddBreadcrumb(message, GetContext(logEvent), level: ToBreadcrumbLevel(logEvent.Level));
    }

    private static string? GetContext(LogEvent e) =>
        e.Properties.TryGetValue(Constants.SourceContextPropertyName, out var v) && v is ScalarValue { Value: string s } ? s : null;

    private static SentryLevel ToSentryLevel(LogEventLevel level) => level switch
    {
        LogEventLevel.Fatal => SentryLevel.Fatal,
        LogEventLevel.Error => SentryLevel.Error,
        LogEventLevel.Warning => SentryLevel.Warning,
        LogEventLevel.Information => SentryLevel.Info,
        _ => SentryLevel.Debug
    };

    private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level) => level switch
    {
        LogEventLevel.Fatal => BreadcrumbLevel.Fatal,
        LogEventLevel.Error => BreadcrumbLevel.Error,
        LogEventLevel.Warning => BreadcrumbLevel.Warning,
        LogEventLevel.Information => BreadcrumbLevel.Info,
        _ => BreadcrumbLevel.Debug
    };

    public void Dispose() => _sdk?.Dispose();
}
