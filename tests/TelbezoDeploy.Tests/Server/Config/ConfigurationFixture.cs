/*
 * Builds a throwaway git repository from the stubs/config tree and registers services that point
 * the configuration actor at it. The actor is spawned under DeployService.ConfigurationActorName,
 * and Manager reaches it through an Intercom over the same ActorSystem. InitializeAsync must run
 * before Manager is used, and the actor system lives until DisposeAsync shuts it down. Vault's
 * HTTP calls are answered in process by VaultStandIn, whose Fail flag tests can toggle.
 */
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Proto;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.App;
using Telbezo.Deploy.App.Services;
using Telbezo.Deploy.Vault;

namespace Telbezo.Deploy.Tests.Server;

/// <summary>
/// A git repository of the sample configuration (stubs/config), the configuration actor spawned as
/// DeployService does, and the UI's DeployConfigurationManagerInActorSystem in front of it.
/// </summary>
public sealed class ConfigurationFixture : IAsyncLifetime
{
    /// <summary>
    /// CreateTempSubdirectory gives each fixture instance its own unique folder, so a repository
    /// left over from an earlier run does not get in the way.
    /// </summary>
    public string WorkDir { get; } = Directory.CreateTempSubdirectory("serverconfig-").FullName;
    public ActorSystem System { get; } = new();
    public VaultStandIn Vault { get; } = new();
    public DeployConfigurationManagerInActorSystem Manager { get; private set; } = null!;

    public Task InitializeAsync()
    {
        var repo = Path.Combine(WorkDir, "config");
        // Copies every file in subfolders too, keeping the relative layout so that the repository
        // mirrors the sample tree.
        foreach (var file in Directory.GetFiles(SampleConfig(), "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(repo, Path.GetRelativePath(SampleConfig(), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }

        // Naming the branch main makes the result independent of the machine's default branch
        // name.
        Git(repo, "init", "-q", "-b", "main");
        Commit(repo);

        var services = new ServiceCollection().AddLogging()
            .Configure<DeployConfiguration>(c =>
            {
                c.DeployConfigUrl = repo;
                c.GitReposPath = Path.Combine(WorkDir, "gitrepos");
            })
            .AddTransient(sp => new VaultConfigurationManager(new HttpClient(Vault) { BaseAddress = new Uri("http://127.0.0.1:8200/") },
                sp.GetRequiredService<ILogger<VaultConfigurationManager>>()))
            .BuildServiceProvider();
        // ActivatorUtilities fills the actor's constructor parameters from the provider built
        // above.
        System.Root.SpawnNamed(Props.FromProducer(() => ActivatorUtilities.CreateInstance<ConfigurationActor>(services)), DeployService.ConfigurationActorName);
        Manager = new DeployConfigurationManagerInActorSystem(new Intercom(System));
        return Task.CompletedTask;
    }

    public async Task DisposeAsync() => await System.ShutdownAsync();

    /// <summary>
    /// CallerFilePath yields the compile-time path of this source file. Four levels up from its
    /// folder (Config, Server, TelbezoDeploy.Tests, tests) is the repository root, so stubs/config
    /// is found regardless of the working directory.
    /// </summary>
    private static string SampleConfig([CallerFilePath] string path = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../../../stubs/config"));

    /// <summary>
    /// Stages all changes, deletions included, and commits with an identity passed on the command
    /// line, so the commit does not depend on a configured git user. It is public so that
    /// WebhookTests can commit new configuration.
    /// </summary>
    public static void Commit(string repo)
    {
        Git(repo, "add", "-A");
        Git(repo, "-c", "user.name=t", "-c", "user.email=t@localhost", "commit", "-q", "-m", "change");
    }

    /// <summary>
    /// Runs git synchronously in dir and waits for it to exit before the caller continues.
    /// </summary>
    private static void Git(string dir, params string[] args)
    {
        // The global:: prefix is needed because the System property of this class hides the System
        // namespace here.
        using var p = global::System.Diagnostics.Process.Start(new ProcessStartInfo("git", args) { WorkingDirectory = dir })!;
        p.WaitForExit();
    }
}

/// <summary>
/// Vault's KV read as the configuration needs it: secrets of client1 under deploy/data/client1,
/// 404 for every other path; with Fail set Vault cannot be reached.
/// </summary>
public sealed class VaultStandIn : HttpMessageHandler
{
    public bool Fail { get; set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Throwing instead of returning an error status makes Vault look unreachable rather than
        // answering.
        if (Fail)
            throw new HttpRequestException("vault unreachable");
        // Only the exact client1 path gets a KV version 2 body, with the secrets nested under
        // data.data. Every other path gets 404.
        return Task.FromResult(request.RequestUri!.AbsolutePath == "/v1/deploy/data/client1"
            ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"data\":{\"data\":{\"ApiKey\":\"s3cret\",\"Environment\":\"vault\"}}}") }
            : new HttpResponseMessage(HttpStatusCode.NotFound));
    }
}
