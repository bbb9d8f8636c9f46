/*
 * GetCerts holds one async lock over both the refresh and the lookup, so concurrent callers wait
 * instead of sending parallel listings; each caller supplies the HttpClient used for the Vault
 * requests. A refresh lists serial numbers, fetches only serials not seen before, and rebuilds the
 * per-client map from every certificate collected so far. Nothing is ever removed from the serial
 * dictionary, so a serial that later drops out of the listing stays cached and keeps being
 * returned.
 */
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Vault;

/// <summary>
/// Keeps the certificates the PKI mount issued, grouped by the client named in their common name.
/// The list is read again after ten minutes, or on the next call after SetNextRetrieve.
/// </summary>
public class VaultCertificatesCache
{
    private static readonly TimeSpan RetrieveInterval = TimeSpan.FromMinutes(10);

    private readonly ILogger<VaultCertificatesCache> _logger;
    private readonly AsyncLock _lock = new();
    private readonly Dictionary<string, X509Certificate2> _certsBySerial = new();
    private Dictionary<string, X509Certificate2[]> _certsByClient = new(StringComparer.OrdinalIgnoreCase);
    private DateTimeOffset _nextRetrieve = DateTimeOffset.MinValue;

    public VaultCertificatesCache(ILogger<VaultCertificatesCache> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Setting MinValue makes the next GetCerts refresh, because MinValue is never later than the
    /// current time.
    /// </summary>
    public void SetNextRetrieve()
    {
        _nextRetrieve = DateTimeOffset.MinValue;
    }

    public async Task<X509Certificate2[]> GetCerts(HttpClient httpClient, string clientName)
    {
        using (await _lock.LockAsync())
        {
            // A failed listing leaves _nextRetrieve in the past, so the next call tries again
            // instead of waiting ten minutes; meanwhile the previous map is still returned.
            if (_nextRetrieve <= DateTimeOffset.Now && await Retrieve(httpClient))
            {
                _nextRetrieve = DateTimeOffset.Now.Add(RetrieveInterval);
            }

            // An unknown client gives an empty array, never null, and the lookup ignores case.
            return _certsByClient.TryGetValue(clientName, out var certs) ? certs : [];
        }
    }

    private async Task<bool> Retrieve(HttpClient httpClient)
    {
        var response = await httpClient.GetAsync("v1/pki/certs?list=true");
        if (!response.IsSuccessStatusCode)
        {
            _logger?.LogWarning("listing certificates failed: {content}", await response.Content.ReadAsStringAsync());
            return false;
        }

        var list = JsonSerializerExtensions.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(),
            new { data = new { keys = Array.Empty<string>() } });
        foreach (var serial in list?.data?.keys ?? [])
        {
            // Loaded certificates are not fetched again, so a refresh costs one listing plus one
            // request per new serial.
            if (_certsBySerial.ContainsKey(serial))
            {
                continue;
            }

            var certResponse = await httpClient.GetAsync("v1/pki/cert/" + serial);
            if (!certResponse.IsSuccessStatusCode)
            {
                _logger?.LogWarning("reading certificate {serial} failed", serial);
                // A failed read is skipped but still counts as a successful refresh, so that
                // serial is retried only after the next interval or SetNextRetrieve.
                continue;
            }

            var cert = JsonSerializerExtensions.DeserializeAnonymousType(await certResponse.Content.ReadAsStringAsync(),
                new { data = new { certificate = "" } });
            if (!string.IsNullOrEmpty(cert?.data?.certificate))
            {
                _certsBySerial[serial] = X509Certificate2.CreateFromPem(cert.data.certificate.AsSpan());
            }
        }

        // Each group is ordered by latest expiry first: certificates ending in 30 and in 90 days
        // give the 90-day one at index 0.
        _certsByClient = _certsBySerial.Values
            .GroupBy(CertHelper.GetName, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(x => x.Key, x => x.OrderByDescending(c => c.NotAfter).ToArray(), StringComparer.OrdinalIgnoreCase);
        return true;
    }
}
