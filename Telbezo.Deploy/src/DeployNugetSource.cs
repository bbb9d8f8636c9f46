using NuGet.Configuration;

namespace Telbezo.Deploy;

/// <summary>
/// A configured NuGet package source: Url is a feed url or a folder path.
/// </summary>
public class DeployNugetSource
{
    public string Name { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// The configured sources by name, as the artifacts and the configuration look them up.
    /// </summary>
    public static Dictionary<string, PackageSource> ToPackageSources(IEnumerable<DeployNugetSource> sources) =>
        sources.ToDictionary(x => x.Name, x => new PackageSource(x.Url, x.Name), StringComparer.OrdinalIgnoreCase);
}
