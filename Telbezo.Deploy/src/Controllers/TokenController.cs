/*
 * Issues a new token to a caller authorized by the JWT policy, keyed by the caller's identity name
 * and obtained from an IDeployIdentityManager created through the injected factory. The name is
 * pushed as clientname onto the log context for the lines logged during the call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Serilog.Context;

namespace Telbezo.Deploy.Controllers;

[Authorize("jwt-policy")]
[Route("[controller]")]
[ApiController]
public class TokenController : ControllerBase
{
    private Func<IDeployIdentityManager> _vaultIdentityManagerFactory;
    private readonly ILogger<TokenController>? _logger;

    public TokenController(
        Func<IDeployIdentityManager> vaultIdentityManagerFactory,
        ILogger<TokenController> logger)
    {
        _vaultIdentityManagerFactory = vaultIdentityManagerFactory;
        _logger = logger;
    }

    [HttpGet]
    [Route("")]
    public async Task<string> GetNewToken()
    {
        using (LogContext.PushProperty("clientname", User?.Identity?.Name ?? string.Empty))
        {
            _logger?.LogDebug("GetNewToken");
            // Without a factory or a caller name, no token is requested and the response body is
            // empty.
            if (_vaultIdentityManagerFactory == null || string.IsNullOrEmpty(User?.Identity?.Name)) return string.Empty;

            using var vaultIdentityManager = _vaultIdentityManagerFactory.Invoke();
            var token = await vaultIdentityManager.GetNewToken(User.Identity.Name);
            // An error result is reported as an empty string, not as an error status.
            return token.IsError() ? string.Empty : token.AsSuccess();
        }
    }
}
