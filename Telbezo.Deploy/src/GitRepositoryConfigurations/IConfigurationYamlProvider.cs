/*
 * Supplies products, clients and variables YAML as name and text pairs, signals changes by event,
 * and rebuilds on request.
 */
using System;
using System.Threading.Tasks;

namespace Telbezo.Deploy.GitRepositoryConfigurations;

public interface IConfigurationYamlProvider
{
    Task<(string Name, string Yaml)[]> GetProductsYaml();
    Task<(string Name, string Yaml)[]> GetClientsYaml();
    Task<(string Name, string Yaml)[]> GetVariablesYaml();

    event EventHandler? ConfigurationChanged;
    Task Rebuild();
}
