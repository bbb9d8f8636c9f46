/*
 * Collects Serilog events, tags each with a client name and forwards them in per-client batches to
 * the registered ClientDeploySystem through its Log method. Emit only enqueues an entry and
 * restarts a 250 ms timer. When the timer fires, the queue is drained, grouped by client name into
 * LogMessage batches and sent. A system must be registered with Introduce before its entries can
 * be delivered; entries for names with no registered system are dequeued and dropped.
 */
using System.Collections.Concurrent;
using System.Timers;
using Google.Protobuf.WellKnownTypes;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Worker;

public class ClientDeploySystemLoggingAdaptorSink : ILogEventSink
{
    /// <summary>
    /// Acts as a debounce. It is not started in the constructor, and each Emit restarts it, so a
    /// flush happens 250 ms after the latest event.
    /// </summary>
    private readonly System.Timers.Timer _timer;
    private readonly ConcurrentDictionary<string, ClientDeploySystem> _systems = new();
    private readonly ConcurrentQueue<LogMessageEntry> _queue = new();

    public ClientDeploySystemLoggingAdaptorSink()
    {
        _timer = new System.Timers.Timer(250);
        _timer.Elapsed += Timer_Elapsed;
    }

    private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // Stopping first keeps the auto-resetting timer from firing again until the next Emit
        // restarts it.
        _timer.Stop();

        // message entries nach Client-namen in batches zusammenfassen
        var messages = new Dictionary<string, LogMessage>();
        while (_queue.TryDequeue(out var logMessageEntry))
        {
            if (!messages.TryGetValue(logMessageEntry.ClientName, out var message))
            {
                message = new LogMessage();
                messages.Add(logMessageEntry.ClientName, message);
            }

            message.Entries.Add(logMessageEntry);
        }

        // alle gepufferten LogEinträge verschicken
        // weil der Stream noch nicht geöffnet ist: Logset in Ruhe lassen
        // sollte kein Fehler sein wg. Race-Condition
        foreach (var (clientName, logMessage) in messages)
        {
            // Names without a registered system are skipped, so their entries are lost once
            // dequeued.
            if (_systems.TryGetValue(clientName, out var cds))
            {
                cds.Log(logMessage);
            }
        }
    }

    private void Trigger()
    {
        _timer.Stop();
        _timer.Start();
    }

    public void Introduce(ClientDeploySystem cds)
    {
        Log.Debug("Introduce cds: {client}", cds.ClientName);

        if (string.IsNullOrEmpty(cds?.ClientName))
        {
            return;
        }

        if (!cds.ClientName.Contains(cds.ClientName))
        {
            _ = _systems.TryAdd(cds.ClientName, cds);
            return;
        }

        _systems[cds.ClientName] = cds;
    }

    public void Remove(ClientDeploySystem cds)
    {
        Log.Debug("Remove cds: {client}", cds.ClientName);
        if (string.IsNullOrEmpty(cds?.ClientName))
        {
            return;
        }

        // Removes only when the registered entry is this same object, so a newer system registered
        // under the same name stays in place.
        if (_systems.TryGetValue(cds.ClientName, out var registered) && cds == registered)
        {
            _ = _systems.TryRemove(cds.ClientName, out _);
        }
    }

    public void Emit(LogEvent logEvent)
    {
        // The client name comes from the log context property "clientname", matched
        // case-insensitively. Only a string scalar value is used.
        var nameRaw = logEvent.Properties.Where(x => Constants.LogContextClientName.Equals(x.Key, StringComparison.OrdinalIgnoreCase))
            .Select(x => x.Value)
            .FirstOrDefault();

        var name = nameRaw is ScalarValue { Value: string value } ? value : string.Empty;

        // Without a name, the entry is attributed to whichever system the dictionary yields first.
        // With no systems the name stays empty, and the entry is later dropped because Introduce
        // never registers an empty name.
        if (string.IsNullOrEmpty(name) && _systems.Count > 0)
        {
            Log.Debug("fallback clientname from cds");
            name = _systems.First().Value.ClientName;
        }

        // Severity is the Serilog level's numeric value cast to LogSeverity.
        var logEntry = new LogMessageEntry
        {
            ClientName = name ?? string.Empty,
            Date = logEvent.Timestamp.ToTimestamp(),
            Message = logEvent.RenderMessage(),
            Severity = (LogSeverity)logEvent.Level
        };

        _queue.Enqueue(logEntry);

        Trigger();
    }
}
