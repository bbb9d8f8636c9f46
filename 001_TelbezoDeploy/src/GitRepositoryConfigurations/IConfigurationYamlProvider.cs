using System;
using System.Threading.Tasks;

namespace Telbezo.Deploy.GitRepositoryConfigurations;

public interface IConfigurationYamlProvider
{
    /// <summary>
    /// Each element pairs two strings for one YAML document of product configuration.
    /// </summary>
    Task<(string, string)[]> GetProductsYaml();
    Task<(string, string)[]> GetClientsYaml();
    Task<(string, string)[]> GetVariablesYaml();

    /// <summary>
    /// Raised when the configuration changes; Rebuild regenerates it on request.
    /// </summary>
    event EventHandler? ConfigurationChanged;
    Task Rebuild();
}
