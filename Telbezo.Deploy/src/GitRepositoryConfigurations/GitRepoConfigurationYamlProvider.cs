/*
 * Serves YAML configuration from a local clone of a git repository. Rebuild checks the repository
 * out under an async lock and raises ConfigurationChanged only when the checkout reports a change.
 * The Get*Yaml methods list the files in a fixed subdirectory of the clone and read each one as
 * text, pairing it with its file name. Only Rebuild takes the lock.
 */
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.GitRepos;

namespace Telbezo.Deploy.GitRepositoryConfigurations;

public class GitRepoConfigurationYamlProvider : IConfigurationYamlProvider
{ 
    private readonly ILogger _logger;
    private readonly GitRepo _gitRepo;
    /// <summary>
    /// Serializes Rebuild calls so that two checkouts never run at the same time.
    /// </summary>
    private readonly AsyncLock _lock;

    public event EventHandler? ConfigurationChanged;

    public GitRepoConfigurationYamlProvider(string urlOfRepository, string gitReposBasePath, ILogger logger)
    {
        _logger = logger;
        _gitRepo = new GitRepo(urlOfRepository, gitReposBasePath, _logger);
        _lock = new AsyncLock();
    }

    public Task<string[]> GetFiles(string subPath)
    {
        var path = Path.Combine(_gitRepo.GetPath(), subPath);
        // A missing subdirectory is logged and yields an empty array rather than an exception.
        if (!Directory.Exists(path))
        {
            _logger.LogError("Directory does not exist {path}", path);
            return Task.FromResult(Array.Empty<string>());
        }

        // Directory.GetFiles does not recurse, so files in nested folders are not returned.
        return Task.FromResult(Directory.GetFiles(path));
    }

    public async Task Rebuild()
    {
        _logger.LogDebug("Rebuilding configuration...");
        using var _ = await _lock.LockAsync();

        var changed = await _gitRepo.Checkout("", "");

        _logger.LogDebug(changed ? "Configuration has changed." : "Configuration didn't change.");
        if (changed)
        {
            ConfigurationChanged?.Invoke(this, new EventArgs());
        }
    }

    private async Task<(string Name, string Yaml)[]> GetNameAndYaml(string subPath)
    {
        var files = await GetFiles(subPath);
        var result = new List<(string, string)>();
        foreach (var file in files)
        {
            var yml = await ReadFile(file);
            // ReadFile returns an empty string when reading fails, so unreadable files and empty
            // files are both skipped here.
            if(!string.IsNullOrEmpty(yml))
            {
                // Only the bare file name, without its directory, is paired with the content.
                result.Add((new FileInfo(file).Name, yml));
            }
        }

        return result.ToArray();

    }

    private async Task<string> ReadFile(string fileName)
    {
        var yml = string.Empty;
        try
        {
            yml = await File.ReadAllTextAsync(fileName);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "ReadFile");
        }

        return yml;
    }

    public Task<(string Name, string Yaml)[]> GetClientsYaml()
    {
        return GetNameAndYaml(DeployConstants.PathOfGitClients);
    }

    public Task<(string Name, string Yaml)[]> GetProductsYaml()
    {
        return GetNameAndYaml(DeployConstants.PathOfProducts);
    }

    public Task<(string Name, string Yaml)[]> GetVariablesYaml()
    {
        return GetNameAndYaml(DeployConstants.PathOfGitVariables);
    }
}
