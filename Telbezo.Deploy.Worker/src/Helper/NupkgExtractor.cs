using System.IO.Compression;

namespace Telbezo.Deploy.Worker;

public static class NupkgExtractor
{
    /// <summary>
    /// True for the NuGet packaging entries of a nupkg (_rels/, package/, [Content_Types].xml, *.nuspec),
    /// which are not part of the product.
    /// </summary>
    public static bool IsExcludeEntry(ZipArchiveEntry entry)
    {
        var name = entry.FullName.Replace('\\', '/');
        return name.StartsWith("_rels/", StringComparison.OrdinalIgnoreCase)
            || name.StartsWith("package/", StringComparison.OrdinalIgnoreCase)
            || name.Equals("[Content_Types].xml", StringComparison.OrdinalIgnoreCase)
            || (!name.Contains('/') && name.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase));
    }
}
