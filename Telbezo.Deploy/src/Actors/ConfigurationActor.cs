/*
 * Builds a git-backed configuration manager from the DeployConfiguration options, loads it when
 * the actor starts and again on every RebuildConfiguration, and routes GetDeploymentConfiguration
 * requests to it by operation name. Variable requests first resolve the client, then copy its git
 * variables and lay the Vault secrets over them. Every reply, success or error, is sent back
 * through context.Respond as a plain object.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using OneOf;
using Proto;
using Telbezo.Deploy.GitRepositoryConfigurations;
using Telbezo.Deploy.Vault;

namespace Telbezo.Deploy.Actors;

/// <summary>
/// Holds the deployment configuration read from the git repository (DeployConfigUrl checked out
/// under GitReposPath) and answers GetDeploymentConfiguration; variables get the Vault secrets
/// merged in. RebuildConfiguration pulls the repository again and reloads.
/// </summary>
public class ConfigurationActor : IActor
{
    private readonly GitRepositoryWithEnrichedVersionInfoConfigurationManager _configurationManager;
    private readonly VaultConfigurationManager _vaultConfigurationManager;
    private readonly ILogger<ConfigurationActor> _logger;

    public ConfigurationActor(IOptions<DeployConfiguration> options,
        VaultConfigurationManager vaultConfigurationManager,
        ILogger<ConfigurationActor> logger,
        ILogger<GitRepositoryConfigurationManager> configurationLogger)
    {
        var config = options.Value;
        var nugetSources = DeployNugetSource.ToPackageSources(config.NugetSources);
        // The YAML provider and the enriched manager share GitReposPath as their checkout
        // location.
        var yamlProvider = new GitRepoConfigurationYamlProvider(config.DeployConfigUrl, config.GitReposPath, configurationLogger);
        _configurationManager = new GitRepositoryWithEnrichedVersionInfoConfigurationManager(yamlProvider,
            config.GitReposPath, nugetSources, configurationLogger);
        _vaultConfigurationManager = vaultConfigurationManager;
        _logger = logger;
    }

    public async Task ReceiveAsync(IContext context)
    {
        switch (context.Message)
        {
            case Started:
                _logger?.LogInformation("Loading configuration");
                // Started is the first message the actor receives, so the initial load runs before
                // any request is handled here.
                await _configurationManager.Reload();
                break;
            case RebuildConfiguration msg:
                _logger?.LogInformation("Rebuilding configuration ({source})", msg.Source);
                await _configurationManager.Reload();
                break;
            case GetDeploymentConfiguration msg:
                // Callers get an untyped object: a OneOf result from the manager or an
                // ErrorResponse for an unknown operation, and must check which one it is.
                context.Respond(await Get(msg));
                break;
        }
    }

    private async Task<object> Get(GetDeploymentConfiguration msg)
    {
        switch (msg.Operation)
        {
            case "GetClient":
                // A missing Arg is passed on as an empty string.
                return await _configurationManager.GetClient(msg.Arg ?? string.Empty);
            case "GetClientNames":
                return await _configurationManager.GetClientNames();
            case "GetProduct":
                return await _configurationManager.GetProduct(msg.Arg ?? string.Empty);
            case "GetProductNames":
                return await _configurationManager.GetProductNames();
            case "GetProductsOfClient":
                return await _configurationManager.GetProductsOfClient(msg.Arg ?? string.Empty);
            case "GetVariables":
                // This operation reads ClientName and ArtifactName instead of Arg.
                return await GetVariables(msg.ClientName, msg.ArtifactName);
            default:
                _logger?.LogWarning("Unknown operation {operation}", msg.Operation);
                return new ErrorResponse($"Unknown operation {msg.Operation}");
        }
    }

    /// <summary>
    /// The git variables, overridden by the Vault secrets of the same name. A failing Vault is
    /// logged and the git variables are returned alone.
    /// </summary>
    private async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(string clientName, string artifactName)
    {
        var client = await _configurationManager.GetClient(clientName);
        // When the client lookup fails, its error is returned here and neither git nor Vault
        // variables are read.
        if (client.IsT1)
        {
            return client.AsT1;
        }

        var variables = await _configurationManager.GetVariables(client.AsT0, artifactName);
        if (variables.IsT1)
        {
            // A git variable error is passed through unchanged, without consulting Vault.
            return variables;
        }

        // The copy lets secrets be written in without changing the dictionary returned by the
        // manager, and the returned keys come out sorted.
        var result = new SortedDictionary<string, string>(variables.AsT0);
        try
        {
            var secrets = await _vaultConfigurationManager.GetVariables(client.AsT0, artifactName);
            if (secrets.IsT1)
            {
                _logger?.LogError("Vault variables of {client} {artifact}: {error}", clientName, artifactName, secrets.AsT1.GetErrorMessage());
            }
            else
            {
                foreach (var (key, value) in secrets.AsT0)
                {
                    // The indexer adds new keys and overwrites existing ones, so git {A=1, B=2}
                    // merged with Vault {B=x, C=y} gives {A=1, B=x, C=y}.
                    result[key] = value;
                }
            }
        }
        catch (Exception e)
        {
            // A thrown exception is only logged, so the caller still receives the git variables.
            _logger?.LogError(e, "Vault variables of {client} {artifact}", clientName, artifactName);
        }

        return result;
    }
}
