namespace Telbezo.Deploy.Actors;

/// <summary>
/// Asks the configuration actor for one part of the deployment configuration. Operation is one of
/// GetClient, GetClientNames, GetProduct, GetProductNames, GetProductsOfClient (Arg = the name) or
/// GetVariables (ClientName, ArtifactName); the reply is the boxed OneOf of the matching
/// IDeployConfigurationManager method.
/// </summary>
public record GetDeploymentConfiguration(string Operation, string? Arg, string ClientName, string ArtifactName)
{
    public GetDeploymentConfiguration(string operation, string? arg) : this(operation, arg, string.Empty, string.Empty)
    {
    }

    public GetDeploymentConfiguration(string operation, string clientName, string artifactName) : this(operation, null, clientName, artifactName)
    {
    }
}
