/*
 * Serves an artifact file to a caller authorized by the token policy in exchange for a download
 * token. ArtifactsDownloadTokenRepository resolves the token to an artifact identifier for the
 * caller's name, and LocalArtifactsRepository supplies the bytes. The stream is returned as an
 * octet-stream download named after the identifier.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Telbezo.Deploy.Artifacts;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy.Controllers;

[Authorize("token-policy")]
[ApiController]
[Route("[controller]")]
public class ArtifactsController : ControllerBase
{
    private ArtifactsDownloadTokenRepository _artifactsDownloadTokenRepository;
    private LocalArtifactsRepository _localArtifactsRepository;
    private ILogger<ArtifactsController> _logger;

    public ArtifactsController(
        ArtifactsDownloadTokenRepository artifactsDownloadTokenRepository, 
        LocalArtifactsRepository localArtifactsRepository,
        ILogger<ArtifactsController> logger)
    {
        _artifactsDownloadTokenRepository = artifactsDownloadTokenRepository;
        _localArtifactsRepository = localArtifactsRepository;
        _logger = logger;
    }

    [HttpGet]
    public async Task<IActionResult> Get(string downloadToken)
    {
        _logger.LogDebug("Get artifact");
        FileStreamResult? result = null;
        
        // A principal without a name becomes the empty string, so the lookup below still runs,
        // with an empty client.
        var client = User?.Identity?.Name ?? string.Empty;
        // The lookup takes both the client and the token, so a token resolves to an identifier
        // only in combination with the caller's name.
        var identifier = _artifactsDownloadTokenRepository.GetProduct(client, downloadToken);
        if (!string.IsNullOrEmpty(identifier))
        {
            _logger.LogDebug("Get artifact with identifier {identifier}", identifier);
            var stream = await _localArtifactsRepository.Get(identifier);
            // A null stream means no stored artifact exists for the identifier, and the request
            // ends as 404.
            if (stream is not null)
            {
                _logger.LogDebug("Got artifact {identifier} with length {length}", identifier, stream.Length);
                // The FileStreamResult takes over the stream, and ASP.NET Core disposes it after
                // writing the response.
                result = new FileStreamResult(stream, "application/octet-stream")
                {
                    FileDownloadName = identifier,
                };
            }
            else
            {
                _logger.LogWarning("artifact {identifier} not found!", identifier);
            }
        }
        else
        {
            _logger.LogWarning("empty identifier for artifact");
        }
        
        // An unknown token, one of another client, or a missing artifact is not found.
        return result is null ? NotFound() : result;
    }
}
