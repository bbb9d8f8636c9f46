/*
 * Owns the running ClientDeploySystem workers, keyed by client name, and drives their life cycle.
 * Add logs a new worker in, rejects failed logins and duplicate names, then registers and starts
 * the worker and sends a "Connected" feature count on success. When a worker raises
 * OnRequireRestart, the manager cancels its shared token after five seconds and disposes every
 * worker. Callers read that token through GetCancellationToken, and the next Add replaces its
 * source with a fresh one.
 */
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf.WellKnownTypes;
using OneOf;
using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Worker;

public class ClientDeploySystemManager : IAsyncDisposable
{
    private readonly Func<ClientDeploySystem> _clientDeploySystemFactory;
    private readonly ILogger<ClientDeploySystemManager> _logger;
    private readonly Dictionary<string, ClientDeploySystem> _clientDeploySystems;
    /// <summary>
    /// This source is replaced on every Add, so a token fetched earlier stays tied to the older
    /// source.
    /// </summary>
    private CancellationTokenSource _internalDelayCancellationTokenSource;

    public ClientDeploySystemManager(Func<ClientDeploySystem> clientDeploySystemFactory, ILogger<ClientDeploySystemManager> logger)
    {
        _clientDeploySystemFactory = clientDeploySystemFactory;
        _logger = logger;
        _clientDeploySystems = [];
        _internalDelayCancellationTokenSource = new();
    }

    public CancellationToken GetCancellationToken()
    {
        return _internalDelayCancellationTokenSource.Token;
    }

    public int CdsCount => _clientDeploySystems.Count;

    public void SendToServer(string clientName, object message)
    {
        // An unknown client name is only logged; the message is not queued or retried.
        if (_clientDeploySystems.TryGetValue(clientName, out var worker))
        {
            worker.SendToServer(message);
        }
        else
        {
            _logger.LogError("SendToServer: Client '{clientName}' not found", clientName);
        }
    }

    /// <summary>
    /// Returns the first worker the dictionary yields, or null when none is registered.
    /// </summary>
    public ClientDeploySystem? GetSystem()
    {
        return _clientDeploySystems.Values.FirstOrDefault();
    }

    public async Task<OneOf<bool, ErrorResponse>> Add(OneOf<string, X509Certificate2> authInfo, CancellationToken cancellationToken)
    {
        // Tokens handed out after this call are not cancelled, even if a restart cancelled the
        // previous source.
        _internalDelayCancellationTokenSource = new();

        var clientDeploySystem = _clientDeploySystemFactory();
        var prepareResult = await clientDeploySystem.Login(authInfo, cancellationToken);   // reg. client
        // The certificate is disposed right after login whatever the login result, so the caller
        // must not use it afterwards.
        if (authInfo.IsT1)
        {
            authInfo.AsT1.Dispose();
        }
        // Each early return resets a worker that was never added to the dictionary or subscribed
        // to events.
        if (prepareResult.IsT1)  // ClientNotFound, InvalidToken
        {
            _logger.LogInformation("prepare: {error}", prepareResult.AsT1.GetErrorMessage());
            await clientDeploySystem.Reset();
            return prepareResult;
        }

        if (prepareResult.AsT0 is false)
        {
            _logger.LogWarning("prepare failed");

            await clientDeploySystem.Reset();
            return prepareResult;
        }

        // prüfen ob Worker2 bereits gestartet
        if (_clientDeploySystems.ContainsKey(clientDeploySystem.ClientName))
        {
            _logger.LogInformation("skip a new worker for {clientName}, already started",
                clientDeploySystem.ClientName);

            await clientDeploySystem.Reset();

            // A name already present wins: the new worker is reset and an error response is
            // returned instead of replacing the running worker.
            return new ErrorResponse("skip a new worker for " + clientDeploySystem.ClientName + ", already started"); // <- OK!
        }
        // More than one worker is allowed, but it only produces a warning.
        if (_clientDeploySystems.Count > 0)
        {
            _logger.LogWarning(
                "_clientDeploySystems already contains a system {existing}, {name} will be added. Check if this is intended!",
                string.Join(',', _clientDeploySystems.Keys),
                clientDeploySystem.ClientName);
        }

        _clientDeploySystems.Add(clientDeploySystem.ClientName, clientDeploySystem);
        // Subscribed after registration so that DisposeWorker can find the worker by name and
        // unsubscribe it.
        clientDeploySystem.OnRequireRestart += ClientDeploySystem_OnRequireRestart;
        var result = await clientDeploySystem.StartRunDeploy(cancellationToken);
        if (result.IsT0)
        {
            _logger.LogInformation("Connected: {name}", clientDeploySystem.ClientName);
        }
        else
        {
            _logger.LogWarning("Not connected: {name}, {reason}", clientDeploySystem.ClientName, result.AsT1.Text);
            // A start that returns an ErrorResponse removes the worker again. A result of false
            // keeps the worker registered but sends no metric.
            await DisposeWorker(clientDeploySystem.ClientName);
        }

        if (result.IsT0 && result.AsT0)
        {
            // Version is the executing assembly's version, or empty when it has none.
            var metric = new AddFeatureCountMessage
            {
                ClientName = clientDeploySystem.ClientName,
                FeatureName = "Connected",
                ArtifactName = "Telbezo.Deploy.Worker",
                Content = "",
                Version = GetType().Assembly.GetName().Version?.ToString() ?? string.Empty,
                Date = DateTimeOffset.Now.ToTimestamp()
            };
            SendToServer(clientDeploySystem.ClientName, metric);
        }

        return result;
    }

    public async Task DisposeAllWorkers()
    {
        _logger.LogInformation("Dispose all workers");

        // Iterates over a copy because DisposeWorker removes entries from the dictionary.
        var names = _clientDeploySystems.ToArray();
        foreach (var (clientName, _) in names)
        {
            await DisposeWorker(clientName);
        }
    }

    private async Task DisposeWorker(string clientName)
    {
        _logger.LogInformation("Disposing Worker {name}", clientName);

        if (_clientDeploySystems.TryGetValue(clientName, out var worker))
        {
            // Removed before Reset is awaited, so lookups by name no longer find the worker while
            // it shuts down.
            _clientDeploySystems.Remove(clientName);
            await worker.Reset();
            worker.OnRequireRestart -= ClientDeploySystem_OnRequireRestart;
        }
        else
        {
            _logger.LogWarning("Disposing Worker {name} not found!", clientName);
        }
    }

    private void ClientDeploySystem_OnRequireRestart(object? sender, EventArgs e)
    {
        // The first request schedules cancellation of the shared token in five seconds and starts
        // disposing all workers without awaiting it. Requests that arrive once the token reports
        // cancellation are only logged.
        if (_internalDelayCancellationTokenSource.IsCancellationRequested is false)
        {
            _internalDelayCancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(5));
            _ = DisposeAllWorkers();
        }
        else
        {
            _logger.LogInformation("Restart already initiated");
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Awaits the disposal of every registered worker.
        await DisposeAllWorkers();
    }
}
