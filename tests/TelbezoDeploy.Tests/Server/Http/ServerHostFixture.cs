/*
 * Shared xUnit fixture that runs the VaultStub assembly's entry point in-process on a free
 * loopback port and waits until its PKI CA endpoint answers. It then commits a deploy
 * configuration with two clients and one product to a new git repository. Finally it starts the
 * server's Startup on an ASP.NET Core TestServer that points at that Vault and that repository,
 * and exposes the host with an in-memory client. InitializeAsync must finish before Host, Client
 * or VaultUrl are read; DisposeAsync stops only the host.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Telbezo.Deploy.Tests.Server;

/// <summary>
/// The Vault stand-in (in-process, on a free loopback port), a one-client configuration repository
/// and the server's own Startup on a TestServer.
/// </summary>
public sealed class ServerHostFixture : IAsyncLifetime
{
    /// <summary>
    /// The root token VaultStub is started with, which the server also uses as its Vault token.
    /// </summary>
    public const string RootToken = "dev-root";
    public string VaultUrl { get; private set; } = "";
    public string WorkDir { get; } = Directory.CreateTempSubdirectory("serverhost-").FullName;
    public IHost Host { get; private set; } = null!;
    public HttpClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        VaultUrl = $"http://127.0.0.1:{FreePort()}";
        var entry = System.Reflection.Assembly.Load("VaultStub").EntryPoint!;
        // The stub's entry point runs on the thread pool and is never awaited, so it keeps serving
        // while the tests run.
        _ = Task.Run(() => entry.Invoke(null, [new[] { "--RootToken", RootToken, "--urls", VaultUrl }]));
        using (var probe = new HttpClient())
        {
            // Polls up to 100 times, 100 ms apart, about ten seconds in all; connection errors
            // while the stub starts are swallowed, and the loop also ends if the stub never
            // answers.
            for (var i = 0; i < 100; i++)
            {
                try { if ((await probe.GetAsync(VaultUrl + "/v1/pki/ca/pem")).IsSuccessStatusCode) break; }
                catch (HttpRequestException) { }
                await Task.Delay(100);
            }
        }

        var repo = Path.Combine(WorkDir, "config");
        Directory.CreateDirectory(Path.Combine(repo, "clients"));
        // client1 and client2 are the names the tests issue tokens and download tokens for.
        await File.WriteAllTextAsync(Path.Combine(repo, "clients", "clients.yml"), "clients:\n  - name: client1\n  - name: client2\n");
        Directory.CreateDirectory(Path.Combine(repo, "products"));
        await File.WriteAllTextAsync(Path.Combine(repo, "products", "products.yml"), "products:\n  - name: tool-x64\n    versionInfo: default=1.0.0\n    source: feed\n");
        Git(repo, "init -q -b main");
        Git(repo, "add -A");
        // The author identity is passed with -c so the commit does not depend on a global git
        // configuration.
        Git(repo, "-c user.name=t -c user.email=t@localhost commit -q -m init");

        var settings = new Dictionary<string, string?>
        {
            ["Vault:Url"] = VaultUrl,
            ["Vault:Token"] = RootToken,
            ["Deploy:PackagePath"] = Path.Combine(WorkDir, "packages"),
            ["Deploy:GitReposPath"] = Path.Combine(WorkDir, "gitrepos"),
            ["Deploy:DeployConfigUrl"] = repo,
            ["Deploy:AdvertisedUrl"] = "https://localhost",
        };
        Host = await new HostBuilder()
            .ConfigureWebHost(web => web.UseTestServer()
                .UseConfiguration(new ConfigurationBuilder().AddInMemoryCollection(settings).Build())
                .UseStartup<Startup>())
            .StartAsync();
        Client = Host.GetTestClient();
    }

    public async Task DisposeAsync()
    {
        await Host.StopAsync();
        Host.Dispose();
    }

    internal static int FreePort()
    {
        // Binding port 0 makes the OS choose an unused port, which is read back and released again
        // for the caller to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void Git(string dir, string args)
    {
        // Each git command finishes before the next one starts, because init, add and commit must
        // run in that order.
        using var p = Process.Start(new ProcessStartInfo("git", args) { WorkingDirectory = dir })!;
        p.WaitForExit();
    }
}
