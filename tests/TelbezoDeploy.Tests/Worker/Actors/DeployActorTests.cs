/*
 * Tests the worker's DeployActor against an in-memory artifacts handler and a function actor that
 * answers as the server. SpawnDeployer builds the graph: a download actor that fetches through the
 * handler with a fixed token, a free-port actor, a product remover, the deployer, and a
 * WorkerActor whose server is the function actor. Because the worker is spawned after the
 * deployer, the deployer reaches it through a closure. Each test sends a DeployArtifact or
 * DeployCertificateCommand, awaits DeployDone, and then inspects the files left under the test's
 * own temporary base folder.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Microsoft.Extensions.Hosting.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Proto;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Variables;
using Telbezo.Deploy.Worker;
using Telbezo.Deploy.Worker.Actors;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Tests.Worker;

/// <summary>
/// The deploy actors wired as ClientDeploySystem wires them; the artifact download and the server
/// behind the worker actor are test doubles.
/// </summary>
public class DeployActorTests : IDisposable
{
    private const string Client = "sample-client";
    private const string Token = "sample-token";
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own base folder and its
    /// own actor system.
    /// </summary>
    private readonly string _base = Directory.CreateTempSubdirectory("deployactor").FullName;
    private readonly ActorSystem _system = new();

    // The Deploy stand-in keeps its service registry in the nearest .deploy-standin folder.
    public DeployActorTests() => Directory.CreateDirectory(Path.Combine(_base, ".deploy-standin"));

    public void Dispose()
    {
        // Dispose is synchronous and blocks on shutdown, so the actors have stopped before the
        // folder is deleted.
        _system.ShutdownAsync().Wait();
        Directory.Delete(_base, true);
    }

    [Fact]
    public async Task DeployArtifact_UnpacksTransformsAndInstalls()
    {
        var done = await Deploy(HttpStatusCode.OK);

        Assert.True(done.Success);
        // The package is unpacked under base/client/artifact name without its extension.
        var folder = Path.Combine(_base, Client, "sample-app-1.0.0");
        var settings = File.ReadAllText(Path.Combine(folder, "appsettings.json"));
        // The package's #{Who} has been replaced by sample, the value in the server function's
        // reply.
        Assert.Contains("\"Greeting\": \"hello sample\"", settings);
        // The Urls entry marked tdFreeport must now hold a port from the free-port actor other
        // than the packaged 5000, and the marker comment must still be there.
        Assert.Matches(@"""Urls"": ""http://localhost:(?!5000)\d+"", // tdFreeport", settings);
        // The installed folder must appear in services.json, written by the Deploy tool shipped in
        // the package.
        Assert.Contains(folder, File.ReadAllText(Path.Combine(_base, ".deploy-standin", "services.json")));
    }

    [Fact]
    public async Task DeployArtifact_DownloadFails_AnswersNotDone()
    {
        // A NotFound from the artifacts handler fails the download, and DeployDone must report
        // Success false rather than the request timing out.
        var done = await Deploy(HttpStatusCode.NotFound);

        Assert.False(done.Success);
    }

    [Fact]
    public async Task DeployArtifact_PackageWithoutDeployTool_AnswersNotDoneAndKeepsOlderVersion()
    {
        // An older version folder of the same product exists before the deploy starts.
        var older = Directory.CreateDirectory(Path.Combine(_base, Client, "sample-app-0.9.0")).FullName;

        var done = await Deploy(HttpStatusCode.OK, withDeployTool: false);

        Assert.False(done.Success);
        // The failed deploy must leave the older version in place.
        Assert.True(Directory.Exists(older));
    }

    [Fact]
    public async Task DeployCertificate_StoresSignedCertificateForCertHelper()
    {
        var deployer = SpawnDeployer(HttpStatusCode.OK);

        var done = await _system.Root.RequestAsync<DeployDone>(deployer, new DeployCertificateCommand { ClientName = Client, Cn = Client }, TimeSpan.FromMinutes(1));

        Assert.True(done.Success);
        // The result is read back from the base folder through CertHelper, so both the certificate
        // and its private key must have been stored there.
        var cert = Assert.Single(new CertHelper(null).GetCerts(_base, true, Client));
        Assert.True(cert.HasPrivateKey);
        Assert.Equal(Client, CertHelper.GetName(cert));
    }

    /// <summary>
    /// Every deploy uses the same client, artifact name, install target and download URL; only the
    /// handler's status and the package content vary. The two-minute timeout allows for unpacking
    /// and running the Deploy tool.
    /// </summary>
    private Task<DeployDone> Deploy(HttpStatusCode artifactStatus, bool withDeployTool = true)
        => _system.Root.RequestAsync<DeployDone>(SpawnDeployer(artifactStatus, withDeployTool), new DeployArtifact(Client, "sample-app-1.0.0.nupkg", "install", "http://localhost/artifacts?downloadToken=t"), TimeSpan.FromMinutes(2));

    private PID SpawnDeployer(HttpStatusCode artifactStatus, bool withDeployTool = true)
    {
        var root = _system.Root;
        // The double serves as both the message handler and the IHttpClientFactory given to the
        // download actor.
        var http = new ArtifactsDouble(artifactStatus, CreatePackage(withDeployTool));
        var downloader = root.Spawn(Props.FromProducer(() => new DownloadActor(http, Token, NullLogger<DownloadActor>.Instance)));
        var freePort = root.Spawn(Props.FromProducer(() => new FreePortActor(NullLogger<FreePortActor>.Instance)));
        // A no-op actor that receives whatever the remover sends to its products actor.
        var products = root.Spawn(Props.FromFunc(_ => Task.CompletedTask));
        var lifetime = new ApplicationLifetime(NullLogger<ApplicationLifetime>.Instance);
        Func<DeployExecutionStrategy> strategy = () => new DeployExecutionStrategy(NullLogger<DeployExecutionStrategy>.Instance);
        var remover = root.Spawn(Props.FromProducer(() => new RemoveProductActor(products, lifetime, strategy, NullLogger<RemoveProductActor>.Instance)));
        var config = new ClientDeploySystemConfig { Path = _base };
        // worker is assigned only after the deployer is spawned; the lambda captures the variable,
        // so the deployer sees the worker once it calls the function after that assignment.
        PID? worker = null;
        var deployer = root.Spawn(Props.FromProducer(() => new DeployActor(() => worker!, downloader, freePort, remover, config, strategy, NullLogger<DeployActor>.Instance)));

        // The server's replies: settings made with the server's own transformer, CSRs signed by a test CA.
        var server = root.Spawn(Props.FromFunc(context =>
        {
            switch (context.Message)
            {
                case TransformSettingsRequest r:
                    // Runs the server's JsonTransformer with the single variable Who=sample, so
                    // #{Who} in the package becomes sample.
                    var content = new JsonTransformer(NullLogger.Instance).Transform(r.Content, new Dictionary<string, string> { ["Who"] = "sample" });
                    context.Respond(new TransformSettingsResponse { ClientName = r.ClientName, ArtifactName = r.ArtifactName, FileName = r.FileName, Content = content });
                    break;
                case SignCertificateRequest r:
                    // Parses the worker's signing request so it can be issued under a test CA.
                    var csr = CertificateRequest.LoadSigningRequest(r.Data.ToByteArray(), HashAlgorithmName.SHA256, signerSignaturePadding: RSASignaturePadding.Pkcs1);
                    // A new CA key and a new self-signed CA are created for every sign request and
                    // discarded after signing.
                    using (var caKey = RSA.Create(2048))
                    {
                        var caRequest = new CertificateRequest("CN=test-ca", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                        // Marks the test CA as a certificate authority with no path length limit,
                        // in a critical extension.
                        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                        using var ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(2));
                        // Eight random bytes become the serial number; the leaf is valid for one
                        // day from now, inside the CA's window of one day back to two days ahead.
                        using var signed = csr.Create(ca, DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1), RandomNumberGenerator.GetBytes(8));
                        // The signed certificate goes back as PEM text in the Data bytes.
                        context.Respond(new SignCertificateResponse { ClientName = r.ClientName, Id = r.Id, Data = ByteString.CopyFromUtf8(signed.ExportCertificatePem()) });
                    }
                    break;
                case SetClientCertificateRequest r:
                    // Echoes the client name and serial back as the answer to the certificate set
                    // request.
                    context.Respond(new SetClientCertificateResponse { ClientName = r.ClientName, Serial = r.Serial });
                    break;
            }
            return Task.CompletedTask;
        }));
        // The worker's config points back at the deployer and shares the same base path, which
        // closes the loop between the two actors.
        var workerConfig = new WorkerActor.Config { ClientName = Client, Server = server, DeployerActor = deployer, BasePath = _base };
        worker = root.Spawn(Props.FromProducer(() => new WorkerActor(workerConfig, new CertHelper(null), strategy, lifetime, NullLogger<WorkerActor>.Instance)));
        return deployer;
    }

    private static byte[] CreatePackage(bool withDeployTool)
    {
        using var mem = new MemoryStream();
        using (var zip = new ZipArchive(mem, ZipArchiveMode.Create))
        {
            using (var writer = new StreamWriter(zip.CreateEntry("appsettings.json").Open()))
            {
                // Urls carries the tdFreeport marker and Greeting the #{Who} variable; the deploy
                // test checks both afterwards.
                writer.Write("{\n  \"Urls\": \"http://localhost:5000\", // tdFreeport\n  \"Greeting\": \"hello #{Who}\"\n}\n");
            }
            if (withDeployTool)
            {
                // The tool must sit at Deploy/Deploy inside the package; the test without it
                // expects the deploy to fail.
                zip.CreateEntryFromFile(FindDeployStandIn(), "Deploy/Deploy");
            }
        }
        return mem.ToArray();
    }

    /// <summary>
    /// CallerFilePath supplies this source file's path at compile time, so the tool is found at
    /// stubs/Deploy/Deploy under the root four folders above it.
    /// </summary>
    private static string FindDeployStandIn([CallerFilePath] string source = "")
        => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source)!, "../../../../stubs/Deploy/Deploy"));

    /// <summary>
    /// Stands in for the server's /artifacts endpoint: the package for the worker's Bearer token.
    /// </summary>
    private sealed class ArtifactsDouble(HttpStatusCode status, byte[] package) : HttpMessageHandler, IHttpClientFactory
    {
        /// <summary>
        /// With disposeHandler set to false, disposing a client leaves this shared handler usable
        /// for the next one.
        /// </summary>
        public HttpClient CreateClient(string name) => new(this, false);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Any header other than exactly Bearer plus the test token gets 401, whatever status
            // the test asked for.
            var authorized = request.Headers.Authorization?.ToString() == "Bearer " + Token;
            var response = new HttpResponseMessage(authorized ? status : HttpStatusCode.Unauthorized);
            if (response.IsSuccessStatusCode)
            {
                response.Content = new ByteArrayContent(package);
                // Content-Disposition names the package file, as a download from the server would.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "sample-app-1.0.0.nupkg" };
            }
            return Task.FromResult(response);
        }
    }
}
