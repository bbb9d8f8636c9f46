/*
 * Grants or revokes read access for a Windows account on the file that holds a certificate's
 * private key. Grant and Revoke both start with GetPrivateKeyAndIdentity, which finds the key file
 * by thumbprint in the local machine's personal store and turns the account name into a SID. A
 * failed lookup comes back as a null or empty path, or a null identity, and is only logged. Grant
 * then reads the file's ACL, returns early if the SID already has Read, and otherwise writes an
 * Allow Read rule; Revoke removes that rule. Every log call is null-conditional, so the logger may
 * be null.
 */
using Microsoft.Extensions.Logging;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Telbezo.Deploy;

public class PrivateKeyPermissionStrategy
{
    /// <summary>
    /// Already means Read was already granted, Added means a new rule was written, and Failed
    /// covers a failed key file lookup, identity lookup or ACL write.
    /// </summary>
    public enum GrantResults { Already, Failed, Added }

    private readonly ILogger _logger;

    public PrivateKeyPermissionStrategy(ILogger logger)
    {
        _logger = logger;
    }

    public GrantResults Grant(string thumb, string identityName)
    {
        var (privateKeyFile, identity) = GetPrivateKeyAndIdentity(thumb, identityName);

        if (string.IsNullOrEmpty(privateKeyFile))
        {
            _logger?.LogError("GetPrivateKeyFileInfo failed!");
            return GrantResults.Failed;
        }

        if (identity == null)
        {
            _logger?.LogError("GetIdentityFromServiceUser failed!");
            return GrantResults.Failed;
        }

        var fInfo = new FileInfo(privateKeyFile);

        // Rules are requested as SIDs, inherited ones included, so they compare directly with the
        // SID from GetIdentityFromServiceUser; only the first rule for that SID is taken.
        var alreadyAdded = fInfo.GetAccessControl()
            .GetAccessRules(true, true, typeof(SecurityIdentifier))
            .OfType<FileSystemAccessRule>()
            .Where(r => identity.Equals(r.IdentityReference))
            .FirstOrDefault();

        // Read is a combined flag, so every Read bit must be present: a FullControl rule passes, a
        // rule with only ReadData does not.
        if (alreadyAdded is not null &&
            (alreadyAdded.FileSystemRights & FileSystemRights.Read) == FileSystemRights.Read)
        {
            _logger?.LogInformation("User already is allowed to read private key");
            return GrantResults.Already;
        }

        // The ACL is read again and changed in memory only; the file is not touched until
        // SetAccessControl below.
        var fileSecurity = fInfo.GetAccessControl();
        // SetAccessRule replaces existing explicit Allow entries for this SID rather than merging
        // with them, so that entry ends up as Read only.
        fileSecurity.SetAccessRule(new FileSystemAccessRule(identity, FileSystemRights.Read, AccessControlType.Allow));

        try
        {
            _logger?.LogDebug("set permission for keyfile: {file}", privateKeyFile);
            fInfo.SetAccessControl(fileSecurity);
            _logger?.LogInformation("Access to private key was granted.");
            return GrantResults.Added;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "SetAccessControl failed");
            return GrantResults.Failed;
        }
    }

    public void Revoke(string thumb, string identityName)
    {
        var (privateKeyFile, identity) = GetPrivateKeyAndIdentity(thumb, identityName);

        if (string.IsNullOrEmpty(privateKeyFile))
        {
            _logger?.LogError("GetPrivateKeyFileInfo failed!");
            return;
        }

        if (identity is null)
        {
            _logger?.LogError("GetIdentityFromServiceUser failed!");
            return;
        }

        try
        {
            _logger?.LogDebug("revoke permission for keyfile: {file}", privateKeyFile);
            var fInfo = new FileInfo(privateKeyFile);
            var fileSecurity = fInfo.GetAccessControl();
            // This strips the Read rights from a matching explicit Allow entry, and
            // SetAccessControl writes the change back. A failure is logged, not thrown, so callers
            // get no result either way.
            fileSecurity.RemoveAccessRule(new FileSystemAccessRule(identity, FileSystemRights.Read, AccessControlType.Allow));
            fInfo.SetAccessControl(fileSecurity);
            _logger?.LogInformation("Access to private key was revoked.");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "SetAccessControl failed");
        }
    }

    internal IdentityReference GetIdentityFromServiceUser(string identityName)
    {
        _logger?.LogDebug("Using identity '{identity}'", identityName);
        var ntAccount = new NTAccount(identityName);
        // Translate throws when the name cannot be mapped to a SID; GetPrivateKeyAndIdentity
        // catches that.
        return ntAccount.Translate(typeof(SecurityIdentifier));
    }

    /// <summary>
    /// Returns (null, null) when either lookup throws. GetPrivateKeyFileInfo reports its own
    /// failures as an empty path instead, which is why callers test the path with IsNullOrEmpty.
    /// </summary>
    internal (string? PrivateKeyFile, IdentityReference? Identity) GetPrivateKeyAndIdentity(string thumb, string identityName)
    {
        string privateKeyFile;
        IdentityReference identity;

        try
        {
            privateKeyFile = GetPrivateKeyFileInfo(thumb);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "GetPrivateKeyFileInfo failed");
            return (null, null);
        }

        try
        {
            identity = GetIdentityFromServiceUser(identityName);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "GetIdentityFromServiceUser failed");
            return (null, null);
        }

        return (privateKeyFile, identity);
    }

    private string GetPrivateKeyFileInfo(string thumb)
    {
        _logger?.LogDebug("GetPrivateKeyFileInfo for {thumb}", thumb);

        X509Certificate2? cert = null;

        if (string.IsNullOrEmpty(thumb))
        {
            _logger?.LogError("Thumbprint of certificate has to be provided as '--thumb'");
            return string.Empty;
        }

        // Only the local machine store is searched; the loop stops at the first location that
        // yields an RSA private key.
        var locations = new[] { StoreLocation.LocalMachine };

        RSA? privateKey = null;

        foreach (var location in locations)
        {
            using var store = new X509Store(StoreName.My, location, OpenFlags.ReadOnly);
            store.Open(OpenFlags.ReadOnly);

            // validOnly is false, so expired or untrusted certificates still match.
            var certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumb, false);

            foreach (var item in certs)
            {
                // The first match that has a private key wins; matches without one only log a
                // warning.
                if (item.HasPrivateKey)
                {
                    _logger?.LogDebug("Certificate with private key found!");
                    cert = item;
                    break;
                }
                else
                {
                    _logger?.LogWarning("Certificate does not have a private key!");
                }
            }

            store.Close();

            if (cert is not null)
            {
                try
                {
                    // A failure here is logged and leaves privateKey null, which is reported after
                    // the loop.
                    privateKey = cert.GetRSAPrivateKey();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "GetRSAPrivateKey failed");
                }
                if (privateKey is not null)
                {
                    _logger?.LogDebug("found cert in {location}", location);
                    break;
                }
            }
        }

        if (cert is null)
        {
            _logger?.LogError("Certificate '{thumb}' not found!", thumb);
            return string.Empty;
        }

        if (privateKey is null)
        {
            _logger?.LogError("Private key not found!");
            return string.Empty;
        }

        // Only a CNG-backed RSA key exposes a CngKey whose UniqueName is used as the key's file
        // name; other key types are refused.
        if (privateKey is not RSACng rsaCng)
        {
            _logger?.LogError("Expecting RSA CNG key.");
            return string.Empty;
        }

        var name = rsaCng.Key.UniqueName;

        if (name is null)
        {
            _logger?.LogError("The key cannot be ephemeral.");
            return string.Empty;
        }

        // The folders are tried in this order and the first existing path wins, e.g.
        // MachineKeys\<UniqueName> is returned before Keys\<UniqueName> is checked.
        foreach (string dir in new string[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\RSA\MachineKeys"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\SystemKeys"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\Keys"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\RSA\S-1-5-18"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Crypto\RSA\S-1-5-19"),
        })
        {
            var fName = Path.Combine(dir, name);
            if (File.Exists(fName)) return fName;
        }

        _logger?.LogError("Private key file not found!");

        return string.Empty;
    }
}
