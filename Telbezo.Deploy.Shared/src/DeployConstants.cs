using System.Runtime.InteropServices;

namespace Telbezo.Deploy;

public static class DeployConstants
{
    // folders of the configuration git repository
    public const string PathOfGitClients = "clients";
    public const string PathOfProducts = "products";
    public const string PathOfGitVariables = "variables";

    // folder in the products folder that Traefik reads its dynamic routes from
    public const string PathOfTraefikConfig = "traefik";

    // marker lines around the "Service: ..." lines of "Deploy --target List"
    public const string ListResultStart = "### ListResult Start ###";
    public const string ListResultStartOld = "### List Start ###";
    public const string ListResultEnd = "### ListResult End ###";

    public static bool IsTraefik(string productName) => productName.Contains("traefik", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The products are installed side by side with the worker in its base path.
    /// </summary>
    public static string GetPathOfProducts(string basePath, string clientName) => Path.Combine(basePath, clientName);

    public static string GetPathOfTraefikConfig(string basePath, string clientName) => Path.Combine(GetPathOfProducts(basePath, clientName), PathOfTraefikConfig);

    public static string GetEnvsHashFileName(string basePath, string clientName) => Path.Combine(basePath, $"{clientName}.envs.hash");

    /// <summary>
    /// The Deploy tool a product ships in its Deploy folder.
    /// </summary>
    public static string GetDeployFileName(string path) => Path.Combine(path, "Deploy", RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Deploy.exe" : "Deploy");

    public static string GetPathOfPackages(string path) => Path.Combine(path, "packages");
}
