/*
 * Answers each DownloadProduct message with a DownloadProductResponse that always carries the URL
 * and a file name, plus either the response body as a stream or an ErrorResponse. The file name
 * starts as the last segment of the URL's path and is replaced by the server's Content-Disposition
 * name when one is sent. Failed status codes and exceptions thrown by the request become an
 * ErrorResponse, so the sender gets an answer either way.
 */
using System.Net.Http.Headers;
using Proto;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors;

/// <summary>
/// Downloads with the worker's Bearer token. The body is read completely, so the returned stream
/// stays valid after the request ends.
/// </summary>
public class DownloadActor(IHttpClientFactory httpClientFactory, string token, ILogger<DownloadActor> logger) : IActor
{
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory;
    private readonly string _token = token;
    private readonly ILogger<DownloadActor> _logger = logger;

    public async Task ReceiveAsync(IContext context)
    {
        if (context.Message is DownloadProduct dp)
        {
            // The download is awaited inside ReceiveAsync, so this actor handles no other message
            // until the response is built.
            context.Respond(await Download(dp.DownloadUrl));
        }
    }

    private async Task<DownloadProductResponse> Download(string downloadUrl)
    {
        var fileName = Uri.TryCreate(downloadUrl, UriKind.Absolute, out var uri) ? Path.GetFileName(uri.AbsolutePath) : string.Empty;
        _logger?.LogDebug("Download {url}", downloadUrl);
        try
        {
            var httpClient = _httpClientFactory.CreateClient();
            // The timeout is set on each client that is created, so every download gets the
            // download limit.
            httpClient.Timeout = Constants.HttpClientDownloadTimeout;
            using var request = new HttpRequestMessage(HttpMethod.Get, downloadUrl);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            var response = await httpClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                _logger?.LogWarning("Download {url} failed: {status}", downloadUrl, response.StatusCode);
                return new DownloadProductResponse(downloadUrl, fileName, new ErrorResponse($"{response.StatusCode}: {response.ReasonPhrase}"));
            }
            var disposition = response.Content.Headers.ContentDisposition;
            // The encoded filename* value is preferred; a plain filename sent as "\"setup.zip\""
            // becomes setup.zip once its quotes are trimmed.
            var headerName = disposition?.FileNameStar ?? disposition?.FileName?.Trim('"');
            if (!string.IsNullOrEmpty(headerName))
            {
                fileName = headerName;
            }
            Stream stream = await response.Content.ReadAsStreamAsync();
            return new DownloadProductResponse(downloadUrl, fileName, stream);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Download {url}", downloadUrl);
            // GetBaseException gives the innermost cause, such as the socket error, rather than
            // the message of the exception that wraps it.
            return new DownloadProductResponse(downloadUrl, fileName, new ErrorResponse(ex.GetBaseException().Message));
        }
    }
}
