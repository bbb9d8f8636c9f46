using System.Security.Cryptography.X509Certificates;
using OneOf;

namespace Telbezo.Deploy;

/// <summary>
/// The identity side of the vault as the controllers, authentication and coordinator use it.
/// </summary>
public interface IDeployIdentityManager : IDisposable
{
    Task<OneOf<string, ErrorResponse>> GetClientOfToken(string token);

    Task<OneOf<string, ErrorResponse>> GetNewToken(string clientName);

    Task<OneOf<string, ErrorResponse>> GetCACertificate();

    Task<OneOf<string, ErrorResponse>> GetCaChainCertificate();

    /// <summary>
    /// Startup turns these certificates' public keys into the keys that verify a client's JWTs; an
    /// error here means no keys.
    /// </summary>
    Task<OneOf<X509Certificate2[], ErrorResponse>> GetCertificates(string clientName);

    /// <summary>
    /// Startup drops a certificate when this returns false or an error.
    /// </summary>
    Task<OneOf<bool, ErrorResponse>> HasValidAlternativeNames(X509Certificate2 cert);

    Task<OneOf<X509Certificate2, ErrorResponse>> SignCertificateRequest(string clientName, byte[] csr);

    Task<OneOf<bool, ErrorResponse>> SetClientCertificate(string clientName, string serial);

    Task<OneOf<X509Certificate2, ErrorResponse>> CreateCertificate(string clientName);
}
