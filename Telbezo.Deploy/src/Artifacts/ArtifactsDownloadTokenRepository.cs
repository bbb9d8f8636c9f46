using System.Collections.Concurrent;

namespace Telbezo.Deploy.Artifacts;

/// <summary>
/// Hands out download tokens for prepared artifacts; a token is valid only for the client it was
/// issued to, and the same client and artifact get the same token again.
/// </summary>
public class ArtifactsDownloadTokenRepository
{
    private readonly ConcurrentDictionary<string, (string clientName, string product)> _tokens = new();

    public string AddToken(string clientName, string product)
    {
        var existing = _tokens.FirstOrDefault(x => x.Value == (clientName, product)).Key;
        if (!string.IsNullOrEmpty(existing))
        {
            return existing;
        }

        var token = Guid.NewGuid().ToString("N");
        _tokens[token] = (clientName, product);
        return token;
    }

    public string GetProduct(string clientName, string downloadToken)
    {
        return !string.IsNullOrEmpty(downloadToken)
               && _tokens.TryGetValue(downloadToken, out var entry)
               && string.Equals(entry.clientName, clientName, StringComparison.Ordinal)
            ? entry.product
            : string.Empty;
    }
}
