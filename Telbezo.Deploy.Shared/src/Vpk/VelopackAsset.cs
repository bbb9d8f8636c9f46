using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telbezo.Deploy.Vpk;

/// <summary>
/// One asset of a Velopack releases.&lt;channel&gt;.json feed. Only Version is read; every other
/// field is kept as it came so the feed re-serializes unchanged.
/// </summary>
public record VelopackAsset
{
    public string Version { get; set; } = string.Empty;

    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
