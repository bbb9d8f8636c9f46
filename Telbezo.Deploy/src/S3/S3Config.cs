/*
 * Settings for connecting to an S3 bucket; every property starts empty, never null, until it is
 * assigned.
 */
using YamlDotNet.Serialization;

namespace Telbezo.Deploy.S3;

public class S3Config
{
    public string SecretKey { get; set; } = string.Empty;
    public string AccessKey { get; set; } = string.Empty;
    public string Endpoint { get; set; } = string.Empty;
    public string BucketName { get; set; } = string.Empty;
}
