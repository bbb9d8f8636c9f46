/*
 * Authenticates requests by reading a token from the Authorization header, with or without a
 * leading "bearer" word, and asking VaultTokensPrincipalProvider for the matching principal. A
 * principal that has an identity yields a ticket under this handler's scheme. Every other outcome
 * fails, and an exception thrown during the lookup fails with its message.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Serilog.Context;
using System.Text.Encodings.Web;

namespace Telbezo.Deploy.Authentication
{
    public class VaultBearerAuthenticationHandler : AuthenticationHandler<VaultAuthenticationOptions>
    {
        private VaultTokensPrincipalProvider _vaultTokensPricipalProvider;

        public VaultBearerAuthenticationHandler(
            VaultTokensPrincipalProvider vaultTokensPricipalProvider,
            IOptionsMonitor<VaultAuthenticationOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder)
            : base(options, logger, encoder)
        {
            _vaultTokensPricipalProvider = vaultTokensPricipalProvider;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // With no Authorization header at all, the request fails outright, while an empty
            // header value further down gives NoResult instead.
            if (!Request.Headers.ContainsKey("Authorization")) return AuthenticateResult.Fail("Unauthorized");

            var authorization = Request.Headers.TryGetValue("Authorization", out var value) ? value.ToString() : string.Empty;
            if (string.IsNullOrEmpty(authorization)) return AuthenticateResult.NoResult();
            // The prefix test ignores case and has no word boundary, so "Bearer abc " gives "abc",
            // "bearerabc" gives "abc", and "abc" stays "abc".
            var token = (!authorization.StartsWith("bearer", StringComparison.OrdinalIgnoreCase)) ?
                authorization.Trim() : authorization["bearer".Length..].Trim();
            // A header holding only "bearer" or whitespace leaves an empty token and fails here.
            if (string.IsNullOrEmpty(token)) return AuthenticateResult.Fail("Unauthorized");

            try
            {
                if (_vaultTokensPricipalProvider is not null)
                {
                    var principal = await _vaultTokensPricipalProvider.Get(token);
                    // A principal without an Identity is treated like no principal and falls
                    // through to the failure below.
                    if (principal is not null && principal.Identity is not null)
                    {
                        // The clientname property stays on the Serilog context only for the debug
                        // line, and is removed when the using block exits on return.
                        using (LogContext.PushProperty("clientname", principal.Identity.Name))
                        {
                            Logger.LogDebug("AuthenticationScheme: {scheme} was successfully authenticated", Scheme.Name);
                            return AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name));
                        }
                    }
                }

                return AuthenticateResult.Fail("Unauthorized");
            }
            catch (Exception ex)
            {
                return AuthenticateResult.Fail(ex.Message);
            }
        }

        public const string AuthenticationScheme = "VaultBearer";
    }
}
