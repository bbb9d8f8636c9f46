/*
 * Publishes certificate material to anonymous callers. The ca and cain routes fetch the CA
 * certificate and the CA chain through an IDeployIdentityManager from the injected factory, and
 * throw when the result holds an error. The root and ios routes read resources embedded in this
 * assembly and return an empty body if the resource is absent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Telbezo.Deploy.Controllers;

[AllowAnonymous]
[ApiController]
[Route("[controller]")]
public class CertsController : ControllerBase
{
    private readonly Func<IDeployIdentityManager> _vaultIdentityManagerFactory;

    public CertsController(
        Func<IDeployIdentityManager> vaultIdentityManagerFactory)
    {
        _vaultIdentityManagerFactory = vaultIdentityManagerFactory;
    }
    
    [HttpGet("ca")]
    public async Task<string> GetCA()
    {
        // The manager from the factory is disposed when the action ends.
        using var vaultIdentityManager = _vaultIdentityManagerFactory.Invoke();
        var result = await vaultIdentityManager.GetCACertificate();

        // IsT1 is the error side of the two-way result, and its message is rethrown as a plain
        // exception for the pipeline to handle.
        if (result.IsT1)
        {
            throw new Exception (result.AsT1.GetErrorMessage());
        }

        return result.AsT0;
    }
    
    [HttpGet("cain")]
    public async Task<string> GetCain()
    {
        using var vaultIdentityManager = _vaultIdentityManagerFactory.Invoke();
        var result = await vaultIdentityManager.GetCaChainCertificate();

        if (result.IsT1)
        {
            throw new Exception (result.AsT1.GetErrorMessage());
        }

        return result.AsT0;
    }
    
    [HttpGet("root")]
    public string GetRoot()
    {
        var result = string.Empty;
        var assembly = this.GetType().Assembly;
        // A resource name that does not match gives a null stream, so the route answers with an
        // empty string instead of failing.
        using (var stream = assembly.GetManifestResourceStream("Telbezo.Deploy.Controllers.motileCA.crt"))
        {
            if (stream != null)
            {
                using var reader = new StreamReader(stream);
                result = reader.ReadToEnd();
            }
        }
        
        return result;
    }
    
    [HttpGet("ios")]
    public ContentResult GetIOs()
    {
        var result = string.Empty;
        var assembly = this.GetType().Assembly;
        using (var stream = assembly.GetManifestResourceStream("Telbezo.Deploy.Controllers.motileCA.profile.xml"))
        {
            if (stream != null)
            {
                using var reader = new StreamReader(stream);
                result = reader.ReadToEnd();
            }
        }
        
        // This content type marks the body as an Apple configuration profile, which iOS devices
        // offer to install.
        return Content(result, "application/x-apple-aspen-config");
    }
}
