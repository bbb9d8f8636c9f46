/*
 * Base for vault managers that own the given HttpClient; Dispose runs the OnDispose hook first,
 * then disposes the client.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Telbezo.Deploy.Vault;

public abstract class VaultManagerBase : IDisposable
{
    protected readonly HttpClient _httpClient;

    public VaultManagerBase(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public void Dispose()
    {
        OnDispose();
        _httpClient?.Dispose();
    }

    protected virtual void OnDispose()
    {
    }
}
