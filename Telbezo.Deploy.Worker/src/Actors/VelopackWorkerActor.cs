/*
 * Serves Velopack update files for a product in reply to GetVelopackFileRequest messages. Names
 * that match the asset feed pattern are answered from a two-minute in-memory cache of feed JSON,
 * or fetched through the worker actor, then parsed and serialized again. All other files are read
 * from the package folder, or fetched from the server either as inline data or through a download
 * URL that the downloader actor follows. Non-feed requests run with ReenterAfter so the actor
 * keeps taking messages while GetAsset awaits. _askServer marks file names being fetched, so a
 * parallel request for the same file waits for it on disk instead of asking again.
 */
using System.Collections.Concurrent;
using System.Text;
using Google.Protobuf;
using OneOf;
using Proto;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Shared;
using Telbezo.Deploy.Vpk;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors;

public class VelopackWorkerActor(
  Func<PID> workerPID,
  PID downloaderPID,
    ClientDeploySystemConfig config,
  ILogger<VelopackWorkerActor> logger
    ) : IActor
{
    /// <summary>
    /// Called for every server request rather than read once, so each call goes to whatever PID the
    /// function returns at that moment.
    /// </summary>
    private readonly Func<PID> _workerPID = workerPID;
    private readonly PID _downloaderPID = downloaderPID;
    private readonly ILogger<VelopackWorkerActor> _logger = logger;

    private readonly string _packagePath = DeployConstants.GetPathOfPackages(config.Path);

    /// <summary>
    /// A cached feed older than this is dropped and fetched again on the next request for it.
    /// </summary>
    private readonly TimeSpan _cacheTimeSpan = TimeSpan.FromMinutes(2);
    /// <summary>
    /// A plain Dictionary is enough because only the feed branch touches it, and that branch awaits
    /// inside ReceiveAsync without reentry, so no other message is handled in the meantime.
    /// </summary>
    private  readonly Dictionary<string, (DateTime TimeStamp, string Json)> _velopackAssetFeeds = [];
    // GetAsset goes on after its awaits while the actor handles other requests, on other threads.
    private readonly ConcurrentDictionary<string, bool> _askServer = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Only GetVelopackFileRequest is handled; any other message falls through the switch and gets
    /// no reply.
    /// </summary>
    public async Task ReceiveAsync(IContext context)
    {
        switch (context.Message)
        {

            case GetVelopackFileRequest vf:
                {
                    _logger.LogDebug("Got GetVelopackFileRequest");
                    if(VelopackHelper.VelopackAssetFeedPattern().IsMatch(vf.FileName))
                    {
                        var response = new GetVelopackFileResponse()
                        {
                            FileName = vf.FileName
                        };

                        string json= string.Empty;
                        // The key is product and file name joined directly: product "App" with
                        // "releases.win.json" gives "Appreleases.win.json".
                        string fileKey = $"{vf.Product}{vf.FileName}";
                        if(_velopackAssetFeeds.TryGetValue(fileKey, out var asset))
                        {
                            // Example: an entry stored at 10:00 and checked at 10:03 is older than
                            // the 10:01 cutoff, so it is removed, json stays empty and the server
                            // is asked.
                            if(asset.TimeStamp < DateTime.Now.Subtract(_cacheTimeSpan))
                            {
                                _logger.LogDebug("VelopackAssedFeedCache is to old");
                                _ = _velopackAssetFeeds.Remove(fileKey);
                            }
                            else
                            {
                                _logger.LogDebug("Got json from VelopackAssedFeedCache");
                                json = asset.Json;
                            }

                        }
                        // Covers both a missing entry and one just evicted as stale.
                        if (string.IsNullOrEmpty(json))
                        {
                            _logger.LogDebug("Get VelopackAssetFeed {name} from Server", vf.FileName);
                            try
                            {
                                // A timeout or failure here is only logged; json stays empty and
                                // the reply goes out without Data.
                                ServerResponse<GetVelopackFileResponse> apiRes = await context.RequestAsync<ServerResponse<GetVelopackFileResponse>>(
                                    _workerPID(),
                                    new ServerRequest<GetVelopackFileRequest>(vf),
                                    Constants.ActorTimeServer_30Sec
                                );
                                if (apiRes.Response?.Data?.Length > 0)
                                {
                                    _logger.LogDebug("Got VelopackAssetFeed {name} from Server", vf.FileName);
                                    json = apiRes.Response.Data.ToStringUtf8();
                                    // Add cannot collide, because a fresh entry skips this block
                                    // and a stale one was removed above.
                                    _velopackAssetFeeds.Add(fileKey, (DateTime.Now, json));
                                }
                                else
                                {
                                    _logger.LogWarning("GetVelopackFileRequest: GotEmptyAsset");
                                }

                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "GetVelopackFileRequest: GetFeed");
                            }

                        }
                        if(!string.IsNullOrEmpty(json))
                        {
                            VelopackAssetFeed feed;
                            try
                            {
                                // The feed is parsed and serialized again, so the reply carries
                                // the output of ToJson instead of the raw server text.
                                feed = VelopackAssetFeed.FromJson(json);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogDebug("content: {json}", json);
                                _logger.LogError(ex, "VelopackAssetFeed");
                                // A feed that fails to parse is evicted so the next request
                                // fetches it again instead of hitting the same bad JSON for two
                                // minutes.
                                _= _velopackAssetFeeds.Remove(fileKey);
                                context.Respond(response);
                                return;
                            }
                            response.Data =ByteString.CopyFrom(Encoding.UTF8.GetBytes(feed.ToJson()));
                        }
                        // When no JSON could be obtained, the reply holds only the file name.
                        context.Respond(response);
                    }
                    else
                    {
                        // GetAsset is started but not awaited here; ReenterAfter lets the actor go
                        // on with other messages and runs the reply on the actor's context once
                        // the task completes.
                        var response = GetAsset(context, vf);
                        context.ReenterAfter(response, x =>
                        {
                            _logger.LogDebug("responde after reenter");
                            context.Respond(x.Result);
                        });
                    }
                    break;

                }

        }
    }

    // Only the file name part is used, so every asset stays inside the package folder.
    private string GetFileName(string artifactName) => Path.Combine(_packagePath, Path.GetFileName(artifactName));

    /// <summary>
    /// Looks for the file on disk first and, if it is missing, asks the server, which may return
    /// the bytes inline, a download URL, or both. The returned response has no Data if every source
    /// failed.
    /// </summary>
    private async Task<GetVelopackFileResponse> GetAsset(IContext context, GetVelopackFileRequest vf)
    {
        var response = new GetVelopackFileResponse()
        {
            FileName = vf.FileName
        };
        var file = GetFileName(vf.FileName);

        // Another request is already fetching this name, so poll up to 20 times 250 ms, five
        // seconds in all. Since files only appear through a move, a file seen here is complete. If
        // it is still missing afterwards, this request asks the server itself.
        if (_askServer.ContainsKey(vf.FileName))
        {
            for (int i = 0; i < 20; i++)
            {
                if (!File.Exists(file))
                {
                    await Task.Delay(250);
                }
                else
                {
                    break;
                }
            }
        }
        if (File.Exists(file))
        {
            _logger.LogDebug("Get {file} from file system.", vf.FileName);
            using var fileStream = File.OpenRead(file);
            if (fileStream is not null)
            {
                response.Data = await ByteString.FromStreamAsync(fileStream);
            }
        }
        else
        {
            // Marks the fetch so parallel requests for the same name wait instead of asking the
            // server again.
            _ = _askServer.TryAdd(vf.FileName, true);
            _logger.LogDebug("Ask Server to get {file}.", vf.FileName);
            ServerResponse<GetVelopackFileResponse> apiRes;
            try
            {
                // On failure the mark is cleared and an empty response is returned at once.
                apiRes = await context.RequestAsync<ServerResponse<GetVelopackFileResponse>>(
                    _workerPID(),
                    new ServerRequest<GetVelopackFileRequest>(vf),
                    Constants.HttpClientDownloadTimeout
                );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetVelopackFileRequest: GetAsset");
                _ = _askServer.TryRemove(vf.FileName, out _);
                return response;
            }

            // Inline bytes are returned and also stored, so later requests are served from disk.
            if (apiRes.Response?.Data?.Length > 0)
            {
                _logger.LogDebug("Got content for {file} ", vf.FileName);
                response.Data = apiRes.Response.Data;
                _ = Directory.CreateDirectory(_packagePath);
                // Written beside and then moved, so the file only exists once it is complete.
                await File.WriteAllBytesAsync(file + ".part", response.Data.ToByteArray());
                File.Move(file + ".part", file, true);
            }
            // The result of Download is not used; success is judged only by whether the file
            // exists afterwards. If it does not, the response keeps whatever Data it already had.
            if (!string.IsNullOrEmpty(apiRes?.Response?.DownloadUrl))
            {

                _ = await Download(context.System.Root, vf.FileName, apiRes.Response.DownloadUrl);
                _logger.LogDebug("Got VelopackAssetFeed {name} from Server to download", vf.FileName);
                var filename = GetFileName(vf.FileName);
                if (File.Exists(filename))
                {
                    response.DownloadUrl = string.Empty;
                    using var fileStream = File.OpenRead(filename);
                    if (fileStream is not null)
                    {
                        response.Data = await ByteString.FromStreamAsync(fileStream);
                    }
                }
            }
            else
            {
                _logger.LogDebug("Got no content for {file} ", vf.FileName);

            }
            // Cleared on both outcomes; waiters only check the mark on entry, so a later request
            // after a failure asks the server again.
            _ = _askServer.TryRemove(vf.FileName, out _);

        }

        return response;
    }

    /// <summary>
    /// Asks the downloader actor for a stream with a ten-minute timeout and copies it into the
    /// package folder. Returns true on success, otherwise an ErrorResponse with a timeout text, the
    /// base exception message or the downloader's error message.
    /// </summary>
    private async Task<OneOf<bool, ErrorResponse>> Download(IRootContext rootContext, string  artifactName, string downloadUrl)
    {
        _logger?.LogDebug("Start Downloading {name}", artifactName);
        DownloadProductResponse downloadResponse;
        try
        {
          downloadResponse  = await rootContext.RequestAsync<DownloadProductResponse>(
                        _downloaderPID,
                        new DownloadProduct(downloadUrl),
                        Constants.ActorTimeServer_10Mins
                    );

        }
        catch (TimeoutException)
        {
            return new ErrorResponse("Timeout Downloading " + artifactName);
        }
        catch (Exception ex)
        {
            return new ErrorResponse(ex.GetBaseException().Message);
        }
        // T0 carries the stream; T1 carries the downloader's error.
        if (downloadResponse.StreamResponse.IsT0)
        {
            var fileName = GetFileName(artifactName);
            _logger?.LogDebug("Got {fileName}", fileName);
            // The folder is created when it is missing; otherwise any existing copy of the file is
            // deleted before the new download is written.
            if (!Directory.Exists(_packagePath))
            {
                _ = Directory.CreateDirectory(_packagePath);
            }
            else if (File.Exists(fileName))
            {
                _logger?.LogDebug("Delete {fileName}", fileName);
                File.Delete( fileName);
            }
            try
            {
                // Written beside and then moved, so a failed copy leaves no file to hand out.
                using FileStream fileStream = File.Create(fileName + ".part");
                var stream = downloadResponse.StreamResponse.AsT0;
                await stream.CopyToAsync(fileStream);
                // The target stream is closed before the move, because the .part file is still
                // open until then.
                fileStream.Close();
                stream.Dispose();
                File.Move(fileName + ".part", fileName, true);
                _logger?.LogDebug("Download {artifactName} done", artifactName);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Download {artifactName}", artifactName);
                // Removes the partial file and releases the source stream, so nothing half-written
                // stays behind.
                File.Delete(fileName + ".part");
                downloadResponse.StreamResponse.AsT0.Dispose();
                return new ErrorResponse(ex.GetBaseException().Message);
            }

        }
        else
        {
            return new ErrorResponse(downloadResponse.StreamResponse.AsT1.GetErrorMessage());

        }


        return true;
    }
}
