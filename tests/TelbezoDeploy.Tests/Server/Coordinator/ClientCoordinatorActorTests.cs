/*
 * Drives ClientCoordinatorActor with worker reports and requests, then checks what it sends:
 * deploy and remove commands, download tokens, settings transformed with variables, pings, and
 * UpdateClient events. xUnit creates a new instance for each test, so every test gets its own
 * actor system, temporary folder and configuration. The worker actor only records incoming
 * protobuf messages in _received, and Report drains them up to the SetEnvsCommand.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using Google.Protobuf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using NuGet.Configuration;
using OneOf;
using Proto;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.Artifacts;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Tests.Server;

/// <summary>
/// The coordinator as DeployService spawns it, in a local ActorSystem, with a fake worker actor,
/// a configuration double and a local folder NuGet feed.
/// </summary>
public class ClientCoordinatorActorTests : IAsyncLifetime
{
    /// <summary>
    /// Holds the folder feed and the local packages store. DisposeAsync deletes it together with
    /// its contents.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("coordinator").FullName;
    private readonly ActorSystem _system = new();
    /// <summary>
    /// Filled on actor threads and read by tests with timeouts, so it needs a thread-safe blocking
    /// collection.
    /// </summary>
    private readonly BlockingCollection<IMessage> _received = new();
    private readonly ConfigurationDouble _config = new();
    private ServiceProvider _services = null!;
    private PID _coordinator = null!;
    private PID _worker = null!;

    public Task InitializeAsync()
    {
        var feed = Directory.CreateDirectory(Path.Combine(_dir, "feed")).FullName;
        // Only acme-api 2.0.0 is in the feed at start. Tests that need other packages write them
        // before reporting.
        WritePackage(feed, "acme-api", "2.0.0");
        _services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(Options.Create(new DeployConfiguration { AdvertisedUrl = "https://localhost:5001" }))
            .AddSingleton<IDeployConfigurationManager>(_config)
            .AddSingleton<Func<IDeployIdentityManager>>(() => throw new NotSupportedException())
            .AddSingleton<IArtifactsRepositoryProvider>(new ArtifactsRepositoryProvider(
                new Dictionary<string, PackageSource> { ["feed"] = new(feed) }, null!, NullLogger.Instance))
            .AddSingleton(new LocalArtifactsRepository(Path.Combine(_dir, "packages"), NullLogger<LocalArtifactsRepository>.Instance))
            .AddSingleton<ArtifactsDownloadTokenRepository>()
            .BuildServiceProvider();
        // Spawned under DeployService.ClientCoordinatorName, with its dependencies resolved from
        // _services.
        _coordinator = _system.Root.SpawnNamed(Props.FromProducer(() => ActivatorUtilities.CreateInstance<ClientCoordinatorActor>(_services)), DeployService.ClientCoordinatorName);
        // Only IMessage values are recorded. Any other message the function actor receives is
        // ignored.
        _worker = _system.Root.Spawn(Props.FromFunc(ctx =>
        {
            if (ctx.Message is IMessage m) _received.Add(m);
            return Task.CompletedTask;
        }));
        return Task.CompletedTask;
    }

    public async Task DisposeAsync()
    {
        // The actor system stops before the services it uses are disposed. The folder is deleted
        // last, recursively.
        await _system.ShutdownAsync();
        await _services.DisposeAsync();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public async Task Report_DeploysMissing_KeepsCurrent_RemovesUnconfigured()
    {
        // Worked case: the installed acme-app 1.2.0 equals its configured version, so no command
        // is expected for it. acme-api is configured but not installed, so exactly one deploy is
        // expected. acme-old is installed with a RemovePipeline but is not in c1's products, so
        // exactly one remove is expected. foreign-x has no product entry and gets neither.
        _config.Clients["c1"] = new Client("c1", Products: ["acme-app", "acme-api"], Envs: ["MODE=test"]);
        _config.Products["acme-app"] = new Product("acme-app", "default=1.2.0", "none", "install");
        _config.Products["acme-api"] = new Product("acme-api", "default=2.0.0", "feed", "install-api");
        _config.Products["acme-old"] = new Product("acme-old", "default=1.0.0", "none", RemovePipeline: "uninstall");

        var commands = await Report("c1", ("acme-app", "1.2.0"), ("acme-old", "1.0.0"), ("foreign-x", "3.0.0"));

        var deploy = Assert.IsType<DeployArtifactCommand>(Assert.Single(commands, x => x is DeployArtifactCommand));
        Assert.Equal(("acme-api-2.0.0.nupkg", "install-api"), (deploy.ArtifactName, deploy.Pipeline));
        // Stripping the advertised prefix leaves the token, which has to map back to the artifact
        // for c1. The package must also have been copied into the local repository.
        var token = deploy.DownloadUrl.Replace("https://localhost:5001/artifacts?downloadToken=", "");
        var tokens = _services.GetRequiredService<ArtifactsDownloadTokenRepository>();
        Assert.Equal(deploy.ArtifactName, tokens.GetProduct("c1", token));
        await using (var stored = await _services.GetRequiredService<LocalArtifactsRepository>().Get(deploy.ArtifactName))
            Assert.NotNull(stored);
        var remove = Assert.IsType<RemoveProductCommand>(Assert.Single(commands, x => x is RemoveProductCommand));
        // The path is the reported /opt/acme-old, and the pipeline is the product's
        // RemovePipeline.
        Assert.Equal(("/opt/acme-old", "uninstall"), (remove.Path, remove.Pipeline));
    }

    [Fact]
    public async Task Report_WithArtifactMissingInFeed_DeploysNothing()
    {
        // The feed only holds acme-api 2.0.0, so 9.9.9 cannot be found. Report still requires the
        // closing SetEnvsCommand.
        _config.Clients["c2"] = new Client("c2", Products: ["acme-api"], Envs: ["MODE=test"]);
        _config.Products["acme-api"] = new Product("acme-api", "default=9.9.9", "feed", "install-api");

        var commands = await Report("c2", ("acme-app", "1.2.0"));

        Assert.DoesNotContain(commands, x => x is DeployArtifactCommand);
    }

    [Fact]
    public async Task Report_OfFirstSetupRun_DeploysTheWorkerProductAlone()
    {
        // Nothing is reported as installed, yet the single expected deploy is the worker product
        // rather than acme-api, even though acme-api's package is in the feed.
        WritePackage(Path.Combine(_dir, "feed"), "Telbezo.Deploy.Worker-x64", "1.0.0");
        _config.Clients["c4"] = new Client("c4", Products: ["acme-api", "Telbezo.Deploy.Worker-x64"]);
        _config.Products["acme-api"] = new Product("acme-api", "default=2.0.0", "feed", "install-api");
        _config.Products["Telbezo.Deploy.Worker-x64"] = new Product("Telbezo.Deploy.Worker-x64", "default=1.0.0", "feed", "install");

        var commands = await Report("c4");

        var deploy = Assert.IsType<DeployArtifactCommand>(Assert.Single(commands, x => x is DeployArtifactCommand));
        Assert.Equal("Telbezo.Deploy.Worker-x64-1.0.0.nupkg", deploy.ArtifactName);
    }

    [Fact]
    public async Task PrepareArtifactRequest_ForUnknownProduct_AnswersWithoutUrl()
    {
        _config.Clients["c3"] = new Client("c3");

        // Waits up to 10 seconds. The answer echoes Id and leaves DownloadUrl empty for a product
        // the configuration does not know.
        var response = await _system.Root.RequestAsync<PrepareArtifactResponse>(_coordinator,
            new PrepareArtifactRequest { ClientName = "c3", ProductName = "nobody-knows", Id = "7" }, TimeSpan.FromSeconds(10));

        Assert.Equal(("7", ""), (response.Id, response.DownloadUrl));
    }

    [Fact]
    public async Task TransformSettingsRequest_IsAnsweredWithTheClientsVariables()
    {
        // Db refers to Host, so #{Db} is expected to become server=#{Host} and then server=db1.
        // ConfigurationDouble returns these variables for any client and artifact, so c1 does not
        // need configuring here.
        _config.Variables["Db"] = "server=#{Host}";
        _config.Variables["Host"] = "db1";

        var response = await _system.Root.RequestAsync<TransformSettingsResponse>(_coordinator, new TransformSettingsRequest
        {
            ClientName = "c1", ArtifactName = "acme-app", FileName = "appsettings.json",
            Content = "{ \"ConnectionStrings\": { \"Main\": \"#{Db}\" } }",
        }, TimeSpan.FromSeconds(10));

        Assert.Equal(("acme-app", "appsettings.json"), (response.ArtifactName, response.FileName));
        Assert.Contains("\"Main\": \"server=db1\"", response.Content);
    }

    [Fact]
    public async Task PingAll_PingsEveryConnectedWorkerWithRunDeploy()
    {
        _config.Clients["c5"] = new Client("c5");
        // The report registers c5 with _worker as its sender, and draining it empties _received
        // before the ping is sent.
        await Report("c5");

        // The true passed here is expected to come back as WithRunDeploy on the ServerPing to c5.
        _system.Root.Send(_coordinator, new PingAll(true, ""));

        Assert.True(_received.TryTake(out var ping, TimeSpan.FromSeconds(10)));
        Assert.Equal(("c5", true), (Assert.IsType<ServerPing>(ping).ClientName, ((ServerPing)ping).WithRunDeploy));
    }

    [Fact]
    public void EndpointTerminated_RemovesTheClient()
    {
        // Subscribed before the report so that the first UpdateClient, the one adding c6, is not
        // missed.
        var updates = new BlockingCollection<UpdateClient>();
        _system.EventStream.Subscribe<UpdateClient>(updates.Add);
        _config.Clients["c6"] = new Client("c6");

        // The sender PID's id contains sys6, the endpoint that the terminated event below names.
        // The coordinator is expected to connect the two and publish a removal for c6.
        _system.Root.Request(_coordinator, new SetProductsInfoCommand { ClientName = "c6" }, PID.FromAddress(_system.Address, "$client/sys6/worker"));
        Assert.True(updates.TryTake(out var added, TimeSpan.FromSeconds(10)));
        // Publishing on the local event stream is enough, since no remote connection exists.
        _system.EventStream.Publish(new Proto.Remote.EndpointTerminatedEvent(false, null, "sys6"));
        Assert.True(updates.TryTake(out var removed, TimeSpan.FromSeconds(10)));

        Assert.Equal(("c6", false, true), (added.ClientInfo.Name, added.Removed, removed.Removed));
    }

    /// <summary>
    /// Sends a report from the fake worker and collects what comes back up to the SetEnvsCommand,
    /// which the coordinator sends last.
    /// </summary>
    private async Task<List<IMessage>> Report(string clientName, params (string Name, string Version)[] installed)
    {
        var report = new SetProductsInfoCommand { ClientName = clientName };
        // Each installed product is reported as Running with the path /opt/<name>, which the
        // expected removal path relies on.
        report.Entries.AddRange(installed.Select(x => new ProductInfo { Name = x.Name, Version = x.Version, State = ServiceState.Running, Path = "/opt/" + x.Name }));
        // Sending with _worker as the sender makes the coordinator's replies land in _received.
        _system.Root.Request(_coordinator, report, _worker);

        var result = new List<IMessage>();
        // TryTake blocks, so the loop runs on a pool thread. Each wait lasts up to 30 seconds, and
        // the loop stops at the first SetEnvsCommand, leaving any later messages in _received.
        await Task.Run(() =>
        {
            while (_received.TryTake(out var m, TimeSpan.FromSeconds(30)))
            {
                result.Add(m);
                if (m is SetEnvsCommand) break;
            }
        });
        // Fails when the loop timed out before a SetEnvsCommand arrived.
        Assert.IsType<SetEnvsCommand>(result.LastOrDefault());
        return result;
    }

    /// <summary>
    /// Writes a minimal .nupkg: a zip named id.version.nupkg that holds only a nuspec with id,
    /// version, authors and description.
    /// </summary>
    private static void WritePackage(string feed, string id, string version)
    {
        using var zip = ZipFile.Open(Path.Combine(feed, $"{id}.{version}.nupkg"), ZipArchiveMode.Create);
        using var writer = new StreamWriter(zip.CreateEntry(id + ".nuspec").Open());
        writer.Write($"<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata><id>{id}</id><version>{version}</version><authors>t</authors><description>t</description></metadata></package>");
    }

    private class ConfigurationDouble : IDeployConfigurationManager
    {
        public Dictionary<string, Client> Clients { get; } = [];
        public Dictionary<string, Product> Products { get; } = [];
        public Dictionary<string, string> Variables { get; } = [];

        public Task<OneOf<Client, ErrorResponse>> GetClient(string name) => Task.FromResult(Clients.TryGetValue(name, out var c)
            ? OneOf<Client, ErrorResponse>.FromT0(c) : new ErrorResponse($"Client {name} not found!"));

        public Task<OneOf<string[], ErrorResponse>> GetClientNames() => Task.FromResult(OneOf<string[], ErrorResponse>.FromT0(Clients.Keys.ToArray()));

        public Task<OneOf<Product, ErrorResponse>> GetProduct(string name) => Task.FromResult(Products.TryGetValue(name, out var p)
            ? OneOf<Product, ErrorResponse>.FromT0(p) : new ErrorResponse($"Product {name} not found!"));

        public Task<OneOf<string[], ErrorResponse>> GetProductNames() => Task.FromResult(OneOf<string[], ErrorResponse>.FromT0(Products.Keys.ToArray()));

        /// <summary>
        /// Indexes both dictionaries directly, so an unknown client or product throws
        /// KeyNotFoundException instead of giving an ErrorResponse. A null product list gives an
        /// empty dictionary.
        /// </summary>
        public Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetProductsOfClient(string clientName) =>
            Task.FromResult(OneOf<IDictionary<string, string>, ErrorResponse>.FromT0(
                (Clients[clientName].Products ?? []).ToDictionary(x => x, x => Products[x].GetVersion(string.Empty))));

        /// <summary>
        /// Ignores both arguments and returns a copy of Variables, so every client and artifact
        /// sees the same values and callers cannot change the stored dictionary.
        /// </summary>
        public Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(string clientName, string artifactName) =>
            Task.FromResult(OneOf<IDictionary<string, string>, ErrorResponse>.FromT0(new Dictionary<string, string>(Variables)));
    }
}
