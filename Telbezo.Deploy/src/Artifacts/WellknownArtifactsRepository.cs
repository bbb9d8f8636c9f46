using System.Net;
using Amazon.Runtime;
using Amazon.S3;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telbezo.Deploy.S3;

namespace Telbezo.Deploy.Artifacts;

/// <summary>
/// Reads artifacts as objects of the configured S3 bucket; an absent object gives null.
/// </summary>
public class WellknownArtifactsRepository : IArtifactsRepository
{
    private readonly S3Config _config;
    private readonly ILogger<WellknownArtifactsRepository> _logger;

    public WellknownArtifactsRepository(IOptions<S3Config> config, ILogger<WellknownArtifactsRepository> logger)
    {
        _config = config.Value;
        _logger = logger;
    }

    private AmazonS3Client CreateClient() => new(new BasicAWSCredentials(_config.AccessKey, _config.SecretKey),
        new AmazonS3Config { ServiceURL = _config.Endpoint, ForcePathStyle = true });

    public async Task<Stream> Get(string name)
    {
        using var client = CreateClient();
        try
        {
            using var response = await client.GetObjectAsync(_config.BucketName, name);
            var ms = new MemoryStream();
            await response.ResponseStream.CopyToAsync(ms);
            ms.Position = 0;
            return ms;
        }
        catch (AmazonS3Exception ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            _logger?.LogWarning("artifact {name} not found in bucket {bucket}", name, _config.BucketName);
            return null;
        }
    }
}
