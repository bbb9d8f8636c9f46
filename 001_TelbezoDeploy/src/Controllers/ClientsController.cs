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
        var result = User?.Identity?.Name ?? string.Empty;
        return result;
    }
}
