/*
 * Scheme options that add one SkipCertValidation flag to the standard authentication settings.
 */
using Microsoft.AspNetCore.Authentication;

namespace Telbezo.Deploy.Authentication
{
    public class VaultAuthenticationOptions : AuthenticationSchemeOptions
    {
        public bool SkipCertValidation { get; set; }
    }
}
