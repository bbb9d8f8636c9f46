using NuGet.Configuration;

namespace Telbezo.Deploy;

/// <summary>
/// A configured NuGet package source: Url is a feed url or a folder path.
/// </summary>
public class DeployNugetSource
{
    public string Name { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    public PackageSource ToPackageSource() => new(Url, Name);
}
