/*
 * Holds a client's certificate and deployment settings as an immutable record, and flattens them
 * into a string-to-string metadata map that joins array fields with commas and drops empty values.
 */
namespace Telbezo.Deploy.Data;

public record Client(string Name, string AltNames = "", string IpSans = "", string OtherSans = "",
    string UriSans = "", string[]? Products = null, string DeploymentGroup = "", string VariablesGroup = "",
    string[]? Hosts = null, string KeyType = "", string TdAppDomainName = "", string[]? Envs = null)
{
    public static Client Empty { get; } = new(string.Empty);
    
    public IDictionary<string, string> AsMetadata()
    {
        Dictionary<string, string> metadata = new()
        {
            { nameof(AltNames), AltNames },
            { nameof(IpSans), IpSans },
            { nameof(OtherSans), OtherSans },
            { nameof(UriSans), UriSans },
            { nameof(DeploymentGroup), DeploymentGroup },
            { nameof(VariablesGroup), VariablesGroup },
            { nameof(Hosts), string.Join(",", Hosts ?? []) },
            { nameof(KeyType), KeyType },
            { nameof(TdAppDomainName), TdAppDomainName },
            { nameof(Envs), string.Join(",", Envs ?? []) }
        };

        // Empty values are filtered out, so a null or empty Hosts or Envs array leaves no key at
        // all; Name and Products are never included.
        return metadata
            .Where(x => !string.IsNullOrEmpty(x.Value))
            .ToDictionary(x => x.Key, x => x.Value);
    }
}
