/*
 * Finds the deploy executable. It looks for a "Deploy" folder in the application base directory,
 * then searches that folder and its subfolders for Deploy.exe on Windows or Deploy elsewhere.
 */
using System.Runtime.InteropServices;

namespace Telbezo.Deploy.Worker.Helper;

internal static class DeployHelper
{
    public static string GetDeployFile()
    {
        var path = Path.Combine(Path.GetDirectoryName(AppContext.BaseDirectory) ?? string.Empty, "Deploy");
        if (Directory.Exists(path) == false)
        {
            // A missing folder yields an empty string, as does a search with no match.
            return string.Empty;
        }

        var filePath = Directory.GetFiles(path, RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Deploy.exe" : "Deploy", SearchOption.AllDirectories)?.FirstOrDefault();
        return filePath ?? string.Empty;
    }
}
