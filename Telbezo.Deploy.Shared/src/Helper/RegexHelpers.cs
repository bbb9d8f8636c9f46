using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// Artifact names: productName-target[-Canary][-version[detail][-label]][.extension],
/// e.g. avap-3d-install-x64-Test-6.242.0.exe. The target is the last dash part of the product
/// part, a canary starts with an upper-case letter, the detail is one lower-case letter after the
/// version (used to tell folders of the same version apart). A runtime target such as linux-x64
/// counts as one target.
/// </summary>
public static partial class RegexHelpers
{
    [GeneratedRegex(@"^(?<productName>.+?)-(?<target>((win|linux|osx)-)?[^-.]+)(-(?<canary>[A-Z][^-.]*))?(-(?<version>\d+(\.\d+)*)(?<detail>[a-z])?(-(?<label>[^-.]+))?)?(\.(?<extension>[A-Za-z]\w*))?$")]
    private static partial Regex ArtifactNamePattern();

    public static (string productName, string target, string version, string label, string detail, string canary, string extension) ParseArtifactName(this string name)
    {
        var m = ArtifactNamePattern().Match(name ?? string.Empty);
        return (m.Groups["productName"].Value, m.Groups["target"].Value, m.Groups["version"].Value, m.Groups["label"].Value,
            m.Groups["detail"].Value, m.Groups["canary"].Value, m.Groups["extension"].Value);
    }

    /// <summary>
    /// A product folder is named like an artifact without extension and lies in the products
    /// folder of its client (DeployConstants.GetPathOfProducts), which names the client.
    /// </summary>
    public static (string productName, string target, string version, string clientName, string detail, string canary) ParseDirectory(DirectoryInfo directory)
    {
        var (productName, target, version, _, detail, canary, _) = directory.Name.ParseArtifactName();
        return (productName, target, version, directory.Parent?.Name ?? string.Empty, detail, canary);
    }

    public static string GetName(string productName, string target, string version = "", string label = "", string detail = "", string canary = "", string extension = "")
    {
        var name = productName;
        if (!string.IsNullOrEmpty(target))
            name += "-" + target;
        if (!string.IsNullOrEmpty(canary))
            name += "-" + canary;
        if (!string.IsNullOrEmpty(version))
        {
            name += "-" + version + detail;
            if (!string.IsNullOrEmpty(label))
                name += "-" + label;
        }
        if (!string.IsNullOrEmpty(extension))
            name += "." + extension;
        return name;
    }
}
