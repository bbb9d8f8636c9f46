/*
 * Turns bearer tokens into claims principals and caches each result for twenty minutes. Cached,
 * unexpired tokens are answered without locking. Otherwise, under an async lock, expired entries
 * are purged and an identity manager from the factory is asked which client owns the token. A
 * successful lookup yields a principal with a single name claim, which is cached; a failed lookup
 * caches nothing, so the next call for that token asks again.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using OneOf;
using Serilog.Context;

namespace Telbezo.Deploy.Authentication;

public class VaultTokensPrincipalProvider
{
    /// <summary>
    /// Called once per cache miss; each manager is disposed after its single lookup.
    /// </summary>
    private readonly Func<IDeployIdentityManager> vaultIdentityManagerFactory;
    private readonly System.Collections.Generic.IDictionary<string, (ClaimsPrincipal, DateTimeOffset)> _principals;
    private readonly AsyncLock _lock;
    private ILogger<VaultTokensPrincipalProvider> logger;

    public VaultTokensPrincipalProvider(Func<IDeployIdentityManager> vaultIdentityManagerFactory, ILogger<VaultTokensPrincipalProvider> logger)
    {
        this.vaultIdentityManagerFactory = vaultIdentityManagerFactory;
        this.logger = logger;
        _principals = new System.Collections.Concurrent.ConcurrentDictionary<string, (ClaimsPrincipal Principal, System.DateTimeOffset ClaimExpiresAt)>();
        _lock = new AsyncLock();
    }

    public async Task<ClaimsPrincipal?> Get(string token)
    {
        // Fast path read outside the lock, which the concurrent dictionary allows; an entry at or
        // past its expiry falls through to the locked path, which purges and refreshes it.
        if (_principals.TryGetValue(token, out (ClaimsPrincipal, DateTimeOffset) principalResult) && principalResult.Item2 > System.DateTimeOffset.Now)
            return principalResult.Item1;

        // Serialises vault lookups and changes to the shared dictionary.
        using (await _lock.LockAsync())
        {
            // remove outdated tokens
            foreach (string t in _principals.Where(x => x.Value.Item2 <= System.DateTimeOffset.Now).Select(x => x.Key).ToArray())
            {
                _principals.Remove(t);
            }

            // check again
            if (!_principals.TryGetValue(token, out principalResult))
            {
                using IDeployIdentityManager vaultIdentityManager = vaultIdentityManagerFactory();
                OneOf<string, ErrorResponse> infoResult = await vaultIdentityManager.GetClientOfToken(token);
                if (infoResult.IsSuccess())
                {
                    // Attaches the client name to log events written while this block runs,
                    // including the message below.
                    using var clientNameProperty = LogContext.PushProperty("clientname", infoResult.AsT0);

                    ClaimsIdentity? identity = new ClaimsIdentity(new[] {
                        new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", infoResult.AsT0)
                    }, "telbezo");

                    ClaimsPrincipal? principal = new ClaimsPrincipal(identity);
                    // Expiry is fixed at lookup time plus 20 minutes and does not slide, so later
                    // fast-path hits do not extend it.
                    principalResult = (principal, System.DateTimeOffset.Now.AddMinutes(20));

                    _principals[token] = principalResult;
                    logger?.LogInformation("Got Principal of token");
                }
            }
            // Re-reading the dictionary covers both outcomes: a principal cached now or by an
            // earlier caller, or null when the lookup failed.
            return _principals.TryGetValue(token, out principalResult) ? principalResult.Item1 : null;
        }
    }
}
