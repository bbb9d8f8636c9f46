using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// Loads certificates from files. The worker keeps its client certificates as
/// &lt;basePath&gt;/certs/&lt;clientName&gt;/&lt;name&gt;.crt with the PEM key beside it as &lt;name&gt;.key.
/// </summary>
public class CertHelper(ILogger<CertHelper>? logger)
{
    private readonly ILogger<CertHelper>? _logger = logger;

    public static string GetCertsPath(string basePath, string clientName) => Path.Combine(basePath, "certs", clientName);

    /// <summary>
    /// A .pfx/.p12 file, or a PEM certificate whose key is in the same file or in a .key file
    /// beside it.
    /// </summary>
    public X509Certificate2 LoadCert(string path, bool withPrivateKey)
    {
        _logger?.LogDebug("LoadCert {path}", path);
        var ext = Path.GetExtension(path).ToLowerInvariant();
        if (ext is ".pfx" or ".p12")
        {
            return X509CertificateLoader.LoadPkcs12FromFile(path, null);
        }
        if (!withPrivateKey)
        {
            return X509CertificateLoader.LoadCertificateFromFile(path);
        }
        var keyPath = Path.ChangeExtension(path, ".key");
        return X509Certificate2.CreateFromPemFile(path, File.Exists(keyPath) ? keyPath : null);
    }

    public static string GetName(X509Certificate2 cert) => cert.GetNameInfo(X509NameType.SimpleName, false);

    /// <summary>
    /// The certificates stored for the client (for every client when clientName is empty).
    /// </summary>
    public X509Certificate2[] GetCerts(string basePath, bool withPrivateKey, string clientName)
    {
        var path = GetCertsPath(basePath, clientName);
        if (!Directory.Exists(path))
        {
            return [];
        }
        var certs = new List<X509Certificate2>();
        foreach (var file in Directory.GetFiles(path, "*.crt", SearchOption.AllDirectories))
        {
            try
            {
                certs.Add(LoadCert(file, withPrivateKey));
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "GetCerts: skipped {file}", file);
            }
        }
        return certs.ToArray();
    }

    public (string thumb, string name, string dnsSans, string ipSans, string uriSans, DateTime from, DateTime to) GetCertInfos(X509Certificate2 cert)
    {
        var sans = cert.GetSubjectAlternativeNamesList();
        string Join(AlternativeNameTypes type) => sans.TryGetValue(type, out var values) ? string.Join(",", values) : string.Empty;
        return (cert.Thumbprint, GetName(cert), Join(AlternativeNameTypes.DNSName), Join(AlternativeNameTypes.IPAddress),
            Join(AlternativeNameTypes.URL), cert.NotBefore, cert.NotAfter);
    }
}
