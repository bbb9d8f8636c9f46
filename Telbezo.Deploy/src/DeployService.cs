using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Proto;
using Proto.Remote.GrpcNet;
using Telbezo.Deploy.Actors;

namespace Telbezo.Deploy;

/// <summary>
/// Starts the hosted remote once the server listens (so the system address is the server's), then
/// spawns the configuration actor and the client coordinator under their well-known names.
/// </summary>
public class DeployService : IHostedService
{
    public const string ConfigurationActorName = "configuration";
    public const string ClientCoordinatorName = "deploy";

    private readonly ActorSystem _system;
    private readonly HostedGrpcNetRemote _remote;
    private readonly IServiceProvider _serviceProvider;
    private readonly IHostApplicationLifetime _lifetime;
    private readonly ILogger<DeployService> _logger;

    public DeployService(ActorSystem system, HostedGrpcNetRemote remote, IServiceProvider serviceProvider,
        IHostApplicationLifetime lifetime, ILogger<DeployService> logger)
    {
        _system = system;
        _remote = remote;
        _serviceProvider = serviceProvider;
        _lifetime = lifetime;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _lifetime.ApplicationStarted.Register(() => StartActors().GetAwaiter().GetResult());
        return Task.CompletedTask;
    }

    private async Task StartActors()
    {
        await _remote.StartAsync();
        _system.Root.SpawnNamed(Props.FromProducer(() => ActivatorUtilities.CreateInstance<ConfigurationActor>(_serviceProvider)), ConfigurationActorName);
        _system.Root.SpawnNamed(Props.FromProducer(() => ActivatorUtilities.CreateInstance<ClientCoordinatorActor>(_serviceProvider)), ClientCoordinatorName);
        _logger?.LogInformation("Actors started on {address}", _system.Address);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await _remote.ShutdownAsync();
        await _system.ShutdownAsync("stopping");
    }
}
