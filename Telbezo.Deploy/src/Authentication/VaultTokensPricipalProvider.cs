/*
 * Turns a token into a ClaimsPrincipal and caches the result for twenty minutes. Get checks the
 * cache without locking. On a miss or an expired entry, it takes an async lock, asks a newly
 * created identity manager for the token's client name, and caches a principal whose name claim is
 * that client. Failed lookups are never cached.
 */
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using OneOf;
using Serilog.Context;
using Telbezo.Deploy.Authentication;
using Telbezo.Deploy.Shared;

namespace Telbezo.Deploy.Authentication;

public class VaultTokensPricipalProvider
{
    private readonly Func<IDeployIdentityManager> _vaultIdentityManagerFactory;
    private readonly ILogger<VaultTokensPricipalProvider> _logger;
    /// <summary>
    /// Maps each token to its principal and expiry time; an expired entry is dropped only when a
    /// read finds it.
    /// </summary>
    private readonly IDictionary<string, (ClaimsPrincipal principal, DateTimeOffset validUntil)> _principals
        = new System.Collections.Concurrent.ConcurrentDictionary<string, (ClaimsPrincipal principal, DateTimeOffset validUntil)>();

    /// <summary>
    /// Serializes lookups, so concurrent misses on one token cause a single identity-manager call;
    /// later waiters find the entry at the ContainsKey check.
    /// </summary>
    private readonly AsyncLock _lock = new AsyncLock();

    public VaultTokensPricipalProvider(
        Func<IDeployIdentityManager> vaultIdentityManagerFactory,
        ILogger<VaultTokensPricipalProvider> logger
    )
    {
        _vaultIdentityManagerFactory = vaultIdentityManagerFactory;
        _logger = logger;
    }

    public async Task<ClaimsPrincipal?> Get(string token)
    {
        // Read and purged outside the lock: the dictionary is safe for concurrent use, and only the
        // expired entry that was read is removed, not one that another caller just added.
        if (_principals.TryGetValue(token, out var p))
        {
            if (p.validUntil > DateTimeOffset.Now)
                return p.principal;
            _principals.Remove(new KeyValuePair<string, (ClaimsPrincipal principal, DateTimeOffset validUntil)>(token, p));
        }

        using (await _lock.LockAsync())
        {
            if (!_principals.ContainsKey(token))
            {
                // A fresh manager per lookup, disposed when this block ends.
                using var vaultIdentityManager = _vaultIdentityManagerFactory();
                var result = await vaultIdentityManager.GetClientOfToken(token);
                if (result.IsSuccess())
                {
                    var clientname = result.AsT0;
                    using var _ = LogContext.PushProperty("clientname", clientname);
                    var claimName = new ClaimsIdentity(
                        new[]
                        {
                            new Claim(
                                "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
                                clientname
                            )
                        },
                        "telbezo"
                    );
                    var principal = new ClaimsPrincipal(claimName);
                    // Add cannot collide: the key was absent under the lock, and adds only happen
                    // while holding it.
                    _principals.Add(token, (principal, DateTimeOffset.Now.AddMinutes(20)));
                    _logger?.LogInformation("Got Principal of token");
                }
            }

            // After a failed lookup this returns null, and the next call queries again.
            return _principals.ContainsKey(token) ? _principals[token].Item1 : null;
        }
    }
}
