// Stand-in for the LettuceEncrypt package: no ACME server can be reached, so each requested host name
// gets a self-signed certificate made here (cached per name).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Microsoft.AspNetCore.Hosting;

public static class LettuceEncryptKestrelHttpsOptionsExtensions
{
    private static readonly ConcurrentDictionary<string, X509Certificate2> Certificates = new(StringComparer.OrdinalIgnoreCase);

    public static HttpsConnectionAdapterOptions UseLettuceEncrypt(this HttpsConnectionAdapterOptions httpsOptions, IServiceProvider applicationServices)
    {
        var logger = applicationServices.GetService<ILoggerFactory>()?.CreateLogger("LettuceEncrypt");
        // The address is only logged here, while the real package uses it to register the ACME
        // account.
        var email = applicationServices.GetService<IConfiguration>()?.GetValue<string>("LettuceEncrypt:EmailAddress");
        httpsOptions.ServerCertificateSelector = (_, name) =>
            Certificates.GetOrAdd(string.IsNullOrEmpty(name) ? "localhost" : name, n =>
            {
                logger?.LogInformation("Creating self-signed certificate for {name} (contact {email})", n, email);
                return CreateCertificate(n);
            });
        return httpsOptions;
    }

    private static X509Certificate2 CreateCertificate(string name)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest($"CN={name}", key, HashAlgorithmName.SHA256);
        var san = new SubjectAlternativeNameBuilder();
        if (System.Net.IPAddress.TryParse(name, out var ip)) san.AddIpAddress(ip); else san.AddDnsName(name);
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new("1.3.6.1.5.5.7.3.1") }, false));
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(90));
        return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
    }
}
