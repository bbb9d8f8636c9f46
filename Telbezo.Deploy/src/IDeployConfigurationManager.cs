using OneOf;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy;

/// <summary>
/// The deployment configuration (clients, products, variables) as the configuration actor serves it.
/// </summary>
public interface IDeployConfigurationManager
{
    Task<OneOf<Client, ErrorResponse>> GetClient(string name);

    Task<OneOf<string[], ErrorResponse>> GetClientNames();

    Task<OneOf<Product, ErrorResponse>> GetProduct(string name);

    Task<OneOf<string[], ErrorResponse>> GetProductNames();

    Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetProductsOfClient(string clientName);

    Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(string clientName, string artifactName);
}
