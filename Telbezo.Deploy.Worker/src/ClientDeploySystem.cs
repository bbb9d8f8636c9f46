/*
 * Connects this worker process to a deploy server as a Proto.Actor remote client and exposes the
 * client-side operations the host calls. Login gets a bearer token and sets ClientName. The token
 * is either checked against the server as given, or obtained by exchanging a short-lived JWT
 * signed with the client certificate. Initialize then builds an actor system whose gRPC calls
 * carry that token, spawns the downloader, deployer, velopack, worker and restarter actors, and
 * reports whether the worker exists. StartRunDeploy schedules repeated RunDeploy messages to the
 * worker, and Download asks the worker and downloader for an artifact and unpacks it beside the
 * install folder. Dead letters, lost endpoints and failed guarded actors lead to either a delayed
 * restart request or Reset, which tears the system down so Initialize can run again.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf.Reflection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using OneOf;
using Proto;
using Proto.Remote;
using Proto.Remote.GrpcNet;
using Proto.Router;
using Proto.Timers;
using Serilog.Context;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker.Actors;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker;
using TokenTypes = OneOf.OneOf<string, X509Certificate2>;

/// <summary>
/// Holds at most one actor system at a time. The nullable fields below are filled by
/// InitializeWithToken and cleared by Reset. Login must run before Initialize, because the token is
/// built into the remote configuration when the system is created.
/// </summary>
public class ClientDeploySystem
{
    /// <summary>
    /// Set by Login, from the server's answer or from the certificate. InitializeWithToken copies
    /// it into the products and worker configs, so a later change does not reach them, although the
    /// middlewares read the property for every message.
    /// </summary>
    public string ClientName { get; private set; } = string.Empty;
    public const string ClientWorkerName = "worker";
    public const string ClientDeployerName = "deployer";
    public const string ClientDownloaderName = "downloader";
    /// <summary>
    /// Actor id on the server side; _server points at this name on the server address.
    /// </summary>
    public const string ServerClientCoordinatorName = "deploy";
    /// <summary>
    /// Names passed to SpawnNamed, so these actors get fixed ids within the local system.
    /// </summary>
    public const string RestarterName = "restarter";
    public const string VelopackName = "velopack";
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<ClientDeploySystem> _logger;
    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// Target of SendToServer, Log and the worker config; the constructor builds it from the server
    /// address with the https scheme removed.
    /// </summary>
    private readonly PID _server;
    /// <summary>
    /// Both URLs append a path to ServerAddress with its scheme kept, unlike _server.
    /// </summary>
    private readonly string _tokenUrl;
    private readonly string _clientNameUrl;
    private readonly ClientDeploySystemConfig _deployWorkerConfig;
    private readonly CertHelper _certHelper;
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly bool _restartOnFailure;
    private readonly TimeSpan _restartOnFailureDelay;
    /// <summary>
    /// Time the last restart was scheduled from the event stream handler; used to ignore further
    /// triggers within _restartOnFailureDelay.
    /// </summary>
    private DateTime? _restarted = null;
    private readonly ClientDeploySystemLoggingAdaptorSink _loggingAdaptor;
    /// <summary>
    /// Stays empty until Login succeeds; Initialize uses whatever value is stored here.
    /// </summary>
    private string _token = string.Empty;
    private ActorSystem? _system;
    private EventStreamSubscription<object>? _subscription;
    private IRemote? _remote;
    private IRootContext? _clientContext;
    private PID? _downloaderPID;
    private PID? _workerPID;
    private PID? _restarterPID;
    private PID? _velopackPID;
    /// <summary>
    /// Returned by SendRepeatedly in StartRunDeploy; Reset cancels it so RunDeploy messages stop.
    /// </summary>
    private CancellationTokenSource? _cancelRunDeploy = null;

    public ClientDeploySystem(ClientDeploySystemConfig deployWorkerConfig
        , IHttpClientFactory httpClientFactory
        , ILoggerFactory loggerFactory
        , IHostApplicationLifetime hostApplicationLifetime
        , CertHelper certHelper
        , ClientDeploySystemLoggingAdaptorSink loggingAdaptor)
    {
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<ClientDeploySystem>();
        _httpClientFactory = httpClientFactory;
        _server = PID.FromAddress(deployWorkerConfig.ServerAddress.Replace("https://", ""), ServerClientCoordinatorName);
        _tokenUrl = deployWorkerConfig.ServerAddress + "/token";
        _clientNameUrl = deployWorkerConfig.ServerAddress + "/clients";
        _deployWorkerConfig = deployWorkerConfig;
        _certHelper = certHelper;
        _hostApplicationLifetime = hostApplicationLifetime;
        _restartOnFailure = deployWorkerConfig.RestartOnFailure;
        _restartOnFailureDelay = deployWorkerConfig.RestartOnFailureDelayInSeconds;
        _loggingAdaptor = loggingAdaptor;
        // The hash code tells instances apart in logs; the same value appears in the warning about
        // missing restart subscribers.
        _logger.LogInformation("Create ClientDeploySystem {hash}", GetHashCode());
        // Computed once here; the sender middleware attaches it as a header to every message the
        // worker sends.
        Version = GetVersion();
    }

    /// <summary>
    /// True only while the root context and worker PID set by InitializeWithToken are present; it
    /// does not wait for or check the remote connection started in the background.
    /// </summary>
    public bool IsConnected => _clientContext != null && _workerPID != null;
    public string Version { get; }

    /// <summary>
    /// Raised directly when no restarter actor exists yet, or by the restarter actor after a
    /// scheduled RestartCommand arrives.
    /// </summary>
    public event EventHandler? OnRequireRestart;

    /// <summary>
    /// When not initialized the message is dropped without error, because of the null-conditional
    /// call.
    /// </summary>
    public void SendToServer(object message)
    {
        _clientContext?.Send(_server, message);
    }

    /// <summary>
    /// Forwards the request to the velopack actor and waits up to
    /// Constants.HttpClientDownloadTimeout. A missing context, a missing actor, a timeout or any
    /// other exception all yield a default-constructed response instead of an exception.
    /// </summary>
    public async Task<GetVelopackFileResponse> GetVelopackFile(GetVelopackFileRequest request)
    {
        var result = new GetVelopackFileResponse();
        if (_clientContext == null)
        {
            _logger.LogWarning("GetVelopackFile: _clientContext is null");
            return result;
        }
        if (_velopackPID == null)
        {
            _logger.LogWarning("GetVelopackFile: _velopackPID is null");
            return result;
        }
        try
        {
            result = await _clientContext
                            .RequestAsync<GetVelopackFileResponse>(_velopackPID,
                                request,
                                Constants.HttpClientDownloadTimeout);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetVelopackFile");
            return result;
        }
        return result;
    }

    /// <summary>
    /// The T0 branch takes a ready token and confirms it by asking the server for the client name.
    /// The T1 branch signs a JWT with the certificate, exchanges it for a token, and takes the name
    /// from the certificate. Returns true, or the HTTP or transport error as an ErrorResponse.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> Login(TokenTypes authInfo, CancellationToken cancellationToken)
    {
        if (authInfo.IsT0)
        {
            _token = authInfo.AsT0;
            _logger.LogDebug("using token to login");
            using var httpClient = _httpClientFactory.CreateClient();
            httpClient.Timeout = Constants.HttpClientTimeout;
            {
                // If this fails, _token has already been replaced by the given token while
                // ClientName keeps its previous value.
                var name = await GetClientName(httpClient, _token, cancellationToken);
                if (name.IsT1)
                    return name.AsT1;
                ClientName = name.AsT0;
            }
        }
        else
        {
            _logger.LogDebug("using certificate to login");
            var cert = authInfo.AsT1;
            using var httpClient = _httpClientFactory.CreateClient();
            httpClient.Timeout = Constants.HttpClientTimeout;
            {
                var response = await GetToken(httpClient, cert, cancellationToken);
                if (response.IsT1)
                    return response.AsT1;
                _token = response.AsT0;
                // Here the name comes from the certificate, not from the server.
                ClientName = CertHelper.GetName(cert);
            }
        }

        return true;
    }

    /// <summary>
    /// Runs Initialize and, only when it returns true, schedules RunDeploy to the worker: first
    /// after 3 seconds, then every configured deploy interval. The Initialize result is returned
    /// unchanged.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> StartRunDeploy(CancellationToken cancellationToken)
    {
        var init = await Initialize(cancellationToken);
        if (init.IsT0 && init.AsT0)
        {
            // A Reset triggered from the event stream may already have cleared these fields since
            // Initialize returned.
            if (_system == null || _workerPID == null)
                return new ErrorResponse("System has to be initialized!");
            var deployIntervall = _deployWorkerConfig.GetDeployIntervall();
            _logger.LogInformation("Deployinterval is {interval}", deployIntervall);
            // The cancellation source is stored so that Reset can stop the repeated sends.
            _cancelRunDeploy = _system.Root
                            .Scheduler()
                            .SendRepeatedly(TimeSpan.FromSeconds(3),
                                deployIntervall,
                                _workerPID,
                                new Deploy.Worker.Messages.RunDeploy());
        }
        return init;
    }

    /// <summary>
    /// Asks the worker to prepare the product on the server, fetches it through the downloader
    /// pool, unpacks it into a new sibling folder of the install directory, and has the server
    /// transform appsettings.json. An optional command is then run in that folder. Timeouts and
    /// exceptions return an ErrorResponse, while prepare, download or transform errors end the
    /// process.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> Download(string productName
                                , string execute
                                , bool asSudo
                                , CancellationToken c)
    {
        _logger.LogInformation("Download {product}", productName);
        if (_system is null || _workerPID is null || _downloaderPID is null)
            return new ErrorResponse("System has to be initialized!");
        // productPath stays empty when the prepare response carries no download URL; the execute
        // step below still runs in that case.
        var prepare = new Worker.Messages.ServerRequest<PrepareArtifactRequest>(new PrepareArtifactRequest() { ProductName = productName });
        var productPath = string.Empty;
        try
        {
            {
                // A failed request ends the whole process with exit code -1 instead of returning
                // an ErrorResponse.
                var prepareResult = await _system.Root.RequestSave<Worker.Messages.ServerResponse<PrepareArtifactResponse>>(_workerPID, prepare, Constants.ActorTimeServer_30Sec);
                if (prepareResult.IsError)
                {
                    _logger.LogError("Prepare failed: {msg}", prepareResult.Msg);
                    Environment.Exit(-1);
                }
                var prepareResponse = prepareResult.Response;
                // A missing response, missing inner response or empty URL skips download and
                // extraction entirely.
                if (!string.IsNullOrEmpty(prepareResponse?.Response?.DownloadUrl))
                {
                    var downloadResult = await _system.Root.RequestSave<Worker.Messages.DownloadProductResponse>(_downloaderPID,
                                                    new Worker.Messages.DownloadProduct(prepareResponse.Response.DownloadUrl),
                                                    Constants.ActorTimeServer_30Sec);
                    if (downloadResult.IsError)
                    {
                        _logger.LogError("Download failed: {msg}", downloadResult.Msg);
                        Environment.Exit(-1);
                    }
                    var downloadResponse = downloadResult.Response;
                    // StreamResponse holds either the content stream (T0) or an error (T1); a null
                    // downloadResponse also falls to the else branch.
                    if (downloadResponse?.StreamResponse.IsT0 ?? false)
                    {
                        var nameParts = RegexHelpers.ParseArtifactName(prepareResponse.Response.ArtifactName);

                        // Builds the target folder in the parent of the application base
                        // directory, so new products sit next to the current install. The optional
                        // detail letter goes into the fifth name slot.
                        string GetProductPath(char? detail)
                        {
                            var name = RegexHelpers.GetName(nameParts.productName, nameParts.target, nameParts.version, string.Empty, detail.HasValue ? $"{detail}" : string.Empty, nameParts.canary, "");
                            return Path.Combine(new DirectoryInfo(AppContext.BaseDirectory).Parent!.FullName, name);
                        }

                        productPath = GetProductPath(null);
                        // Example: if the plain name exists, 'a' is tried; if the 'a' and 'b'
                        // folders also exist, the 'c' folder is used. The loop stops at 'z' even
                        // when that folder exists too.
                        if (Directory.Exists(productPath))
                        {
                            var nr = 'a';
                            var productPathTemp = GetProductPath(nr);
                            while (Directory.Exists(productPathTemp) && nr < 'z')
                            {
                                nr++;
                                productPathTemp = GetProductPath(nr);
                            }
                            productPath = productPathTemp;
                        }
                        // Reached when the plain name and all 26 lettered names are taken; the
                        // process then exits.
                        if (Directory.Exists(productPath))
                        {
                            _logger.LogError("Download: Directory {productPath} already exists", productPath);
                            Environment.Exit(-1);
                        }

                        _logger.LogInformation("Using {productPath}", productPath);
                        Directory.CreateDirectory(productPath);
                        const string settingsName = "appsettings.json";
                        // Use MemoryStream to ensure stream is seekable (required by ZipArchive)
                        using var memStr = new MemoryStream();
                        await downloadResponse.StreamResponse.AsT0.CopyToAsync(memStr);
                        // Because using declarations are disposed in reverse order, the archive is
                        // disposed before memStr. Update mode also requires the stream to be
                        // writable, which MemoryStream is.
                        using var zip = new System.IO.Compression.ZipArchive(memStr, System.IO.Compression.ZipArchiveMode.Update);
                        // Iterates over an array copy of the entry list.
                        foreach (var entry in zip.Entries.ToArray())
                        {
                            // FullName includes folders, so only an appsettings.json at the
                            // archive root matches, in any letter case. A file such as
                            // lib/appsettings.json is extracted like any other entry.
                            if (entry.FullName.Equals(settingsName, StringComparison.OrdinalIgnoreCase))
                            {
                                _logger.LogInformation("Found {settingsName}", settingsName);
                                var settingsStream = entry.Open();
                                using var settingsReader = new StreamReader(settingsStream);
                                // The transform request names the artifact from the downloaded
                                // file name with only product name and target filled, so version
                                // and the other parts are sent empty.
                                var productPathParts = RegexHelpers.ParseArtifactName(downloadResponse.FileName);
                                var request = new ServerRequest<TransformSettingsRequest>(new TransformSettingsRequest()
                                {
                                    ArtifactName = RegexHelpers.GetName(productPathParts.productName, productPathParts.target, "", "", "", "", ""),
                                    FileName = settingsName,
                                    ClientName = ClientName,
                                    Content = settingsReader.ReadToEnd()
                                });
                                // The worker relays the settings text to the server, along with
                                // ClientName, and returns the transformed content.
                                var transformResult = await _system.Root.RequestSave<ServerResponse<TransformSettingsResponse>>(_workerPID, request, Constants.ActorTimeServer_30Sec);
                                if (transformResult.IsError)
                                {
                                    _logger.LogError("Transform failed: {msg}", transformResult.Msg);
                                    Environment.Exit(-1);
                                }

                                // Only the transformed text is written; the original entry is
                                // never extracted because of the continue below.
                                var content = transformResult.Response.Response.Content;
                                _logger.LogInformation("Writing {settingsName}", settingsName);
                                await File.WriteAllTextAsync(Path.Combine(productPath, settingsName), content);
                                // The StreamReader's using also closes this stream at the end of
                                // the iteration; closing twice is harmless.
                                settingsStream.Close();
                                continue;
                            }
                            // Entries that NupkgExtractor.IsExcludeEntry reports are not written.
                            // Every other entry overwrites any file of the same name, so entries
                            // with equal names from different folders end with the last one
                            // written.
                            if (NupkgExtractor.IsExcludeEntry(entry))
                                continue;
                            // Files are written flat into productPath by entry name, without the
                            // archive's folder structure, and keep their stored file mode.
                            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, Path.Combine(productPath, entry.Name), true);
                        }
                    }
                    else
                    {
                        // Uses the T1 error text; when downloadResponse is null the generic text
                        // is returned.
                        return new ErrorResponse(downloadResponse?.StreamResponse.AsT1.GetErrorMessage() ?? "Download failed");
                    }
                }
            }
        }
        catch (TimeoutException)
        {
            // A TimeoutException anywhere in the block is reported as a timeout for this product.
            _logger.LogWarning("Timeout");
            return new ErrorResponse("Timeout Downloading " + productName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Download");
            // GetBaseException returns the innermost exception, so wrapped errors report their
            // root message.
            return new ErrorResponse(ex.GetBaseException().Message);
        }
        _logger.LogDebug("Download {product} done", productName);

        // The command runs with productPath as working directory, optionally with sudo, and with a
        // 10-minute cancel limit. Its outcome is only logged and does not change the return value.
        if (!string.IsNullOrEmpty(execute))
        {
            _logger.LogInformation("Execute {execute}", execute);
            var strategy = new ExecuteStrategy(_logger);
            var execRes = await strategy.RunProcess(new RunProcessConfig(execute)
            {
                WorkingDirectory = productPath,
                AsSudo = asSudo,
                CancelAfter = TimeSpan.FromMinutes(10)
            });
            // The error output is logged in place of the info output whenever it is not empty.
            _logger.LogInformation("Execute done {success}: {info}", execRes.success, string.IsNullOrEmpty(execRes.error) ? execRes.info : execRes.error);
        }

        // Completion is reported as false in the T0 slot; callers see errors only through T1.
        return false;
    }

    /// <summary>
    /// Builds the system with the current _token. Any exception, error result or missing worker
    /// becomes an ErrorResponse and is followed by a full Reset, so a failed attempt leaves the
    /// fields cleared for the next try.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> Initialize(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Initialize ClientDeploySystem");
        OneOf<bool, ErrorResponse> response;
        try
        {
            response = InitializeWithToken(_token, cancellationToken);
            // IsConnected is checked again because a Reset started by the event stream
            // subscription may already have cleared the fields.
            if (response.IsT0 && !IsConnected)
                response = new ErrorResponse("Client is not connected");
        }
        catch (Exception ex)
        {
            _logger.LogInformation("Could not connected");
            response = new ErrorResponse(ex.GetBaseException().Message);
        }
        if (response.IsT1)
        {
            _logger.LogWarning(response.AsT1.GetErrorMessage());
            await Reset();
        }
        return response;
    }

    /// <summary>
    /// Sends only while both the root context and the remote exist. InitializeWithToken registers
    /// this instance with the logging adaptor and Reset removes it.
    /// </summary>
    public void Log(LogMessage message)
    {
        if (_clientContext != null && _remote != null)
            _clientContext?.Send(_server, message);
    }

    /// <summary>
    /// The setup order matters: create the system, subscribe to its event stream, start the remote
    /// without awaiting it, then spawn actors so that each one's dependencies already exist.
    /// Deployer and velopack get a lambda for the worker PID because the worker is spawned after
    /// them, and the worker config needs the deployer PID.
    /// </summary>
    private OneOf<bool, ErrorResponse> InitializeWithToken(string token, CancellationToken cancellationToken)
    {
        ActorSystemConfig config =
            ActorSystemConfig
                .Setup()
                .WithActorRequestTimeout(Constants.ActorTimeServer_30Sec)
                .WithThreadPoolStatsTimeout(Constants.ThreadPoolStatsTimeout);

        // The token is captured into the gRPC call credentials here, so a new token only takes
        // effect with a newly built system.
        RemoteConfig remoteConfig = CreateClientConfig(token);

        _system = new ActorSystem(config)
            .WithClientRemote(remoteConfig);

        // Lost endpoints and dead letters trigger either a restart request or a Reset, depending
        // on _restartOnFailure; every other event is only logged.
        _subscription = _system.EventStream.Subscribe(m =>
        {
            switch (m)
            {
                case EndpointTerminatedEvent _:
                case DeadLetterEvent _:
                    if (_restartOnFailure)
                    {
                        _logger.LogInformation("Restart due to {type} {info}"
                            , m.GetType().Name
                            , m is DeadLetterEvent dm ? dm.Message.GetType().Name : string.Empty);
                        // Without subscribers a restart cannot be carried out by the host, so only
                        // a warning is logged.
                        if (OnRequireRestart != null && OnRequireRestart.GetInvocationList().Length > 0)
                        {
                            // Before the restarter actor exists, the event is raised at once with
                            // no throttling.
                            if (_restarterPID != null)
                            {
                                // Throttle example with a 30-second delay: a restart scheduled at
                                // t=0 causes a trigger at t=20 to be ignored, while one at t=31
                                // schedules another.
                                if (_restarted.HasValue && _restarted.Value > DateTime.Now.Subtract(_restartOnFailureDelay))
                                {
                                    return;
                                }
                                else
                                {
                                    _restarted = DateTime.Now;
                                    _logger.LogDebug("restart is delayed {delay}", _restartOnFailureDelay);
                                    // Null-conditional because Reset may have cleared _system; the
                                    // scheduled RestartCommand reaches the restarter after the
                                    // delay.
                                    _system?.Root
                                        .Scheduler()
                                        .SendOnce(_restartOnFailureDelay,
                                            _restarterPID,
                                            new RestartCommand());
                                }
                            }
                            else
                                OnRequireRestart.Invoke(this, new EventArgs());

                        }
                        else
                        {
                            _logger.LogWarning("No subscribers to OnRequireRestart {hash}!", GetHashCode());
                        }
                    }
                    else
                    {
                        _logger.LogInformation("Reset due to {type} {info}"
                            , m.GetType().Name
                            , m is DeadLetterEvent dm ? dm.Message.GetType().Name : string.Empty);
                        // Reset is not awaited, so the handler returns while the system is still
                        // shutting down.
                        _ = Reset();
                    }
                    break;
                default:
                    _logger.LogWarning("Unhandled Message in EventStream {type}", m.GetType().Name);
                    break;
            }
        });

        _remote = _system.Remote();
        // Not awaited: the connection is set up in the background, and initialization goes on
        // without waiting for it.
        _ = _remote.StartAsync();
        // Cancellation is checked only at this point; later steps ignore the token.
        if (cancellationToken.IsCancellationRequested)
        {
            _ = Reset();
            return new ErrorResponse("Cancelled");
        }
        // Used as guardian strategy for the deployer, velopack and worker actors. With
        // _restartOnFailure the failed actor resumes and a restart is scheduled; otherwise the
        // system is reset and the actor stopped.
        var strategy = new OneForOneStrategy(
            decider: (pid, reason) =>
            {
                _logger.LogInformation("Actor '{pid}' stopped ({reason})", pid.Id, reason.GetBaseException().Message);
                if (_restartOnFailure)
                {
                    // Unlike the event stream path, there is no _restarted throttle here, so each
                    // failure schedules its own RestartCommand.
                    if (_restarterPID != null)
                    {
                        _logger.LogDebug("restart is delayed: {delay}", _restartOnFailureDelay);
                        _system?.Root
                            .Scheduler()
                            .SendOnce(_restartOnFailureDelay,
                                _restarterPID,
                                new RestartCommand());
                    }
                    else
                        OnRequireRestart?.Invoke(this, new EventArgs());
                    // Resume keeps the actor and its state and continues with the next message.
                    return SupervisorDirective.Resume;
                }
                _ = Reset();
                return SupervisorDirective.Stop;
            },
            maxNrOfRetries: 0,
            withinTimeSpan: null
        );

        // Pushes the current ClientName into the Serilog log context around each received message,
        // so log entries written while handling it carry the name.
        Func<Receiver, Receiver> captureMiddleware = (next) => async (context, envelope) =>
        {
            using (LogContext.PushProperty(Constants.LogContextClientName, ClientName))
                await next(context, envelope);
        };
        // Attached only to the worker, so only messages sent by the worker get the ClientName and
        // Version headers.
        Func<Sender, Sender> senderMiddleware = (next) => async (context, target, envelope) =>
        {
            var msg = envelope.WithHeader(RemoteMessageMetadataNames.ClientName, ClientName)
                        .WithHeader(RemoteMessageMetadataNames.Version, Version);
            await next(context, target, msg);
        };

        _clientContext = _system.Root;
        var downProps = Props.FromProducer(() => new DownloadActor(_httpClientFactory, token, _loggerFactory.CreateLogger<DownloadActor>()))
                                .WithReceiverMiddleware(captureMiddleware);
        // Round-robin pool of three DownloadActors, each created with the token; its routees use
        // the default supervision strategy.
        var downRouterProps = _clientContext.NewRoundRobinPool(downProps, 3)
                                .WithReceiverMiddleware(captureMiddleware)
                                .WithChildSupervisorStrategy(Supervision.DefaultStrategy);
        _downloaderPID = _clientContext.SpawnNamed(downRouterProps, ClientDownloaderName);

        // Spawned without a name; its PID is passed only to the deployer.
        var freePortPID = _clientContext.Spawn(Props
                                .FromProducer(() => new FreePortActor(_loggerFactory.CreateLogger<FreePortActor>()))
                                .WithReceiverMiddleware(captureMiddleware));

        // ClientName is copied at this moment; later changes do not reach the products actor.
        var productsConfig = new ProductsActor.Config
        {
            ClientName = ClientName,
            BasePath = _deployWorkerConfig.Path
        };
        var productsPID = _clientContext.Spawn(Props.FromProducer(()
                    => new ProductsActor(productsConfig, _loggerFactory.CreateLogger<ProductsActor>()))
                    .WithReceiverMiddleware(captureMiddleware));

        var removerPID = _clientContext.Spawn(Props.FromProducer(()
                    => new RemoveProductActor(productsPID
                                                , _hostApplicationLifetime
                                                , () => new DeployExecutionStrategy(_loggerFactory.CreateLogger<DeployExecutionStrategy>())
                                                , _loggerFactory.CreateLogger<RemoveProductActor>()))
                                .WithReceiverMiddleware(captureMiddleware));
        // The worker PID is looked up each time the lambda runs; an empty PID is returned while
        // _workerPID is null.
        var deployProps = Props.FromProducer(()
                    => new DeployActor(() => _workerPID ?? new PID()
                                        , _downloaderPID
                                        , freePortPID
                                        , removerPID
                                        , _deployWorkerConfig
                                        , () => new DeployExecutionStrategy(_loggerFactory.CreateLogger<DeployExecutionStrategy>())
                                        , _loggerFactory.CreateLogger<DeployActor>()));
        var deployWithGuard = deployProps.WithReceiverMiddleware(captureMiddleware)
                                .WithGuardianSupervisorStrategy(strategy);
        var deployerPID = _clientContext.SpawnNamed(deployWithGuard, ClientDeployerName);

        var velopackProps = Props.FromProducer(()
           => new VelopackWorkerActor(() => _workerPID ?? new PID()
                                       , _downloaderPID
                                       , _deployWorkerConfig
                                       , _loggerFactory.CreateLogger<VelopackWorkerActor>()));
        var velopackWithGuard = velopackProps.WithReceiverMiddleware(captureMiddleware)
                                .WithGuardianSupervisorStrategy(strategy);
        _velopackPID = _clientContext.SpawnNamed(velopackWithGuard, VelopackName);

        // The worker receives the deployer and products PIDs spawned above, plus the server PID,
        // for relaying requests.
        var workerConfig = new WorkerActor.Config
        {
            ClientName = ClientName,
            Server = _server,
            DeployerActor = deployerPID,
            ProductsWorker = productsPID,
            BasePath = _deployWorkerConfig.Path
        };
        var workerProps = Props.FromProducer(()
                    => new WorkerActor(workerConfig
                                        , _certHelper
                                        , () => new DeployExecutionStrategy(_loggerFactory.CreateLogger<DeployExecutionStrategy>())
                                        , _hostApplicationLifetime
                                        , _loggerFactory.CreateLogger<WorkerActor>()))
                    .WithReceiverMiddleware(captureMiddleware)
                    .WithSenderMiddleware(senderMiddleware)
                    .WithGuardianSupervisorStrategy(strategy);
        _workerPID = _clientContext.SpawnNamed(workerProps, ClientWorkerName);

        // On RestartCommand, raises OnRequireRestart and then sends RestartServiceCommand to the
        // worker. Because AppContext.BaseDirectory ends with a separator, GetDirectoryName returns
        // that directory itself: "/opt/app/" becomes "/opt/app".
        _restarterPID = _clientContext.SpawnNamed(Props.FromFunc(context =>
            {
                if (context.Message is RestartCommand)
                {
                    _logger.LogInformation("Invoke Restart");
                    OnRequireRestart?.Invoke(this, new EventArgs());
                    context.Send(_workerPID, new RestartServiceCommand()
                    {
                        ClientName = ClientName,
                        Path = Path.GetDirectoryName(AppContext.BaseDirectory)
                    });
                }
                return Task.CompletedTask;
            }), RestarterName);

        // From here on the logging adaptor can use this instance, until Reset removes it.
        _loggingAdaptor.Introduce(this);
        if (!IsConnected)
            return new ErrorResponse("Not Connected");
        return true;
    }

    /// <summary>
    /// Teardown order: detach logging, stop the RunDeploy schedule, and clear the context and
    /// worker so IsConnected turns false and sends become no-ops. The subscription is dropped
    /// before shutdown, so events raised while shutting down no longer reach the handler. Remote
    /// and system failures are logged and swallowed, so Reset always runs to the end.
    /// </summary>
    internal async Task Reset()
    {
        _logger.LogInformation("Reset");

        _loggingAdaptor.Remove(this);
        _cancelRunDeploy?.Cancel();
        _clientContext = null;
        _workerPID = null;
        _subscription?.Unsubscribe();
        if (_remote != null)
        {
            _logger.LogInformation("Shutdown Remote");
            try
            {
                // Shuts the remote down gracefully before the actor system itself.
                await _remote.ShutdownAsync(true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Reset");
            }
            _remote = null;
        }
        if (_system != null)
        {
            _logger.LogInformation("Shutdown Actorsystem");
            try
            {
                await _system.ShutdownAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "_system.ShutdownAsync");
            }
            try
            {
                await _system.DisposeAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "_system.DisposeAsync");
            }
            _system = null;
        }
    }

    #region Auth

    /// <summary>
    /// Sends GET to the clients endpoint with the bearer token and treats a non-empty body as the
    /// client name. A non-success status returns code and reason phrase. An empty body or any
    /// exception, cancellation included, becomes an ErrorResponse.
    /// </summary>
    private async Task<OneOf<string, ErrorResponse>> GetClientName(HttpClient httpClient, string token, CancellationToken cancellationToken)
    {
        var message = new HttpRequestMessage(HttpMethod.Get, _clientNameUrl);
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        try
        {
            var response = await httpClient.SendAsync(message, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ErrorResponse($"{response.StatusCode}: {response.ReasonPhrase}");
            }
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            return (!string.IsNullOrEmpty(body) ? body : new ErrorResponse("Empty Respose"));
        }
        catch (Exception ex)
        {
            return new ErrorResponse(ex.GetBaseException().Message);
        }
    }

    /// <summary>
    /// Builds a JWT with a single Name claim from the certificate, valid for one minute, used only
    /// to request a server token. An empty certificate name yields an empty string instead of a
    /// token.
    /// </summary>
    private string CreateJwt(X509Certificate2 cert)
    {
        var name = CertHelper.GetName(cert);
        _logger?.LogDebug("CreateJwt {name}", name);
        if (String.IsNullOrEmpty(name))
        {
            return string.Empty;
        }
        # pragma warning disable CA1416 // 'System.Security.Claims.ClaimTypes.Name' ist auf „browser“ nicht verfügbar
        var claimsIdentity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, name) }, "telbezo");
        # pragma warning restore CA1416
        // An RSA key is preferred; the ECDsa key is used only when no RSA key exists. The cast
        // gives both operands of ?? a common type.
        var privateKey = cert.GetRSAPrivateKey()
                        ?? (System.Security.Cryptography.AsymmetricAlgorithm?)cert.GetECDsaPrivateKey();
        SigningCredentials creds;
        if (privateKey is ECDsa ecdsa)
        {
            creds = new SigningCredentials(new ECDsaSecurityKey(ecdsa), SecurityAlgorithms.EcdsaSha256);
        }
        else
        {
            // Non-ECDsa keys, including the case where no private key is found, are signed through
            // the certificate itself.
            creds = new X509SigningCredentials(cert);
        }
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Subject = claimsIdentity,
            SigningCredentials = creds,
            Expires = DateTime.UtcNow.AddMinutes(1)
        };
        var handler = new JwtSecurityTokenHandler();
        SecurityToken securityToken = handler.CreateToken(tokenDescriptor);
        return handler.WriteToken(securityToken);
    }

    /// <summary>
    /// Exchanges the certificate-signed JWT for a server token. It returns early when already
    /// cancelled, and wraps signing failures and send failures with distinct prefixes. A non-empty
    /// body is the token.
    /// </summary>
    private async Task<OneOf<string, ErrorResponse>> GetToken(HttpClient httpClient, X509Certificate2 cert, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return new ErrorResponse("cancelled");
        string? customJwt;
        try
        {
            customJwt = CreateJwt(cert);
        }
        catch (Exception ex)
        {
            return new ErrorResponse("CreateJwt: " + ex.Message);
        }
        var message = new HttpRequestMessage(HttpMethod.Get, _tokenUrl);
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", customJwt);

        try
        {
            var response = await httpClient.SendAsync(message, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ErrorResponse($"{response.StatusCode}: {response.ReasonPhrase}");
            }
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            return (!string.IsNullOrEmpty(body) ? body : new ErrorResponse("Empty Respose"));
        }
        catch (Exception ex)
        {
            return new ErrorResponse("GetToken SendAsync: " + ex.Message);
        }
    }

    /// <summary>
    /// Every gRPC call carries the token as Authorization metadata over TLS with default SSL
    /// credentials. The remote binds to localhost on an OS-chosen port (0), registers the Deploy
    /// message descriptors, and accepts messages up to 209,715,200 bytes. Failed endpoint writes
    /// are not retried.
    /// </summary>
    private static RemoteConfig CreateClientConfig(string token)
    {
        var authInterceptor = new Grpc.Core.AsyncAuthInterceptor((context, metadata) =>
        {
            // Add Bearer token to authorization header
            metadata.Add("Authorization", $"Bearer {token}");
            return Task.CompletedTask;
        });

        var credentials = Grpc.Core.ChannelCredentials.Create(
                                new Grpc.Core.SslCredentials(),
                                Grpc.Core.CallCredentials.FromInterceptor(authInterceptor)
                            );
        return RemoteConfig
                            .BindToLocalhost(port: 0)
                            .WithProtoMessages(DeployReflection.Descriptor)
                            .WithChannelOptions(new Grpc.Net.Client.GrpcChannelOptions
                            {
                                Credentials = credentials,
                                MaxReceiveMessageSize = 200 * 1024 * 1024 // 200 MB
                            })
                            .WithEndpointWriterMaxRetries(0)
                            .UseHttps();
    }
    #endregion

    private static string GetVersion()
    {
        if (!String.IsNullOrEmpty(Environment.ProcessPath))
        {
            // Only the last folder name of the executable's path is parsed, not the full path.
            var processDir = new FileInfo(Environment.ProcessPath!)?.Directory?.Name ?? string.Empty;
            var parts = RegexHelpers.ParseArtifactName(processDir);
            if (!string.IsNullOrEmpty(parts.version))
                return parts.version;
        }
        var version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
        if (version != null)
            return $"{version.Major}.{version.Minor}.{version.Build}";
        return "0.0.0";
    }
}
