/*
 * Bridges a remote deploy server and local helper actors on one client machine. A RunDeploy
 * message starts a reporting cycle: certificate details go to the server, product states are
 * collected from ProductsWorker, and the result is sent with the stored env hash and the current
 * hosts entries. Deploy commands are passed to DeployerActor and tracked in a list of running
 * jobs; while that list is not empty, new cycles are skipped, and each successful deploy starts a
 * fresh cycle. ServerRequest<T> messages from local actors are sent on to the server, and their
 * senders are remembered under a key from GetMsgId so the matching response can be wrapped and
 * routed back. Other commands write environment variables or route files, edit hosts entries, or
 * start, stop and restart services through external processes. IsFirstSetupRun changes several
 * branches: it adds pauses, skips hosts changes and exits the process after the first deploy.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using OneOf;
using Proto;
using Telbezo.Deploy.Helper;
using Proto.Timers;
using Telbezo.Deploy.Worker.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors
{
    /// <summary>
    /// Proto.Actor passes this actor one message at a time, and ReenterAfter continuations run
    /// between messages on the same flow. So the list and dictionary fields need no locking. The
    /// ContinueWith on the dotnet info task is the one callback that runs outside that flow, and it
    /// only logs and may exit.
    /// </summary>
    public class WorkerActor : IActor
    {
        private readonly Config _config;
        private readonly CertHelper _certHelper;
        /// <summary>
        /// Returns a new strategy on each call. CollectHostsEntries sets WithSudo to false on its
        /// own instance, so this setting never reaches the instances used for hosts edits.
        /// </summary>
        private readonly Func<DeployExecutionStrategy> _deployExecutionStrategyFactory;
        /// <summary>
        /// Used by StopWorkerCommand and by a StopServiceCommand that targets the worker's own
        /// deployer, to shut down the host instead of killing the process.
        /// </summary>
        private readonly Microsoft.Extensions.Hosting.IHostApplicationLifetime _lifetime;
        private readonly Microsoft.Extensions.Logging.ILogger<WorkerActor> _logger;

        /// <summary>
        /// Maps a request key from GetMsgId to the local actor waiting for the server's answer,
        /// plus an expiry ten minutes after the request. TryAdd keeps the first sender when the
        /// same key is added again before the answer arrives, so a second requester with an equal
        /// key is not recorded.
        /// </summary>
        private readonly Dictionary<string, (PID Sender, DateTime Expires)> _senderCache = [];

        /// <summary>
        /// Deployer jobs that are running, each stored with its start time and a label. Any entry
        /// here blocks RunDeploy. Entries are removed by value when the deployer replies or times
        /// out, and at the next RunDeploy once they are older than five minutes.
        /// </summary>
        private readonly List<(DateTime when, string msg)> _currentDeployArtifactStarted = [];

        public WorkerActor(
            Config config,
            CertHelper certHelper,
            Func<DeployExecutionStrategy> deployExecutionStrategyFactory,
            Microsoft.Extensions.Hosting.IHostApplicationLifetime lifetime,
            Microsoft.Extensions.Logging.ILogger<WorkerActor> logger)
        {
            _config = config;
            _certHelper = certHelper;
            _deployExecutionStrategyFactory = deployExecutionStrategyFactory;
            _lifetime = lifetime;
            _logger = logger;
        }

        /// <summary>
        /// Set before the actor starts. BasePath and ClientName select the per-client files for env
        /// hash, route config and certificates, and the PIDs address the server and the sibling
        /// actors.
        /// </summary>
        public class Config
        {
            public string BasePath { get; set; } = string.Empty;
            public PID Server { get; set; } = new PID();
            public PID DownloadActor { get; set; } = new PID();
            public PID DeployerActor { get; set; } = new PID();
            public PID ProductsWorker { get; set; } = new PID();
            public string ClientName { get; set; } = string.Empty;
        }

        /// <summary>
        /// Every branch either finishes synchronously or defers work through ReenterAfter or a self
        /// message, so the method always returns a completed task. Slow steps do not block the
        /// mailbox, but their results are handled later as separate turns.
        /// </summary>
        public Task ReceiveAsync(IContext context)
        {
            switch (context.Message)
            {
                // Matched here only so that the Stopped system message does not reach the default
                // debug log.
                case Stopped:
                    break;

                case RunDeploy:
                    _logger.LogInformation("Got RunDeploy");
                    // Drops entries older than five minutes, which matches the deployer request
                    // timeout used below. For example, an entry started six minutes ago is logged
                    // and removed, while one started two minutes ago stays and blocks this cycle.
                    var outdated = _currentDeployArtifactStarted.Where(x => DateTime.Now.Subtract(x.when) > TimeSpan.FromMinutes(5)).ToArray();
                    if (outdated.Length > 0)
                    {
                        _logger.LogWarning("removeStarted: {msg}", string.Join(", ", outdated.Select(x => x.msg)));
                        foreach (var x in outdated)
                        {
                            _currentDeployArtifactStarted.Remove(x);
                        }
                    }
                    // With any deploy still running, the whole cycle is skipped, including the
                    // certificate report. The successful deploy then sends its own RunDeploy.
                    if (_currentDeployArtifactStarted.Count != 0)
                    {
                        _logger.LogInformation("RunDeploy already started. skipped ({smg})", string.Join(", ", _currentDeployArtifactStarted.Select(x => x.msg)));
                        break;
                    }
                    // Sent to itself so that the certificate report runs as its own message after
                    // this one, not inline.
                    context.Send(context.Self, new SetCertificatesInfo());

                    // With no deploy file present, the worker waits 20 seconds and then sends the
                    // server a SetProductsInfoCommand with only the client name. ProductsWorker is
                    // skipped on this path.
                    if (IsFirstSetupRun())
                    {
                        _logger.LogInformation("IsFirstSetupRun '{clientName}': pause", _config.ClientName);

                        var pause = Task.Delay(TimeSpan.FromSeconds(20));
                        // Runs the dotnet info check while the pause is running. If it reports an
                        // error, the German warning is logged and the process ends with exit code
                        // -1 before the pause is over.
                        _ = DotnetInfo.GetDotnetInfoResponse(_logger).ContinueWith(r =>
                        {
                            if (r.Result.IsT1)
                            {
                                _logger.LogWarning("Fehler beim Aufruf von 'dotnet --info'. Öffnen Sie ein neues Konsolenfenster und versuchen Sie es erneut!");
                                Environment.Exit(-1);
                            }
                        });
                        context.ReenterAfter(pause, () =>
                        {
                            _logger.LogInformation("IsFirstSetupRun '{clientName}': continue", _config.ClientName);
                            context.Request(_config.Server, new SetProductsInfoCommand { ClientName = _config.ClientName });
                        });
                    }
                    else
                    {
                        // Waits two seconds, then asks ProductsWorker for product states. Because
                        // Request sets this actor as sender, the reply comes back as
                        // CollectProductInfoEntriesResponse below.
                        context.ReenterAfter(Task.Delay(TimeSpan.FromSeconds(2)), () =>
                        {
                            context.Request(_config.ProductsWorker, new CollectProductInfoEntries());
                        });
                    }
                    break;

                case CollectProductInfoEntriesResponse response:
                    _logger.LogInformation("Got CollectProductInfoEntriesResponse");
                    // An empty product list ends the cycle without a report, except on a first
                    // setup run, where an empty report is still sent.
                    if (response.Products.Length == 0 && !IsFirstSetupRun())
                    {
                        _logger.LogWarning("CollectProductInfoEntriesResponse is empty!");
                        break;
                    }

                    // Environment.TickCount64 counts milliseconds since the machine started, not
                    // since this process started. For example, 120000 ms is two minutes, so the
                    // window is still open, and any product that is not Running delays the report
                    // by 60 seconds and asks again. After five minutes of uptime the report is
                    // sent whatever the states are.
                    var workerJustStarted = TimeSpan.FromMilliseconds(Environment.TickCount64) < TimeSpan.FromMinutes(5);
                    var servicesNotRunning = workerJustStarted && response.Products.Where(x => x.State != ServiceState.Running).Any();

                    if (servicesNotRunning)
                    {
                        _logger.LogInformation("{count} Services are not running. Worker just started. Waiting... ", response.Products.Where(x => x.State != ServiceState.Running).Count());
                        context.ReenterAfter(Task.Delay(TimeSpan.FromSeconds(60)), () =>
                        {
                            context.Request(_config.ProductsWorker, new CollectProductInfoEntries());
                        });
                    }
                    else
                    {
                        // Builds the report from the product entries and the Traefik data in the
                        // response. EnvsHash is filled only when the hash file written by the
                        // SetEnvsCommand case exists.
                        var cmd = new SetProductsInfoCommand { ClientName = _config.ClientName };
                        cmd.Entries.AddRange(response.Products);
                        cmd.Traefik = response.Traefik;

                        var hashFileName = DeployConstants.GetEnvsHashFileName(_config.BasePath, _config.ClientName);
                        if (File.Exists(hashFileName))
                        {
                            cmd.EnvsHash = ByteString.CopyFrom(File.ReadAllBytes(hashFileName));
                        }

                        // Hosts entries are collected without blocking the mailbox. The command
                        // goes to the server whether collection fails or finds nothing. Entries
                        // are added only for a successful, non-empty result.
                        context.ReenterAfter(
                            CollectHostsEntries(),
                            hosts =>
                            {
                                if (hosts.IsCompletedSuccessfully)
                                {
                                    if (hosts.Result?.Count > 0)
                                    {
                                        _logger.LogDebug("got {count} HostsEntries", hosts.Result.Count);
                                        cmd.HostsEntries.Add(hosts.Result);
                                    }
                                }

                                _logger.LogInformation("send SetProductsInfoCommand '{clientName}'", _config.ClientName);
                                context.Request(_config.Server, cmd);
                            }
                        );
                    }
                    break;

                // Collected on every RunDeploy that is not skipped. If loading the certificates
                // fails, the command is still sent with no entries.
                case SetCertificatesInfo _:
                    _logger.LogDebug("Collecting certificateInfos for '{clientName}'", _config.ClientName);
                    var command = new SetCertificatesInfoCommand { ClientName = _config.ClientName };
                    // CollectCertificateInfoEntries is an iterator, so the certificate store is
                    // read only here, when AddRange enumerates it.
                    command.Entries.AddRange(CollectCertificateInfoEntries());
                    _logger.LogInformation("send SetCertificatesInfoCommand '{clientName}'", _config.ClientName);
                    context.Request(_config.Server, command);

                    break;

                case DeployArtifactCommand dac:
                    _logger.LogInformation("Got DeployArtifactCommand {name}", dac.ArtifactName);
                    // The tuple is stored by value; Remove later finds it by comparing its time
                    // and label with the entries in the list.
                    var startedAt = DateTime.Now;
                    var startedEntry = (startedAt, "DeployArtifactCommand " + dac.ArtifactName);
                    _currentDeployArtifactStarted.Add(startedEntry);
                    // The deployer gets five minutes to answer. On timeout or failure the task
                    // faults, the started entry is still removed, and no follow-up RunDeploy is
                    // sent. The completion runs on the actor's own thread, between other messages.
                    context.ReenterAfter(context.RequestAsync<DeployDone>(_config.DeployerActor, new DeployArtifact(dac.ClientName, dac.ArtifactName, dac.Pipeline, dac.DownloadUrl), Constants.ActorTimeServer_5Mins), x =>
                    {
                        // On a first setup run, the process exits with code 0 as soon as the
                        // deployer replies or times out, whether or not the deploy worked, and the
                        // started entry is not removed.
                        if (IsFirstSetupRun())
                        {
                            _logger.LogInformation("Deployless run: Exiting now");
                            Environment.Exit(0);
                            return;
                        }
                        try
                        {
                            _currentDeployArtifactStarted.Remove(startedEntry);
                        }
                        catch
                        {
                            _logger.LogWarning("failed to remove startedentry 1 {msg}", startedEntry.Item2);
                        }
                        // Only a reply with Success set starts a new cycle. A timeout or a failed
                        // deploy leaves the next cycle to a ServerPing or another command.
                        if (x.IsCompletedSuccessfully && x.Result.Success)
                        {
                            _logger.LogInformation("Initiate RunDeploy, after DeployArtifact");
                            context.Send(context.Self, new RunDeploy());
                        }
                    }
                    );
                    break;

                // These three commands go to the deployer unchanged and are tracked like artifact
                // deploys. They do not have the first-setup exit.
                case RemoveProductCommand _:
                case DeployCertificateCommand _:
                case DeployCertificate2Command _:
                    _logger.LogDebug("Got {type}", context.Message.GetType().Name);
                    var startedAt2 = DateTime.Now;
                    var startedEntry2 = (startedAt2, "deploy " + context.Message.GetType().Name);
                    _currentDeployArtifactStarted.Add(startedEntry2);
                    Task<DeployDone> t = context.RequestAsync<DeployDone>(_config.DeployerActor, context.Message, Constants.ActorTimeServer_5Mins);

                    context.ReenterAfter(t, x =>
                    {
                        try
                        {
                            _currentDeployArtifactStarted.Remove(startedEntry2);
                        }
                        catch
                        {
                            _logger.LogWarning("failed to remove startedentry 2 {msg}", startedEntry2.Item2);
                        }

                        if (x.IsCompletedSuccessfully && x.Result.Success)
                        {
                            // context.Message here is read while the continuation runs. During
                            // ReenterAfter it is the message that started the deploy.
                            _logger.LogInformation("Initiate RunDeploy, after {type}", context.Message.GetType().Name);
                            context.Send(context.Self, new RunDeploy());
                        }
                    }
                    );
                    break;

                // Each ServerRequest branch sets ClientName to this worker's name before building
                // the key. The response branch can rebuild the same key from the response's
                // fields.
                case ServerRequest<TransformSettingsRequest> req:
                    _logger.LogInformation("Got TransformSettingsRequest");
                    var reqMsg = new TransformSettingsRequest(req.Request) { ClientName = _config.ClientName };
                    _logger.LogInformation("send TransformSettingsRequest '{artifact}': {file}", reqMsg.ArtifactName, reqMsg.FileName);
                    // Without a sender the request is still sent, but its response will not be
                    // matched and is only logged.
                    if (context.Sender is not null)
                    {
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(reqMsg), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    context.Request(_config.Server, reqMsg);
                    break;

                // The key uses only client and artifact name. A second variables request for the
                // same artifact, made while the first is still open, keeps the first sender
                // because of TryAdd.
                case ServerRequest<GetVariablesRequest> req:
                    var getMsg = new GetVariablesRequest(req.Request) { ClientName = _config.ClientName };
                    _logger.LogInformation("send GetVariablesRequest '{artifact}': {variables}", getMsg.ArtifactName, string.Join(", ", getMsg.Variables));
                    if (context.Sender is not null)
                    {
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(getMsg), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    context.Request(_config.Server, getMsg);
                    break;

                // Keyed by the request Id. The response branch looks up the sender with
                // SignCertificateResponse.Id.
                case ServerRequest<SignCertificateRequest> req:
                    var signCertMsg = new SignCertificateRequest(req.Request)
                    {
                        ClientName = _config.ClientName,
                    };
                    _logger.LogInformation("send SignCertificateRequest {cn}", req.Request.Cn);
                    if (context.Sender is not null)
                    {
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(signCertMsg), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    context.Request(_config.Server, signCertMsg);
                    break;

                // Keyed by certificate Serial, not by an Id.
                case ServerRequest<SetClientCertificateRequest> req:
                    var setClientCertificateRequest = new SetClientCertificateRequest(req.Request)
                    {
                        ClientName = _config.ClientName,
                    };
                    _logger.LogInformation("send SignCertificateResponse");
                    if (context.Sender is not null)
                    {
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(setClientCertificateRequest), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    context.Request(_config.Server, setClientCertificateRequest);
                    break;

                case ServerRequest<PrepareArtifactRequest> req:
                    var prepareArtifactRequest = new PrepareArtifactRequest(req.Request) { ClientName = _config.ClientName };
                    _logger.LogInformation("send PrepareArtifactRequest");
                    if (context.Sender is not null)
                    {
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(prepareArtifactRequest), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    context.Request(_config.Server, prepareArtifactRequest);
                    break;

                // Keyed by file name. Two callers asking for the same file at the same time share
                // one cache entry.
                case ServerRequest<GetVelopackFileRequest> req:
                    var getVelopackFileRequest = new GetVelopackFileRequest(req.Request) { ClientName = _config.ClientName };
                    if (context.Sender is not null)
                    {
                        _logger.LogDebug("set senderCache");
                        CleanUpSenderCache();
                        _senderCache.TryAdd(GetMsgId(getVelopackFileRequest), (context.Sender, DateTime.Now.Add(Constants.ActorTimeServer_10Mins)));
                    }
                    _logger.LogInformation("send GetVelopackFileRequest to server");
                    context.Request(_config.Server, getVelopackFileRequest);
                    break;

                // Each response branch follows the same steps. It purges expired senders first, so
                // an answer that arrives after the ten-minute expiry finds no sender and is only
                // logged. A match is removed before replying, so a repeated response with the same
                // key is also dropped.
                case TransformSettingsResponse msg:
                    _logger.LogInformation("got TransformSettingsResponse '{artifact}': {file}", msg.ArtifactName, msg.FileName);
                    var id = GetMsgId(msg);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id, out var receivingClient1))
                    {
                        _ = _senderCache.Remove(id);
                        context.Send(receivingClient1.Sender, new ServerResponse<TransformSettingsResponse>(msg));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return transformed content to! ({type})", context.Message.GetType().Name);
                    }
                    break;

                // The key is built from artifact name and client name only, so the variable names
                // in the response do not affect matching.
                case GetVariablesResponse variablesResponse:
                    _logger.LogInformation("got GetVariablesResponse '{artifact}': {variables}", variablesResponse.ArtifactName, string.Join(", ", variablesResponse.Variables.Select(x => x.Key)));
                    var id1 = GetMsgId(variablesResponse);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id1, out var receivingClient11))
                    {
                        _ = _senderCache.Remove(id1);
                        context.Send(receivingClient11.Sender, new ServerResponse<GetVariablesResponse>(variablesResponse));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return transformed content to! ({type})", context.Message.GetType().Name);
                    }
                    break;

                // Logs the size of the file data, then routes the response back to the requester
                // as a ServerResponse.
                case GetVelopackFileResponse velopackFileResponse:
                    _logger.LogInformation("got GetVelopackFileResponse: {file} ({size})", velopackFileResponse.FileName, velopackFileResponse.Data.Length);
                    var id2 = GetMsgId(velopackFileResponse);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id2, out var receivingClient12))
                    {
                        _ = _senderCache.Remove(id2);
                        context.Send(receivingClient12.Sender, new ServerResponse<GetVelopackFileResponse>(velopackFileResponse));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return vpk ({type})", context.Message.GetType().Name);
                    }
                    break;

                // Writes the routes text to routes.yml in the client's route config folder. The
                // folder is created when missing, and an existing file is overwritten. Errors are
                // logged and not rethrown, so the actor keeps handling messages.
                case SetTraefikConfigCommand traefikConfig:
                    _logger.LogInformation("got SetTraefikConfigCommand");
                    var dirPath = DeployConstants.GetPathOfTraefikConfig(_config.BasePath, _config.ClientName);
                    try
                    {
                        if (!Directory.Exists(dirPath))
                        {
                            _logger.LogDebug("CreateDirectory {dir}", dirPath);
                            _ = Directory.CreateDirectory(dirPath);
                        }
                        var path = Path.Combine(dirPath, "routes.yml");
                        File.WriteAllText(path, traefikConfig.Routes);
                        _logger.LogInformation("wrote {file}", path);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "SetTraefikConfigCommand");
                    }
                    break;

                // Sets each variable at machine scope, then stores the command's hash. If setting
                // any variable throws, the hash write is skipped, so the old hash file stays and
                // the next report still carries the old EnvsHash.
                case SetEnvsCommand envs:
                    _logger.LogInformation("got SetEnvsCommand");
                    try
                    {
                        foreach (var entry in envs.Entries)
                        {
                            Environment.SetEnvironmentVariable(entry.Key, entry.Value, EnvironmentVariableTarget.Machine);
                        }
                        var envsHashFile = DeployConstants.GetEnvsHashFileName(_config.BasePath, _config.ClientName);
                        File.WriteAllBytes(envsHashFile, envs.GetHash());
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "SetEnvsCommand");
                    }
                    break;

                // Matches by client name and Id, the same fields GetMsgId used when the
                // SignCertificateRequest was sent.
                case SignCertificateResponse signResponse:
                    _logger.LogInformation("got SignCertificateResponse");
                    var id5 = GetMsgId(signResponse);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id5, out var receivingClient2))
                    {
                        _ = _senderCache.Remove(id5);
                        context.Send(receivingClient2.Sender, new ServerResponse<SignCertificateResponse>(signResponse));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return SignCertificateResponse content to! ({type})", context.Message.GetType().Name);
                    }
                    break;

                // Matches by client name and Serial, mirroring the SetClientCertificateRequest
                // key.
                case SetClientCertificateResponse clientCertificateResponse:
                    _logger.LogInformation("got SetClientCertificateResponse");
                    var id6 = GetMsgId(clientCertificateResponse);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id6, out var receivingClient3))
                    {
                        _ = _senderCache.Remove(id6);
                        context.Send(receivingClient3.Sender, new ServerResponse<SetClientCertificateResponse>(clientCertificateResponse));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return transformed content to! ({type})", context.Message.GetType().Name);
                    }
                    break;

                // Matches by client name and Id, then sends the response to the actor that asked
                // for the prepare.
                case PrepareArtifactResponse prepareResponse:
                    _logger.LogInformation("got PrepareArtifactResponse {artifact}", prepareResponse.ArtifactName);
                    var id7 = GetMsgId(prepareResponse);
                    CleanUpSenderCache();
                    if (_senderCache.TryGetValue(id7, out var receivingClient7))
                    {
                        _ = _senderCache.Remove(id7);
                        context.Send(receivingClient7.Sender, new ServerResponse<PrepareArtifactResponse>(prepareResponse));
                    }
                    else
                    {
                        _logger.LogWarning("no sender found to return transformed content to! ({type})", context.Message.GetType().Name);
                    }
                    break;

                // Replies with a pong on every ping, even while deploys are running. The optional
                // RunDeploy is scheduled once after the given number of seconds, and it can still
                // be skipped if a deploy is running at that time.
                case ServerPing ping:
                    _logger.LogDebug("Got ServerPing");
                    context.Send(_config.Server, new ServerPong
                    {
                        ClientName = _config.ClientName,
                    });
                    if (ping.WithRunDeploy)
                    {
                        _logger.LogInformation("Initiate RunDeploy, after ServerPing and with a delay of {delay}s", ping.RunDeployDelaySeconds);
                        context.Scheduler().SendOnce(TimeSpan.FromSeconds(ping.RunDeployDelaySeconds), context.Self, new RunDeploy());
                    }
                    break;

                // Hosts edits are skipped on a first setup run. Removal below has no such check.
                case AddHostsEntryCommand addHostsEntry:
                    if (IsFirstSetupRun())
                    {
                        _logger.LogInformation("AddHostsEntry: {host} skipped. (IsFirstSetupRun) ", addHostsEntry.HostName);
                        break;
                    }
                    if (!IsSafeArgument(addHostsEntry.HostName) || !IsSafeArgument(addHostsEntry.Ip))
                    {
                        _logger.LogWarning("AddHostsEntry: invalid argument skipped");
                        break;
                    }
                    _logger.LogInformation("AddHostsEntry: {host}", addHostsEntry.HostName);
                    var currentWorkingDir3 = new FileInfo(Environment.ProcessPath!).Directory!.FullName;
                    // Runs in the directory of the running executable. The returned task is
                    // discarded, so the outcome is not awaited and is not reported here.
                    _ = _deployExecutionStrategyFactory().Execute(currentWorkingDir3, ["--target EnsureHostsEntry", "--ip " + addHostsEntry.Ip, "--hostname " + addHostsEntry.HostName]);
                    break;

                case RemoveHostsEntryCommand removeHostsEntry:
                    if (!IsSafeArgument(removeHostsEntry.HostName))
                    {
                        _logger.LogWarning("RemoveHostsEntry: invalid argument skipped");
                        break;
                    }
                    _logger.LogInformation("RemoveHostsEntry: {host}", removeHostsEntry.HostName);
                    var currentWorkingDir4 = new FileInfo(Environment.ProcessPath!).Directory!.FullName;
                    _ = _deployExecutionStrategyFactory().Execute(currentWorkingDir4, ["--target RemoveHostsEntry", "--hostname " + removeHostsEntry.HostName]);
                    break;

                // Reads product and stage from the name of the executable's own folder. It then
                // runs the same executable with sudo, with a download name built from just those
                // two parts, cancelling after 15 minutes. The info and error output are logged
                // when it finishes.
                case StartWorkerCommand:
                    _logger.LogInformation("got StartWorkerCommand");
                    var exec = new ExecuteStrategy(_logger);
                    var selfExe = new FileInfo(Environment.ProcessPath!);
                    (var product, var stage, var region, var installArt, var installArtVersion, var installArchitecture) = RegexHelpers.ParseDirectory(selfExe.Directory!);
                    var cfg = new RunProcessConfig(
                        selfExe.Name,
                        [
                            "--download " + RegexHelpers.GetName(product, stage, "", "", "", "", ""),
                            "--execute " + selfExe.Name,
                            "--asSudo"
                        ])
                    {
                        AsSudo = true,
                        WorkingDirectory = selfExe.Directory.FullName,
                        CancelAfter = TimeSpan.FromMinutes(15),
                    };
                    var task = exec.RunProcess(cfg);
                    context.ReenterAfter(task, () =>
                    {
                        if (!string.IsNullOrEmpty(task.Result.info))
                        {
                            _logger.LogInformation(task.Result.info);
                        }
                        if (!string.IsNullOrEmpty(task.Result.error))
                        {
                            _logger.LogError(task.Result.error);
                        }
                    });
                    break;

                case StopWorkerCommand:
                    _logger.LogInformation("got StopWorkerCommand");
                    _lifetime.StopApplication();
                    break;

                // Finds the deployer file under the given path and runs it with sudo in its own
                // folder. When that file is this worker's own deployer, it uses the restart2
                // target and neither waits for exit nor validates the exit code.
                case RestartServiceCommand restartService:
                    _logger.LogInformation("got RestartServiceCommand");
                    var exec2 = new ExecuteStrategy(_logger);
                    var selfExe2 = new FileInfo(DeployConstants.GetDeployFileName(restartService.Path));
                    if (!selfExe2.Exists)
                    {
                        _logger.LogError("deployer not found: {path}", selfExe2.FullName);
                        break;
                    }
                    // Compared without case, so paths that differ only in letter case still count
                    // as this worker's own deployer.
                    var isSelf = selfExe2.FullName.Equals(DeployHelper.GetDeployFile(), StringComparison.OrdinalIgnoreCase);
                    if (isSelf)
                    {
                        _logger.LogDebug("got RestartServiceCommand Self");
                    }
                    var restartCmd = !isSelf ? "--target restart" : "--target restart2";
                    var workingDir2 = new DirectoryInfo(selfExe2.FullName).Parent!.FullName;
                    var cfg2 = new RunProcessConfig(selfExe2.Name, [restartCmd])
                    {
                        AsSudo = true,
                        WorkingDirectory = workingDir2,
                        SkipValidateExitCode = isSelf,
                        SkipWaitForExit = isSelf,
                    };
                    var task2 = exec2.RunProcess(cfg2);
                    context.ReenterAfter(task2, () =>
                    {
                        if (task2 != null)
                        {
                            if (!string.IsNullOrEmpty(task2.Result.info))
                            {
                                _logger.LogInformation("{msg}", task2.Result.info);
                            }
                            if (!string.IsNullOrEmpty(task2.Result.error))
                            {
                                _logger.LogError("{error}", task2.Result.error);
                            }
                        }
                    });
                    break;
                // Stopping this worker's own deployer shuts down the host through the application
                // lifetime. Any other deployer is run with the stop target, and that path waits
                // for exit and validates the exit code, since isSelf3 is false there.
                case StopServiceCommand stopService:
                    _logger.LogInformation("got StopServiceCommand");
                    var exec3 = new ExecuteStrategy(_logger);
                    var selfExe3 = new FileInfo(DeployConstants.GetDeployFileName(stopService.Path));
                    if (!selfExe3.Exists)
                    {
                        _logger.LogError("deployer not found: {path}", selfExe3.FullName);
                        break;
                    }
                    var isSelf3 = selfExe3.FullName.Equals(DeployHelper.GetDeployFile(), StringComparison.OrdinalIgnoreCase);
                    if (isSelf3)
                    {
                        _logger.LogDebug("got StopServiceCommand Self");
                        _lifetime.StopApplication();
                        break;
                    }
                    else
                    {
                        var stopCmd = !isSelf3 ? "--target stop" : "--target stop";
                        var workingDir3 = new DirectoryInfo(selfExe3.FullName).Parent!.FullName;
                        var cfg3 = new RunProcessConfig(selfExe3.Name, [stopCmd])
                        {
                            AsSudo = true,
                            WorkingDirectory = workingDir3,
                            SkipValidateExitCode = isSelf3,
                            SkipWaitForExit = isSelf3,
                        };
                        var task3 = exec3.RunProcess(cfg3);
                        context.ReenterAfter(task3, () =>
                        {
                            if (task3 != null)
                            {
                                if (!string.IsNullOrEmpty(task3.Result.info))
                                {
                                    _logger.LogInformation("{msg}", task3.Result.info);
                                }
                                if (!string.IsNullOrEmpty(task3.Result.error))
                                {
                                    _logger.LogError("{error}", task3.Result.error);
                                }
                            }
                        });
                    }

                    break;

                // Any other message is only logged by type name. A null message logs an empty
                // name.
                default:
                    _logger.LogDebug("Message received '{type}'", context.Message?.GetType().Name);
                    break;
            }
            return Task.CompletedTask;
        }

        private static bool IsSafeArgument(string? value) => value is null || !value.Any(c => char.IsWhiteSpace(c) || c == '"' || c == '\'');

        /// <summary>
        /// The request and response overloads for each message type come in pairs and must build
        /// the same string. Changing one side without the other leaves responses unmatched.
        /// </summary>
        private static string GetMsgId(PrepareArtifactRequest r) => r.ClientName + "|" + r.Id;

        private static string GetMsgId(PrepareArtifactResponse r) => r.ClientName + "|" + r.Id;

        private static string GetMsgId(SignCertificateRequest r) => r.ClientName + "|" + r.Id;

        private static string GetMsgId(SignCertificateResponse r) => r.ClientName + "|" + r.Id;

        /// <summary>
        /// The certificate Serial is the second key part here, so two requests for the same serial
        /// share one entry.
        /// </summary>
        private static string GetMsgId(SetClientCertificateRequest r) => r.ClientName + "|" + r.Serial;

        private static string GetMsgId(SetClientCertificateResponse r) => r.ClientName + "|" + r.Serial;

        private static string GetMsgId(GetVariablesResponse r) => r.ClientName + "|" + r.ArtifactName;

        private static string GetMsgId(GetVariablesRequest r) => r.ClientName + "|" + r.ArtifactName;

        /// <summary>
        /// Joins three parts, for example "c1|api|settings.json", so transforms of different files
        /// in one artifact can wait at the same time.
        /// </summary>
        private static string GetMsgId(TransformSettingsRequest r) => $"{r.ClientName}|{r.ArtifactName}|{r.FileName}";

        private static string GetMsgId(TransformSettingsResponse r) => $"{r.ClientName}|{r.ArtifactName}|{r.FileName}";

        private static string GetMsgId(GetVelopackFileRequest r) => r.ClientName + "|" + r.FileName;

        private static string GetMsgId(GetVelopackFileResponse r) => r.ClientName + "|" + r.FileName;

        /// <summary>
        /// Removes senders whose Expires time has passed. The expired entries are copied into an
        /// array first and then removed one by one.
        /// </summary>
        private void CleanUpSenderCache()
        {
            foreach (var item in _senderCache.Where(x => x.Value.Expires < DateTime.Now).ToArray())
            {
                _ = _senderCache.Remove(item.Key);
            }
        }

        /// <summary>
        /// Runs the deploy tool with the ListHostsEntries target, without sudo, from the
        /// executable's folder. It then cuts the output down and parses it into a name-to-address
        /// dictionary. A failed run logs a warning and returns an empty dictionary. Empty output is
        /// logged and still passed to the parser.
        /// </summary>
        private async Task<Dictionary<string, string>> CollectHostsEntries()
        {
            var currentWorkingDir = new FileInfo(Environment.ProcessPath!).Directory!.FullName;
            // workaround: ExecuteStrategy is very(!) noisy with system messages -> use DeployExecutionStrategy
            var strategy = _deployExecutionStrategyFactory();
            strategy.WithSudo = false;
            OneOf<string, ErrorResponse> response = await strategy
                .Execute(currentWorkingDir, content =>
                {
                    // Strips a time-and-level prefix at the start of each line, for example
                    // "12:34:56 [INF] ", so that only the tool's message text remains.
                    content = new Regex(@"^(\d\d:){2}\d\d\s\[\w{3}]\s", RegexOptions.Multiline).Replace(content, "");
                    content = new Regex(@"^Registering task.*", RegexOptions.Multiline).Replace(content, "");
                    var matches = new Regex(@"^.*ListHostsEntries", RegexOptions.Multiline).Matches(content);
                    if (matches.Count > 1)
                    {
                        content = content.Substring(matches[0].Index + matches[0].Length, matches.Last().Index - (matches[0].Index + matches[0].Length)).Trim();
                    }
                    return content;
                }, "--target ListHostsEntries");
            if (response.IsT1)
            {
                _logger.LogWarning("CollectHostsEntries failed: {msg}", response.AsT1.Text);
                return [];
            }
            else
            {
                if (string.IsNullOrEmpty(response.AsT0))
                {
                    _logger.LogWarning("CollectHostsEntries returns empty result!");
                }
                // The false flag is passed through to HostsBuilder unchanged; its effect is
                // defined in HostsBuilder.
                return HostsBuilder.GetEntries(response.AsT0, false);
            }
        }

        /// <summary>
        /// C# does not allow yield return inside a try block that has a catch clause. So
        /// certificates are loaded inside the try, and the loop that yields runs after it. A load
        /// failure is logged and yields an empty sequence.
        /// </summary>
        private IEnumerable<CertInfo> CollectCertificateInfoEntries()
        {
            X509Certificate2[] certificates;
            try
            {
                certificates = _certHelper.GetCerts(_config.BasePath, false, clientName: _config.ClientName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CollectCertificateInfoEntries");
                yield break;
            }
            foreach (var c in certificates)
            {
                // Keeps a certificate whose name equals the client name, or whose subject ends
                // with the fixed domain suffix, compared without case. All other certificates in
                // the store are left out of the report.
                if (CertHelper.GetName(c) == _config.ClientName || c.Subject.EndsWith(".telbezo.app", StringComparison.OrdinalIgnoreCase))
                {
                    // Validity dates are converted to UTC first, because a protobuf Timestamp can
                    // only be made from a UTC DateTime.
                    var (thumb, certName, dnss, ips, uris, from, to) = _certHelper.GetCertInfos(c);
                    yield return new CertInfo
                    {
                        Thumb = thumb,
                        Name = certName,
                        DnsSans = dnss,
                        IpSans = ips,
                        UriSans = uris,
                        NotBefore = from.ToUniversalTime().ToTimestamp(),
                        NotAfter = to.ToUniversalTime().ToTimestamp(),
                    };
                }
            }
        }

        /// <summary>
        /// True when no deploy file is found. It is checked again on every call and not cached, so
        /// it turns false once a deploy file appears.
        /// </summary>
        internal static bool IsFirstSetupRun()
        {
            return string.IsNullOrEmpty(DeployHelper.GetDeployFile());
        }
    }
}
