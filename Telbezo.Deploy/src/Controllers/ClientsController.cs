/*
 * Returns the caller's identity name under the token policy, or an empty string when there is
 * none.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Telbezo.Deploy.Controllers;

[Authorize("token-policy")]
[ApiController]
[Route("[controller]")]
public class ClientsController : ControllerBase
{
    [HttpGet]
    public string Get()
    {
        return User?.Identity?.Name ?? string.Empty;
    }
}
