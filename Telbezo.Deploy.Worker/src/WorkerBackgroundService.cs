/*
 * Runs as a hosted background loop that rebuilds the deploy workers from the available
 * authentications on each run, then waits before the next run. After a successful run it waits the
 * configured interval; after an error or no work it waits a randomized backoff that grows each
 * time and is capped at two hours. An inactivity timer ends the process if six hours pass without
 * a successful run. The wait can end early through the manager's cancellation token, and stopping
 * or disposing the service disposes the manager's workers.
 */
#pragma warning disable SA1316

using System.Security.Cryptography.X509Certificates;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using OneOf;

using Semver;

namespace Telbezo.Deploy.Worker;

/// <summary>
/// Background Worker Service.
/// </summary>
public class WorkerBackgroundService : BackgroundService
{
    /// <summary>
    /// Starting value of the backoff, and the value it resets to after a successful run.
    /// </summary>
    private static readonly TimeSpan MinBackoffDelay = TimeSpan.FromSeconds(2);
    private readonly ILogger<WorkerBackgroundService> _logger;
    private readonly ClientDeploySystemConfig _config;
    private readonly ClientDeploySystemManager _manager;
    private readonly AuthFinder _authFinder;
    private readonly Random _random;
    /// <summary>
    /// Restarted after each successful run; if it ever fires, the process exits with code -1.
    /// </summary>
    private readonly System.Timers.Timer _exitTimer;

    /// <summary>
    /// Wait to use after the next failed run; it grows with each failure.
    /// </summary>
    private TimeSpan _currentDelayAfterError = MinBackoffDelay;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkerBackgroundService"/> class.
    /// </summary>
    /// <param name="config">.</param>
    /// <param name="clientDeploySystemManager">.</param>
    /// <param name="logger">Logger.</param>
    /// <param name="authFinder">.</param>
    public WorkerBackgroundService(
        ClientDeploySystemConfig config,
        ClientDeploySystemManager clientDeploySystemManager,
        AuthFinder authFinder,
        ILogger<WorkerBackgroundService> logger)
    {
        _config = config;
        _manager = clientDeploySystemManager;
        _authFinder = authFinder;
        _logger = logger;

        _random = new Random();
        _exitTimer = new();
        _exitTimer.Elapsed += (s, e) =>
        {
            _logger.LogError("Shutdown due to inactivity!");
            Environment.Exit(-1);
        };
        // Six hours, given in milliseconds as the timer expects.
        _exitTimer.Interval = TimeSpan.FromHours(6).TotalMilliseconds;
        _exitTimer.Start();

        _logger.LogInformation("new WorkerBackgroundService");
    }

    /// <inheritdoc/>
    public override Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("StartAsync");
        return base.StartAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("StopAsync");

        await _manager.DisposeAllWorkers();
        await base.StopAsync(cancellationToken);
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            _logger.LogInformation(
                "Worker running at: {time}, {path}",
                DateTimeOffset.Now,
                AppDomain.CurrentDomain.BaseDirectory);

            OneOf<bool, ErrorResponse> executeResult = await this.ExecuteTasks(cancellationToken);
            if (executeResult.IsT1)
            {
                _logger.LogInformation("ExecuteAsync: {msg}", executeResult.AsT1.GetErrorMessage());
            }

            TimeSpan delay;
            // Only a true result counts as success; a false result and an error both take the
            // backoff branch.
            bool gotWork = executeResult.IsT0 && executeResult.AsT0;
            if (gotWork is true)
            {
                _currentDelayAfterError = MinBackoffDelay;
                delay = _config.GetRestartIntervall();
                _logger.LogInformation("Pause for: {time}", delay);
                // Stopping and then starting the timer restarts the six-hour countdown from zero.
                _exitTimer.Stop();
                _exitTimer.Start();
            }
            else
            {
                // The current backoff is used for this wait, and the larger value is stored for
                // the next failure.
                delay = _currentDelayAfterError;
                // With the 2 s minimum, Seconds is 2 and Next(1, 4) returns 1 to 3, so the
                // increment is 3 to 5 s and the next backoff is 5 to 7 s, roughly more than
                // doubling.
                TimeSpan increment =
                    _currentDelayAfterError.Add(
                        TimeSpan.FromSeconds(
                            _random.Next(
                                _currentDelayAfterError.Seconds / 2,
                                _currentDelayAfterError.Seconds * 2)));
                _currentDelayAfterError = _currentDelayAfterError.Add(increment);
                // Caps the backoff at two hours.
                if (_currentDelayAfterError > TimeSpan.FromHours(2))
                {
                    _currentDelayAfterError = TimeSpan.FromHours(2);
                }

                _logger.LogInformation("increased pause for: {time}", delay);
            }

            using CancellationTokenSource linkedSource =
                CancellationTokenSource.CreateLinkedTokenSource(
                    _manager.GetCancellationToken(),
                    cancellationToken);
            // The wait ends when either the manager's token or the host's token is cancelled.
            CancellationToken linkedToken = linkedSource.Token;

            // A cancelled delay throws; catching it lets the loop check the host token again, so a
            // cancellation from the manager alone only starts the next run sooner.
            try
            {
                // pause before next run
                await Task.Delay(delay, linkedToken).ConfigureAwait(false);
            }
            catch
            {
                _logger.LogInformation("Delay was cancelled");
            }
        }

        _logger.LogInformation("quit ExecuteAsync {pat}", AppDomain.CurrentDomain.BaseDirectory);
    }

    /// <summary>
    /// Tries each authentication in order through the manager until one returns true, then returns
    /// the last result; a cancellation between attempts returns a "Cancelled" error.
    /// </summary>
    private async Task<OneOf<bool, ErrorResponse>> ExecuteTasks(CancellationToken cancellationToken)
    {
        _logger.LogInformation("ExecuteTasks: Active workers: {count}", _manager.CdsCount);
        // Disposes the previous run's workers so that each run starts from none.
        await _manager.DisposeAllWorkers();

        OneOf<string, X509Certificate2>[] auths = _authFinder.GetAuths(string.Empty);
        OneOf<bool, ErrorResponse>? result = null;

        foreach (OneOf<string, X509Certificate2> auth in auths)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new ErrorResponse("Cancelled");
            }

            result = await _manager.Add(auth, cancellationToken);

            // The pattern match unwraps the nullable result, which is always set at this point.
            if (result is OneOf<bool, ErrorResponse> addResult)
            {
                if (addResult.IsT0 && addResult.AsT0 is true)
                {
                    break;
                }
            }
        }

        // The result is still null only when no authentications were found.
        return result ?? new ErrorResponse("unknown error");
    }

    public override void Dispose()
    {
        _logger?.LogInformation("Dispose WorkerBackgroundService");

        GC.SuppressFinalize(this);

        // Dispose is synchronous, so it blocks until the manager's asynchronous disposal
        // completes.
        _manager.DisposeAsync().GetAwaiter().GetResult();

        base.Dispose();
    }
}
