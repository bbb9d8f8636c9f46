using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Proto;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Worker;

namespace Telbezo.Deploy.Tests.Server;

/// <summary>
/// The server started as its Program starts it (Kestrel, https with a self-signed localhost
/// certificate) and a ClientDeploySystem that logs in with a Vault token, runs its RunDeploy
/// cycle over Proto.Remote on loopback and then downloads a product as --download does.
/// </summary>
public class RemoteRoundTripTests(ServerHostFixture fixture) : IClassFixture<ServerHostFixture>
{
    [Fact]
    public async Task RunDeploy_ReportsProductsToCoordinator_DownloadExecutesAFileOfTheProduct()
    {
        var dir = Directory.CreateTempSubdirectory("remote-").FullName;
        var port = ServerHostFixture.FreePort();
        var pfx = Path.Combine(dir, "server.pfx");
        using var cert = CreateLocalhostCertificate();
        await File.WriteAllBytesAsync(pfx, cert.Export(X509ContentType.Pfx));
        // The worker's gRPC channel has no trust hook, so it trusts the certificate as its start
        // script makes it: through SSL_CERT_FILE, which OpenSSL reads from the native environment
        // when .NET first loads the system trust (no TLS in this process happens before).
        var caFile = Path.Combine(dir, "ca.pem");
        await File.WriteAllTextAsync(caFile, cert.ExportCertificatePem());
        Assert.Equal(0, setenv("SSL_CERT_FILE", caFile, 1));
        // The worker's Deploy tool lists what is registered in its folder's .deploy-standin; one
        // product folder installed there by its own Deploy tool.
        var state = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, ".deploy-standin")).FullName;
        var product = Directory.CreateDirectory(Path.Combine(dir, "sample-app-1.0.0", "Deploy")).Parent!.FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Deploy", "Deploy"), Path.Combine(product, "Deploy", "Deploy"));
        var installed = await new ExecuteStrategy(NullLogger.Instance).RunProcess(new RunProcessConfig(Path.Combine(product, "Deploy", "Deploy"), "--target install")
        {
            Envs = { ["DEPLOY_STANDIN_STATE"] = state },
        });
        Assert.True(installed.Item1, installed.Item3);

        var settings = new Dictionary<string, string?>
        {
            ["Hosting:Cert"] = pfx,
            ["Sentry:Dsn"] = "",
            ["Vault:Url"] = fixture.VaultUrl,
            ["Vault:Token"] = ServerHostFixture.RootToken,
            ["Deploy:PackagePath"] = Path.Combine(dir, "packages"),
            ["Deploy:LogsPath"] = Path.Combine(dir, "logs"),
            ["Deploy:TempPath"] = Path.Combine(dir, "temp"),
            ["Deploy:GitReposPath"] = Path.Combine(dir, "gitrepos"),
            ["Deploy:DeployConfigUrl"] = Path.Combine(fixture.WorkDir, "config"),
            ["Deploy:AdvertisedUrl"] = $"https://localhost:{port}",
            ["Deploy:NugetSources:0:Name"] = "feed",
            ["Deploy:NugetSources:0:Url"] = Directory.CreateDirectory(Path.Combine(dir, "feed")).FullName,
        };
        WriteToolPackage(Path.Combine(dir, "feed", "tool-x64.1.0.0.nupkg"));
        // --download unpacks beside the program's own folder
        var downloaded = new DirectoryInfo(AppContext.BaseDirectory).Parent!;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        // The host reads the appsettings.json copied beside the tests after this configuration;
        // the same settings as command line arguments come after that file.
        string[] args = settings.Select(x => $"--{x.Key}={x.Value}").ToArray();
        using var server = await Telbezo.Deploy.Program.CreateHostBuilder(args, configuration, $"https://localhost:{port}").StartAsync();
        var updates = new BlockingCollection<UpdateClient>();
        server.Services.GetRequiredService<ActorSystem>().EventStream.Subscribe<UpdateClient>(updates.Add);
        string token;
        using (var identity = server.Services.GetRequiredService<Func<IDeployIdentityManager>>()())
            token = (await identity.GetNewToken("client1")).AsT0;

        using var services = new ServiceCollection().AddHttpClient().BuildServiceProvider();
        var worker = new ClientDeploySystem(new ClientDeploySystemConfig { ServerAddress = $"localhost:{port}", Path = Path.Combine(dir, "worker") },
            services.GetRequiredService<IHttpClientFactory>(), NullLoggerFactory.Instance,
            new ApplicationLifetime(NullLogger<ApplicationLifetime>.Instance), new CertHelper(null), new ClientDeploySystemLoggingAdaptorSink());
        try
        {
            var login = await worker.Login(token, CancellationToken.None);
            Assert.True(login.IsT0, login.IsT1 ? login.AsT1.GetErrorMessage() : null);
            Assert.True((await worker.StartRunDeploy(CancellationToken.None)).IsT0);

            Assert.True(await Task.Run(() => updates.TryTake(out var update, TimeSpan.FromSeconds(60))
                && update.ClientInfo.Name == "client1"
                && update.ClientInfo.Products.Any(x => (x.Name, x.Version, x.Path) == ("sample-app", "1.0.0", product))));

            await worker.Download("tool-x64", "tool.sh", false, CancellationToken.None);
            Assert.True(File.Exists(Path.Combine(downloaded.GetDirectories("tool-x64-1.0.0*").Single().FullName, "ran")));
        }
        finally
        {
            foreach (var folder in downloaded.GetDirectories("tool-x64-1.0.0*"))
                folder.Delete(true);
            await worker.Reset();
            await server.StopAsync();
            Directory.Delete(state, true);
            Directory.Delete(dir, true);
        }
    }

    /// <summary>A package with one executable file, which marks the folder it runs in.</summary>
    private static void WriteToolPackage(string path)
    {
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var nuspec = new StreamWriter(zip.CreateEntry("tool-x64.nuspec").Open()))
            nuspec.Write("<?xml version=\"1.0\"?><package><metadata><id>tool-x64</id><version>1.0.0</version><authors>t</authors><description>t</description></metadata></package>");
        var tool = zip.CreateEntry("bin/tool.sh");
        tool.ExternalAttributes = Convert.ToInt32("100755", 8) << 16;
        using var writer = new StreamWriter(tool.Open());
        writer.Write("#!/bin/sh\ntouch ran\n");
    }

    private static X509Certificate2 CreateLocalhostCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new("1.3.6.1.5.5.7.3.1")], false));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
    }

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);
}
