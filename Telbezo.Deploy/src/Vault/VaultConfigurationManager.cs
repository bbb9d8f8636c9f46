/*
 * Reads deployment variables from a Vault HTTP API and resolves identity entity ids, using the
 * HttpClient held by VaultManagerBase. GetVariables builds an ordered list of secret paths from
 * the client, the product and version parsed from the artifact name, and the client's variable
 * groups. It fetches each path and merges the key/value pairs, so later paths override earlier
 * ones. FilterValuesByPathsInKey removes up to two leading key segments that name the client or
 * product, and drops keys scoped to anything else. GetClientIdVault looks an entity up by name and
 * creates it when none is found.
 */
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.Options;
using OneOf;
using Serilog;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Helper;
using Microsoft.Extensions.Logging;

namespace Telbezo.Deploy.Vault;

public class VaultConfiguration
{
    public string Url { get; set; } = string.Empty;

    public string Token { get; set; } = string.Empty;
}

public class VaultConfigurationManager : VaultManagerBase, IDisposable
{
    private readonly ILogger<VaultConfigurationManager> _logger;
    
    /// <summary>
    /// Matches zero to two leading segments of word characters or dots, each ending in '/', e.g.
    /// "acme/web/" in "acme/web/DbHost"; a key with no slash gives an empty match.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex pathsInKeyPattern = new(@"^([\w.]+\/){0,2}");
    
    public VaultConfigurationManager(HttpClient httpClient, ILogger<VaultConfigurationManager> logger) : base(
        httpClient)
    {
        this._logger = logger;
    }
    
    public async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(Client client, string artifactName)
    {
        var secretsPath = "deploy";
        
        // The client path is added first, so its values have the lowest precedence in the merge
        // below.
        var getPaths = new List<string> { "v1/" + secretsPath + "/data/" + client.Name };

        var (productName, versionFormat, _, _, _, _, _) = RegexHelpers.ParseArtifactName(artifactName);

        if (!string.IsNullOrEmpty(productName))
        {
            getPaths.Add("v1/" + secretsPath + "/data/" + productName);
            getPaths.Add($"v1/{secretsPath}/data/{productName}/{client.Name}");
            getPaths.Add($"v1/{secretsPath}/data/{client.Name}/{productName}");

            if (!string.IsNullOrEmpty(versionFormat))
            {
                var versionName = RegexHelpers.GetName(productName, versionFormat);
                getPaths.Add("v1/" + secretsPath + "/data/" + versionName);
            }
        }

        if (!string.IsNullOrEmpty(client.VariablesGroup))
        {
            var variablesGroup = client.VariablesGroup.Split(",", StringSplitOptions.RemoveEmptyEntries)
                .Select(x => "v1/" + secretsPath + "/data/" + x);
            getPaths.AddRange(variablesGroup);
        }

        // Drops paths built from an empty name: with an empty client name, "v1/deploy/data/" ends
        // with '/' and "v1/deploy/data//web" contains "//".
        getPaths = getPaths.Where(x => !x.Contains("//")).Where(x => !x.EndsWith('/')).ToList();
        var result = new Dictionary<string, string>();

        foreach (var path in getPaths)
        {
            _logger?.LogDebug("Get Variables from {path}", path);
            // Failed responses are skipped without logging or error, so a missing path just
            // contributes nothing.
            var response = await _httpClient.GetAsync(path).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // Expects the body shape {"data":{"data":{...}}}; any other shape yields an empty
                // dictionary.
                var data = responseString
                    .DeserializeAnonymousType(new { data = new { data = new Dictionary<string, string>() } })
                    ?.data?.data ?? new Dictionary<string, string>();

                // The product name, not the full artifact name, is what the filter compares key
                // segments against.
                foreach (var o in FilterValuesByPathsInKey(data, client.Name, productName))
                {
                    // Overwriting here gives precedence to the path that comes later in getPaths.
                    if (result.ContainsKey(o.Key))
                    {
                        result[o.Key] = o.Value;
                    }
                    else
                    {
                        result.Add(o.Key, o.Value);
                    }
                }
            }
        }

        return result;
    }

    internal static IEnumerable<KeyValuePair<string, string>> FilterValuesByPathsInKey(
        IEnumerable<KeyValuePair<string, string>> values, string? clientName, string? artifactName)
    {
        foreach (var keyValuePair in values)
        {
            var match = pathsInKeyPattern.Match(keyValuePair.Key);

            if (match.Success)
            {
                var pathsInKey = match.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();

                if (!string.IsNullOrEmpty(clientName))
                {
                    // For client "acme", product "web" and key "Acme/web/DbHost", both segments
                    // are removed case-insensitively and "DbHost" is yielded; for "other/DbHost",
                    // "other" remains and the key is dropped.
                    pathsInKey.RemoveAll(x => clientName.Equals(x, StringComparison.OrdinalIgnoreCase));
                }

                if (!string.IsNullOrEmpty(artifactName))
                {
                    pathsInKey.RemoveAll(x => artifactName.Equals(x, StringComparison.OrdinalIgnoreCase));
                }

                // A key without prefix has an empty match, so it passes through unchanged.
                if (!pathsInKey.Any())
                {
                    yield return new KeyValuePair<string, string>(keyValuePair.Key.Substring(match.Value.Length),
                        keyValuePair.Value);
                }

                continue;
            }

            yield return keyValuePair;
        }
    }

    
    /// <summary>
    /// An error or empty id triggers a POST of {"name": name} to create the entity; the POST's
    /// response is not checked, and the second lookup's result is returned as-is.
    /// </summary>
    public async Task<OneOf<string, ErrorResponse>> GetClientIdVault(string name)
    {
        OneOf<string, ErrorResponse> result = await GetClientIdFromVault(name);
        if (result.IsT1 || string.IsNullOrEmpty(result.AsT0))
        {
            var value = JsonSerializer.Serialize(new { name });

            var responseMessage = await _httpClient.PostAsync("v1/identity/entity", new StringContent(value));

            result = await GetClientIdFromVault(name);
        }

        return result;
    }

    private async Task<OneOf<string, ErrorResponse>> GetClientIdFromVault(string name)
    {
        var responseMessage = await _httpClient.GetAsync("v1/identity/entity/name/" + name);

        // A 204 response is treated as "entity not found" and returned as an empty id, which makes
        // GetClientIdVault create it.
        if (responseMessage.StatusCode == HttpStatusCode.NoContent)
        {
            return string.Empty;
        }

        if (!responseMessage.IsSuccessStatusCode)
        {
            var responseError = await responseMessage.Content.ReadAsStringAsync();
            return new ErrorResponse(responseError);
        }

        {
            var responseString = await responseMessage.Content.ReadAsStringAsync();

            var vaultId = responseString.DeserializeAnonymousType(new { data = new { id = "" } });

            // A success response without data.id is reported as an error rather than an empty id.
            if (string.IsNullOrEmpty(vaultId?.data?.id))
            {
                return new ErrorResponse("No Client");
            }

            return vaultId?.data.id ?? string.Empty;
        }
    }
}
