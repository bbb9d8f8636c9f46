using System.Security.Cryptography.X509Certificates;
using OneOf;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Worker;

/// <summary>
/// The credentials the worker may log in with, in the order they are tried: the configured
/// Worker:Token first, then the client certificates (with private key) stored under Worker:Path.
/// </summary>
public class AuthFinder
{
    private readonly ClientDeploySystemConfig _config;
    private readonly CertHelper _certHelper;
    private readonly ILogger<AuthFinder> _logger;

    public AuthFinder(ClientDeploySystemConfig config, CertHelper certHelper, ILogger<AuthFinder> logger)
    {
        _config = config;
        _certHelper = certHelper;
        _logger = logger;
    }

    /// <summary>
    /// An empty clientName takes the certificates of every client.
    /// </summary>
    public OneOf<string, X509Certificate2>[] GetAuths(string clientName)
    {
        var auths = new List<OneOf<string, X509Certificate2>>();
        if (!string.IsNullOrEmpty(_config.Token))
        {
            auths.Add(_config.Token);
        }
        foreach (var cert in _certHelper.GetCerts(_config.Path, true, clientName: clientName))
        {
            if (cert.HasPrivateKey)
                auths.Add(cert);
            else
                cert.Dispose();
        }
        _logger?.LogDebug("GetAuths: {count} found", auths.Count);
        return auths.ToArray();
    }
}
