/*
 * Keeps one table of connected workers, keyed by client name, and changes it only inside the
 * mailbox. Worker reports and requests start work in async helpers that read the configuration
 * manager, the identity manager and the artifact repositories. ReenterAfter then returns the
 * result to the mailbox, where commands are sent or the request is answered. UI commands are
 * forwarded to the PID the named worker used last. When the EndpointTerminatedEvent subscription,
 * set up in Started, reports a dropped endpoint, the workers behind it are removed and the UI is
 * informed.
 */
using Google.Protobuf;
using Microsoft.Extensions.Options;
using OneOf;
using Proto;
using Proto.Remote;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Semver;
using Serilog.Context;
using Telbezo.Deploy.Artifacts;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Traefik;
using Telbezo.Deploy.Variables;

namespace Telbezo.Deploy.Actors;

/// <summary>
/// A connected worker as the UI shows it: its client name and the products it reported last.
/// </summary>
public record ClientInfo(string Name, IEnumerable<ProductInfo> Products);

/// <summary>
/// Pings the connected workers; an empty ClientName means all of them.
/// </summary>
public record PingAll(bool WithRunDeploy, string ClientName);

/// <summary>
/// The server side of every worker ("deploy"): compares what a worker reports with the
/// configuration and tells it what to do, answers its requests and forwards the UI's commands.
/// Slow work (configuration, artifacts, vault) runs outside the mailbox and re-enters to send.
/// </summary>
public class ClientCoordinatorActor : IActor
{
    /// <summary>
    /// Velopack files up to this size travel inside the message, larger ones as a download URL.
    /// </summary>
    private const int VelopackInlineLimit = 1024 * 1024;

    /// <summary>
    /// The options value is read once when the actor is built; AdvertisedUrl from it is the base of
    /// every download URL.
    /// </summary>
    private readonly DeployConfiguration _deployConfiguration;
    private readonly IDeployConfigurationManager _configurationManager;
    /// <summary>
    /// Each operation creates its own identity manager and disposes it with a using block.
    /// </summary>
    private readonly Func<IDeployIdentityManager> _identityManagerFactory;
    private readonly IArtifactsRepositoryProvider _artifactsRepositoryProvider;
    private readonly LocalArtifactsRepository _localArtifactsRepository;
    private readonly ArtifactsDownloadTokenRepository _downloadTokenRepository;
    private readonly ILogger<ClientCoordinatorActor> _logger;
    /// <summary>
    /// Maps a client name, case ignored, to the PID of the sender it last heard from and the
    /// products that client reported. Each report replaces the entry.
    /// </summary>
    private readonly Dictionary<string, (PID Pid, ClientInfo Info)> _clients = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Set when the actor starts and released when it stops.
    /// </summary>
    private EventStreamSubscription<object>? _subscription;

    public ClientCoordinatorActor(IOptions<DeployConfiguration> deployConfiguration,
        IDeployConfigurationManager configurationManager,
        Func<IDeployIdentityManager> identityManagerFactory,
        IArtifactsRepositoryProvider artifactsRepositoryProvider,
        LocalArtifactsRepository localArtifactsRepository,
        ArtifactsDownloadTokenRepository downloadTokenRepository,
        ILogger<ClientCoordinatorActor> logger)
    {
        _deployConfiguration = deployConfiguration.Value;
        _configurationManager = configurationManager;
        _identityManagerFactory = identityManagerFactory;
        _artifactsRepositoryProvider = artifactsRepositoryProvider;
        _localArtifactsRepository = localArtifactsRepository;
        _downloadTokenRepository = downloadTokenRepository;
        _logger = logger;
    }

    public Task ReceiveAsync(IContext context)
    {
        switch (context.Message)
        {
            case Started:
                // Self and Root are captured because the event handler runs outside the actor; the
                // event is sent back in as a message so that _clients is only changed in the
                // mailbox.
                var self = context.Self;
                var root = context.System.Root;
                _subscription = context.System.EventStream.Subscribe<EndpointTerminatedEvent>(e => root.Send(self, e));
                break;

            case Stopping:
                _subscription?.Unsubscribe();
                break;

            case EndpointTerminatedEvent ete:
                // ToArray takes a copy, so entries can be removed while the loop runs. A single
                // endpoint can carry several client names.
                foreach (var (name, (pid, info)) in _clients.Where(x => IsOfEndpoint(x.Value.Pid, ete)).ToArray())
                {
                    _logger?.LogInformation("Client {clientName} disconnected", name);
                    _clients.Remove(name);
                    context.System.EventStream.Publish(new UpdateClient(info, true));
                }
                break;

            // worker -> server
            case SetProductsInfoCommand spi:
                {
                    // The answer is built asynchronously; SendAll sends it only if Remember found
                    // a sender.
                    var name = ClientNameOf(context, spi.ClientName);
                    var pid = Remember(context, name, spi.Entries.ToArray());
                    _logger?.LogInformation("Got SetProductsInfoCommand of {clientName} ({count} products)", name, spi.Entries.Count);
                    if (pid is not null)
                        SendAll(context, pid, GetProductsCommands(name, spi));
                    break;
                }

            case SetCertificatesInfoCommand sci:
                {
                    var name = ClientNameOf(context, sci.ClientName);
                    // Null products keep the product list already known for this client, so the UI
                    // is not told anything.
                    var pid = Remember(context, name, null);
                    _logger?.LogInformation("Got SetCertificatesInfoCommand of {clientName} ({count} certificates)", name, sci.Entries.Count);
                    if (pid is not null)
                        SendAll(context, pid, GetCertificateCommands(name, sci));
                    break;
                }

            case TransformSettingsRequest tsr:
                // Each request below is answered only after its async work ends; the answer goes
                // through RespondWith.
                RespondWith(context, TransformSettings(ClientNameOf(context, tsr.ClientName), tsr));
                break;

            case GetVariablesRequest gvr:
                RespondWith(context, GetVariables(ClientNameOf(context, gvr.ClientName), gvr));
                break;

            case SignCertificateRequest scr:
                RespondWith(context, SignCertificate(ClientNameOf(context, scr.ClientName), scr));
                break;

            case SetClientCertificateRequest sccr:
                RespondWith(context, SetClientCertificate(ClientNameOf(context, sccr.ClientName), sccr));
                break;

            case PrepareArtifactRequest par:
                RespondWith(context, PrepareArtifact(ClientNameOf(context, par.ClientName), par));
                break;

            case GetVelopackFileRequest gvf:
                RespondWith(context, GetVelopackFile(ClientNameOf(context, gvf.ClientName), gvf));
                break;

            case LogMessage lm:
                foreach (var entry in lm.Entries)
                {
                    // The client name is pushed into the Serilog log context for the duration of
                    // each entry, so every worker line carries it as a property.
                    using (LogContext.PushProperty("clientname", entry.ClientName))
                    {
                        _logger?.Log(ToLogLevel(entry.Severity), "[{client}] {message}", entry.ClientName, entry.Message);
                    }
                }
                break;

            case AddFeatureCountMessage afc:
                _logger?.LogInformation("Feature {feature} of {artifact} {version} used by {clientName}: {content}",
                    afc.FeatureName, afc.ArtifactName, afc.Version, afc.ClientName, afc.Content);
                break;

            case ServerPong pong:
                _logger?.LogDebug("Got ServerPong of {clientName}", pong.ClientName);
                break;

            // UI and webhook -> worker
            case PingAll pa:
                // Each matching worker is told to wait 5 seconds longer than the one before: three
                // clients get 0, 5 and 10.
                var delay = 0;
                // An empty ClientName matches every client; ToArray takes a snapshot before
                // sending.
                foreach (var (name, (pid, _)) in _clients.Where(x => string.IsNullOrEmpty(pa.ClientName) || x.Key.Equals(pa.ClientName, StringComparison.OrdinalIgnoreCase)).ToArray())
                {
                    // RunDeploys are spread so the workers do not all ask at once.
                    context.Send(pid, new ServerPing { ClientName = name, WithRunDeploy = pa.WithRunDeploy, RunDeployDelaySeconds = delay });
                    delay += 5;
                }
                break;

            case Redeploy rd:
                // A redeploy is a single ping with RunDeploy set and no delay.
                Forward(context, rd.ClientName, new ServerPing { ClientName = rd.ClientName, WithRunDeploy = true });
                break;

            case RemoveProduct rp:
                if (_clients.TryGetValue(rp.ClientName, out var client))
                {
                    // evenIfUnknown is set, so a product the configuration does not know is still
                    // removed, with an empty pipeline.
                    SendAll(context, client.Pid, AsCommands(GetRemoveCommand(rp.ClientName, rp.ProductInfo, true)));
                }
                else
                    _logger?.LogWarning("RemoveProduct: client {clientName} is not connected", rp.ClientName);
                break;

            case StartWorkerCommand swc:
                Forward(context, swc.ClientName, swc);
                break;

            case StopWorkerCommand stwc:
                Forward(context, stwc.ClientName, stwc);
                break;

            case RestartServiceCommand rsc:
                Forward(context, rsc.ClientName, rsc);
                break;

            case StopServiceCommand ssc:
                Forward(context, ssc.ClientName, ssc);
                break;
        }

        return Task.CompletedTask;
    }

    #region state and sending

    /// <summary>
    /// The authenticated name in the remote header wins over the one in the message body.
    /// </summary>
    private static string ClientNameOf(IContext context, string clientName)
    {
        // A missing or empty header falls back to the name in the message body.
        var header = context.Headers.GetOrDefault(RemoteMessageMetadataNames.ClientName);
        return string.IsNullOrEmpty(header) ? clientName : header;
    }

    /// <summary>
    /// Remembers the sending worker; with products it also updates the ClientInfo and tells the UI.
    /// </summary>
    private PID? Remember(IContext context, string name, ProductInfo[]? products)
    {
        // Without a sender there is no PID to remember or to send commands to.
        if (context.Sender is null)
        {
            _logger?.LogWarning("Message of {clientName} without sender", name);
            return null;
        }

        // Reported products always make a new ClientInfo. Without products, the known info is
        // kept, and an unknown client gets an empty list.
        var info = products is not null || !_clients.TryGetValue(name, out var known)
            ? new ClientInfo(name, products ?? [])
            : known.Info;
        // The sender is stored on every report, so commands go to the worker's latest connection.
        _clients[name] = (context.Sender, info);
        if (products is not null)
            context.System.EventStream.Publish(new UpdateClient(info));
        return context.Sender;
    }

    /// <summary>
    /// A worker connected as a client system is addressed through the server's endpoint for it,
    /// so its PIDs carry the client system's id instead of an own address.
    /// </summary>
    private static bool IsOfEndpoint(PID pid, EndpointTerminatedEvent ete) =>
        (!string.IsNullOrEmpty(ete.Address) && pid.Address == ete.Address)
        || (!string.IsNullOrEmpty(ete.ActorSystemId) && pid.Id.StartsWith($"{ActorSystem.Client}/{ete.ActorSystemId}/", StringComparison.Ordinal));

    private void Forward(IContext context, string clientName, object message)
    {
        // When the client is not connected the message is dropped and only a warning is logged.
        if (_clients.TryGetValue(clientName, out var client))
            context.Send(client.Pid, message);
        else
            _logger?.LogWarning("{type}: client {clientName} is not connected", message.GetType().Name, clientName);
    }

    private void SendAll(IContext context, PID pid, Task<IEnumerable<object>> commands)
    {
        // ReenterAfter runs the callback in the actor's context, so the sends come from the
        // mailbox. A faulted decision sends nothing; otherwise the commands go out in the order
        // the list holds them.
        context.ReenterAfter(commands, t =>
        {
            if (!t.IsCompletedSuccessfully)
            {
                _logger?.LogError(t.Exception, "Failed to decide for {pid}", pid);
                return;
            }
            foreach (var command in t.Result)
            {
                _logger?.LogInformation("send {type} to {pid}", command.GetType().Name, pid);
                context.Send(pid, command);
            }
        });
    }

    /// <summary>
    /// Answers the request once the work is done; a null result (an error, already logged) gets
    /// no answer, so the worker's request runs into its timeout.
    /// </summary>
    private void RespondWith<T>(IContext context, Task<T?> response) where T : class
    {
        // The request's type name is taken now, for the log line in the callback.
        var request = context.Message?.GetType().Name;
        context.ReenterAfter(response, t =>
        {
            if (!t.IsCompletedSuccessfully)
                _logger?.LogError(t.Exception, "{request} failed", request);
            else if (t.Result is not null)
                context.Respond(t.Result);
        });
    }

    #endregion

    #region products, traefik, hosts, envs

    private async Task<IEnumerable<object>> GetProductsCommands(string clientName, SetProductsInfoCommand spi)
    {
        var commands = new List<object>();
        // If either the client or its product list cannot be read, no commands are sent at all.
        var clientOrError = await _configurationManager.GetClient(clientName);
        var productsOrError = await _configurationManager.GetProductsOfClient(clientName);
        if (clientOrError.IsT1 || productsOrError.IsT1)
        {
            _logger?.LogError("Configuration of {clientName}: {error}", clientName,
                clientOrError.IsT1 ? clientOrError.AsT1.GetErrorMessage() : productsOrError.AsT1.GetErrorMessage());
            return commands;
        }

        var client = clientOrError.AsT0;
        var configured = productsOrError.AsT0;
        // A first setup run reports no products; it gets the worker product alone, which it
        // installs before it exits.
        foreach (var (productName, version) in configured.Where(x => spi.Entries.Count > 0 || x.Key.StartsWith("Telbezo.Deploy.Worker")))
        {
            // A product that is installed under the same name with an equal version, for example
            // "1.2.3" against "1.2.3+build", is skipped.
            if (spi.Entries.Any(x => x.Name == productName && IsSameVersion(x.Version, version)))
                continue;

            var productOrError = await _configurationManager.GetProduct(productName);
            if (productOrError.IsT1)
            {
                _logger?.LogError("Product {product}: {error}", productName, productOrError.AsT1.GetErrorMessage());
                // A product that fails is only logged, and the remaining products are still
                // handled.
                continue;
            }

            var product = productOrError.AsT0;
            // This puts the artifact into the local repository and issues a download token, so the
            // worker can fetch it through the URL.
            var prepared = await PrepareArtifact(clientName, product, version);
            if (prepared.IsT1)
            {
                _logger?.LogError("Prepare {product} {version} for {clientName}: {error}", productName, version, clientName, prepared.AsT1.GetErrorMessage());
                continue;
            }

            commands.Add(new DeployArtifactCommand
            {
                ClientName = clientName,
                ArtifactName = prepared.AsT0.ArtifactName,
                Pipeline = product.Pipeline,
                DownloadUrl = prepared.AsT0.DownloadUrl,
            });
        }

        // Installed products that are not configured get a remove command, unless the
        // configuration does not know them, in which case GetRemoveCommand returns null. On a
        // first setup run no products are reported, so nothing is removed.
        foreach (var installed in spi.Entries.Where(x => !configured.ContainsKey(x.Name)))
        {
            if (await GetRemoveCommand(clientName, installed, false) is { } remove)
                commands.Add(remove);
        }

        // Routes are built only when the worker reports a Traefik product, and sent only when the
        // YAML differs from the text the worker reported.
        if (spi.Entries.Any(x => DeployConstants.IsTraefik(x.Name)))
        {
            var routes = await new TraefikRoutingBuilder(_configurationManager, _logger).Build(spi);
            if (routes.IsT1)
                _logger?.LogError("Traefik routes of {clientName}: {error}", clientName, routes.AsT1.GetErrorMessage());
            else if (routes.AsT0.ToYml() is var yml && yml != spi.Traefik)
                commands.Add(new SetTraefikConfigCommand { ClientName = clientName, Routes = yml });
        }

        // The final order of the list is deploys, removals, Traefik, hosts, and then environment
        // variables.
        commands.AddRange(GetHostsCommands(client, spi));

        // Each entry is split at its first '=' and both parts are trimmed: " A = b=c " gives A and
        // "b=c". An entry without '=' is dropped.
        var envs = new SetEnvsCommand(clientName, (client.Envs ?? [])
            .Select(x => x.Split('=', 2))
            .Where(x => x.Length == 2)
            .Select(x => new KeyValuePair<string, string>(x[0].Trim(), x[1].Trim())));
        // The variables are sent only when their hash differs from the EnvsHash the worker
        // reported.
        if (!envs.GetHash().AsSpan().SequenceEqual(spi.EnvsHash.Span))
            commands.Add(envs);

        return commands;
    }

    /// <summary>
    /// The removal of an installed product uses its configured RemovePipeline. Installed products
    /// that the configuration does not know are kept, unless the UI asks for them explicitly.
    /// </summary>
    private async Task<RemoveProductCommand?> GetRemoveCommand(string clientName, ProductInfo installed, bool evenIfUnknown)
    {
        // If the lookup fails and evenIfUnknown is false, the product is kept.
        var productOrError = await _configurationManager.GetProduct(installed.Name);
        if (productOrError.IsT1 && !evenIfUnknown)
        {
            _logger?.LogWarning("Unknown product {product} on {clientName} is kept: {error}", installed.Name, clientName, productOrError.AsT1.GetErrorMessage());
            return null;
        }

        return new RemoveProductCommand
        {
            ClientName = clientName,
            Path = installed.Path,
            Pipeline = productOrError.IsT0 ? productOrError.AsT0.RemovePipeline : string.Empty,
        };
    }

    private static async Task<IEnumerable<object>> AsCommands(Task<RemoveProductCommand?> command) =>
        await command is { } c ? [c] : [];

    /// <summary>
    /// Client hosts are given like lines of a hosts file: "ip hostname [hostname...]". The worker
    /// reports the entries of its Deploy tool as hostname -> ip; host names ignore case.
    /// </summary>
    private static IEnumerable<object> GetHostsCommands(Client client, SetProductsInfoCommand spi)
    {
        var wanted = (client.Hosts ?? [])
            .Select(x => x.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries))
            .Where(x => x.Length > 1)
            .SelectMany(x => x.Skip(1).Select(host => (Host: host, Ip: x[0])))
            .ToArray();

        foreach (var (host, ip) in wanted)
        {
            // A host the worker does not report looks up a null Value, which differs from the ip,
            // so it is added. An existing host with a different ip is added again with the new
            // one.
            if (spi.HostsEntries.FirstOrDefault(x => x.Key.Equals(host, StringComparison.OrdinalIgnoreCase)).Value != ip)
                yield return new AddHostsEntryCommand { ClientName = client.Name, HostName = host, Ip = ip };
        }

        // Every host the worker reports but the configuration does not list is removed.
        foreach (var host in spi.HostsEntries.Keys.Where(x => !wanted.Any(w => w.Host.Equals(x, StringComparison.OrdinalIgnoreCase))))
            yield return new RemoveHostsEntryCommand { ClientName = client.Name, HostName = host };
    }

    /// <summary>
    /// Versions are the same when equal as text or, as Product.GetVersion reads them, by
    /// major.minor.patch.
    /// </summary>
    private static bool IsSameVersion(string installed, string configured) =>
        string.Equals(installed, configured, StringComparison.OrdinalIgnoreCase)
        || (SemVersion.TryParse(installed, SemVersionStyles.Any, out var a) && SemVersion.TryParse(configured, SemVersionStyles.Any, out var b)
            && a.Major == b.Major && a.Minor == b.Minor && a.Patch == b.Patch);

    #endregion

    #region artifacts

    /// <summary>
    /// Fetches the artifact from the product's source into the local repository and hands out a
    /// download token for this client.
    /// </summary>
    private async Task<OneOf<(string ArtifactName, string DownloadUrl), ErrorResponse>> PrepareArtifact(string clientName, Product product, string version)
    {
        var artifactName = product.GetArtifactName(version);
        Stream? stream;
        try
        {
            // The product's Source picks the repository that the artifact is fetched from; any
            // exception there becomes an ErrorResponse.
            stream = await _artifactsRepositoryProvider.Get(product.Source).Get(artifactName);
        }
        catch (Exception ex)
        {
            return new ErrorResponse($"{artifactName}: {ex.Message}");
        }

        if (stream is null)
            return new ErrorResponse($"Artifact {artifactName} not found");

        // The source stream is disposed once the local copy has been written.
        using (stream)
        {
            await _localArtifactsRepository.Set(artifactName, stream);
        }
        return (artifactName, GetDownloadUrl(clientName, artifactName));
    }

    private string GetDownloadUrl(string clientName, string artifactName) =>
        _deployConfiguration.AdvertisedUrl + "/artifacts?downloadToken=" + Uri.EscapeDataString(_downloadTokenRepository.AddToken(clientName, artifactName));

    /// <summary>
    /// Without a version the client's configured one is used, else the product's default.
    /// </summary>
    private async Task<PrepareArtifactResponse?> PrepareArtifact(string clientName, PrepareArtifactRequest request)
    {
        // On errors this response still goes back, carrying only ClientName and the echoed Id, so
        // the worker gets an answer without an ArtifactName.
        var response = new PrepareArtifactResponse { ClientName = clientName, Id = request.Id };
        var productOrError = await _configurationManager.GetProduct(request.ProductName);
        if (productOrError.IsT1)
        {
            _logger?.LogError("PrepareArtifactRequest of {clientName}: {error}", clientName, productOrError.AsT1.GetErrorMessage());
            return response;
        }

        var product = productOrError.AsT0;
        var version = request.Version;
        if (string.IsNullOrEmpty(version))
        {
            var products = await _configurationManager.GetProductsOfClient(clientName);
            // The client's configured version is used when it has one; otherwise the product's
            // version is taken with an empty input.
            version = products.IsT0 && products.AsT0.TryGetValue(product.Name, out var v) ? v : product.GetVersion(string.Empty);
        }

        var prepared = await PrepareArtifact(clientName, product, version);
        if (prepared.IsT1)
        {
            _logger?.LogError("PrepareArtifactRequest of {clientName}: {error}", clientName, prepared.AsT1.GetErrorMessage());
            return response;
        }

        response.ArtifactName = prepared.AsT0.ArtifactName;
        response.Pipeline = product.Pipeline;
        response.DownloadUrl = prepared.AsT0.DownloadUrl;
        return response;
    }

    /// <summary>
    /// Velopack files lie in the wellknown (S3) repository as "product/file". An absent file gives
    /// an empty response.
    /// </summary>
    private async Task<GetVelopackFileResponse?> GetVelopackFile(string clientName, GetVelopackFileRequest request)
    {
        var response = new GetVelopackFileResponse { ClientName = clientName, FileName = request.FileName, Product = request.Product };
        // Product "app" and file "releases.win-x64.json" are looked up as
        // "app/releases.win-x64.json".
        var key = $"{request.Product}/{request.FileName}";
        Stream? stream = null;
        try
        {
            stream = await _artifactsRepositoryProvider.Get("wellknown").Get(key);
        }
        catch (Exception ex)
        {
            // A failed read is only logged and is then treated like a missing file.
            _logger?.LogError(ex, "GetVelopackFile {key}", key);
        }

        if (stream is null)
        {
            _logger?.LogWarning("Velopack file {key} not found", key);
            return response;
        }

        // The file is copied into memory so its length can be checked.
        using var ms = new MemoryStream();
        using (stream)
        {
            await stream.CopyToAsync(ms);
        }
        // Files of up to 1 MiB are sent inline unless the request asks for a URL.
        if (!request.AlwaysAsUrl && ms.Length <= VelopackInlineLimit)
        {
            response.Data = ByteString.CopyFrom(ms.ToArray());
        }
        else
        {
            // Larger files are stored locally as "product-file", for example
            // "app-releases.win-x64.json", and reached through a token URL.
            var localName = $"{request.Product}-{request.FileName}";
            // Copying the file into memory left the position at the end, so it is rewound before
            // the stream is stored.
            ms.Position = 0;
            await _localArtifactsRepository.Set(localName, ms);
            response.DownloadUrl = GetDownloadUrl(clientName, localName);
        }
        return response;
    }

    #endregion

    #region variables

    private async Task<TransformSettingsResponse?> TransformSettings(string clientName, TransformSettingsRequest request)
    {
        var variables = await _configurationManager.GetVariables(clientName, request.ArtifactName);
        if (variables.IsT1)
        {
            _logger?.LogError("TransformSettingsRequest {artifact} of {clientName}: {error}", request.ArtifactName, clientName, variables.AsT1.GetErrorMessage());
            // Returning null means the worker gets no answer.
            return null;
        }

        return new TransformSettingsResponse
        {
            ClientName = clientName,
            ArtifactName = request.ArtifactName,
            FileName = request.FileName,
            Content = new JsonTransformer(_logger).Transform(request.Content, variables.AsT0),
        };
    }

    /// <summary>
    /// Returns the asked variables (all when none are named), evaluated against each other.
    /// </summary>
    private async Task<GetVariablesResponse?> GetVariables(string clientName, GetVariablesRequest request)
    {
        var variables = await _configurationManager.GetVariables(clientName, request.ArtifactName);
        if (variables.IsT1)
        {
            _logger?.LogError("GetVariablesRequest {artifact} of {clientName}: {error}", request.ArtifactName, clientName, variables.AsT1.GetErrorMessage());
            return null;
        }

        // Values are evaluated against the dictionary built from all variables, so one variable
        // can refer to another even when only some are asked for.
        var dictionary = VariableDictionaryHelper.Create(variables.AsT0);
        var response = new GetVariablesResponse { ClientName = clientName, ArtifactName = request.ArtifactName };
        foreach (var (name, value) in variables.AsT0.Where(x => request.Variables.Count == 0 || request.Variables.Contains(x.Key)))
            response.Variables.Add(name, dictionary.Evaluate(value) ?? string.Empty);
        return response;
    }

    #endregion

    #region certificates

    /// <summary>
    /// A client needs a certificate unless it reports a current one that the PKI issued to it
    /// and whose alternative names still match its configuration. With a KeyType the worker makes
    /// key and request itself (one command per product with certificate settings), without one
    /// the server issues certificate and key.
    /// </summary>
    private async Task<IEnumerable<object>> GetCertificateCommands(string clientName, SetCertificatesInfoCommand sci)
    {
        var clientOrError = await _configurationManager.GetClient(clientName);
        if (clientOrError.IsT1)
        {
            _logger?.LogError("Certificates of {clientName}: {error}", clientName, clientOrError.AsT1.GetErrorMessage());
            return [];
        }

        var client = clientOrError.AsT0;
        using var identityManager = _identityManagerFactory();
        var now = DateTime.UtcNow;
        // Only certificates named for this client and valid now (NotBefore ≤ now < NotAfter)
        // count. A missing date makes the comparison false, so that certificate is skipped.
        var thumbs = sci.Entries
            .Where(x => x.Name == client.Name && x.NotBefore?.ToDateTime() <= now && x.NotAfter?.ToDateTime() > now)
            .Select(x => x.Thumb)
            .ToArray();
        if (thumbs.Length > 0)
        {
            var issued = await identityManager.GetCertificates(client.Name);
            if (issued.IsT1)
            {
                _logger?.LogError("Certificates of {clientName}: {error}", clientName, issued.AsT1.GetErrorMessage());
                return [];
            }
            // Thumbprints are compared with case ignored; the first certificate that was issued
            // here and still has valid alternative names means nothing needs to be done.
            foreach (var cert in issued.AsT0.Where(c => thumbs.Contains(c.Thumbprint, StringComparer.OrdinalIgnoreCase)))
            {
                var valid = await identityManager.HasValidAlternativeNames(cert);
                if (valid.IsT0 && valid.AsT0)
                    return [];
            }
        }

        _logger?.LogInformation("{clientName} has no valid certificate", clientName);
        // Without a KeyType, the server creates both the certificate and the key and sends them as
        // PEM.
        if (string.IsNullOrEmpty(client.KeyType))
        {
            var created = await identityManager.CreateCertificate(client.Name);
            if (created.IsT1)
            {
                _logger?.LogError("CreateCertificate {clientName}: {error}", clientName, created.AsT1.GetErrorMessage());
                return [];
            }
            using var cert = created.AsT0;
            // The RSA key is used when there is one, otherwise ECDsa; with neither, an empty key
            // is sent.
            var key = (AsymmetricAlgorithm?)cert.GetRSAPrivateKey() ?? cert.GetECDsaPrivateKey();
            return [new DeployCertificate2Command
            {
                ClientName = clientName,
                Cn = client.Name,
                Cert = ByteString.CopyFromUtf8(cert.ExportCertificatePem()),
                Key = ByteString.CopyFromUtf8(key?.ExportPkcs8PrivateKeyPem() ?? string.Empty),
            }];
        }

        var commands = new List<object>();
        foreach (var productName in (client.Products ?? []))
        {
            var product = await _configurationManager.GetProduct(productName);
            // A product counts if any of its four certificate settings is non-empty.
            if (product.IsT0 && (product.AsT0.ScriptBeforeCert + product.AsT0.CopyCertTo + product.AsT0.CopyKeyTo + product.AsT0.ScriptAfterCert).Length > 0)
                commands.Add(NewDeployCertificateCommand(client, product.AsT0));
        }
        // If no product has certificate settings, one command with empty product settings still
        // asks the worker for a certificate.
        if (commands.Count == 0)
            commands.Add(NewDeployCertificateCommand(client, Product.Empty));
        return commands;
    }

    private static DeployCertificateCommand NewDeployCertificateCommand(Client client, Product product) => new()
    {
        ClientName = client.Name,
        Pipeline = product.Pipeline,
        ScriptBeforeCert = product.ScriptBeforeCert,
        CopyKeyTo = product.CopyKeyTo,
        CopyCertTo = product.CopyCertTo,
        ScriptAfterCert = product.ScriptAfterCert,
        KeyType = client.KeyType,
        Cn = client.Name,
    };

    /// <summary>
    /// Data is the request in DER; the answer carries the certificate and the CA chain as PEM.
    /// </summary>
    private async Task<SignCertificateResponse?> SignCertificate(string clientName, SignCertificateRequest request)
    {
        using var identityManager = _identityManagerFactory();
        // The request bytes are signed for the authenticated client name.
        var signed = await identityManager.SignCertificateRequest(clientName, request.Data.ToByteArray());
        if (signed.IsT1)
        {
            _logger?.LogError("SignCertificateRequest of {clientName}: {error}", clientName, signed.AsT1.GetErrorMessage());
            return null;
        }

        using var cert = signed.AsT0;
        // If the chain cannot be read, the answer still goes out with an empty Chain.
        var chain = await identityManager.GetCaChainCertificate();
        return new SignCertificateResponse
        {
            ClientName = clientName,
            Id = request.Id,
            Data = ByteString.CopyFromUtf8(cert.ExportCertificatePem()),
            Chain = chain.IsT0 ? chain.AsT0 : string.Empty,
        };
    }

    private async Task<SetClientCertificateResponse?> SetClientCertificate(string clientName, SetClientCertificateRequest request)
    {
        using var identityManager = _identityManagerFactory();
        // Records the certificate with this Serial for the client; on failure the worker gets no
        // answer.
        var result = await identityManager.SetClientCertificate(clientName, request.Serial);
        if (result.IsT1)
        {
            _logger?.LogError("SetClientCertificateRequest of {clientName}: {error}", clientName, result.AsT1.GetErrorMessage());
            return null;
        }

        return new SetClientCertificateResponse { ClientName = clientName, Serial = request.Serial };
    }

    #endregion

    /// <summary>
    /// Any severity not listed maps to Critical.
    /// </summary>
    private static LogLevel ToLogLevel(LogSeverity severity) => severity switch
    {
        LogSeverity.Verbose => LogLevel.Trace,
        LogSeverity.Debug => LogLevel.Debug,
        LogSeverity.Information => LogLevel.Information,
        LogSeverity.Warning => LogLevel.Warning,
        LogSeverity.Error => LogLevel.Error,
        _ => LogLevel.Critical,
    };
}
