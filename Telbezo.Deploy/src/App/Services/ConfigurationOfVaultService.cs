/*
 * Calls token and PKI endpoints through one injected HttpClient, and the relative paths depend on
 * that client's base address. The token calls create a renewable one-hour child token, renew the
 * client's own token, and map the lookup of that token into a TokenInfo. The PKI calls read the
 * tune settings of the mount named by CertMountPath, plus the CA certificate subject, into a
 * PkiInfo, and they write the two lease values back. Non-success reads come back as null, an empty
 * string or PkiInfo.NotEnabled, while the renew and write calls do not inspect their responses.
 */
namespace Telbezo.Deploy.App.Services
{
    using System;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    public class ConfigurationOfVaultService
    {
        /// <summary>
        /// Only the two tune URLs use this constant; ReadCaSubject has its own fixed pki path.
        /// </summary>
        private const string CertMountPath = "pki";

        private readonly HttpClient _client;

        public ConfigurationOfVaultService(HttpClient client)
        {
            this._client = client;
        }

        public async Task<string> CreateToken()
        {
            // With $$, single braces are literal JSON, so this body has no interpolation.
            string content = $$"""
            {  
              "ttl": "1h",
              "renewable": true
                }
            """;
            var response = await this._client.PostAsync("v1/auth/token/create", new StringContent(content));
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                return string.Empty;
            }
        }

        public async Task RenewToken()
        {
            await this._client.PostAsync("v1/auth/token/renew-self", new StringContent(string.Empty));
        }

        public async Task<TokenInfo?> GetTokenInfo()
        {
            var response = await this._client.GetAsync("v1/auth/token/lookup-self");
            if (!response.IsSuccessStatusCode)
                return null;

            var body = await response.Content.ReadAsStringAsync();
            var parsed = JsonSerializerExtensions.DeserializeAnonymousType(
                body,
                new
                {
                    data = new
                    {
                        display_name = "",
                        policies = Array.Empty<string>(),
                        renewable = false,
                        expire_time = "",
                    },
                });
            // A null result here keeps the token component on its waiting text.
            if (parsed?.data == null)
                return null;

            // Root status needs both checks: display name "Root" with policies ["root"] qualifies,
            // but name "token" with the same policies does not. An empty or unparsable expire_time
            // leaves ExpireTime at default(DateTimeOffset).
            return new TokenInfo
            {
                Name = parsed.data.display_name,
                IsRoot = string.Equals("root", parsed.data.display_name, StringComparison.OrdinalIgnoreCase)
                         && parsed.data.policies.Contains("root"),
                Renewable = parsed.data.renewable,
                ExpireTime = DateTimeOffset.TryParse(parsed.data.expire_time, out var dt) ? dt : default,
            };
        }

        private async Task<string?> ReadCaSubject()
        {
            var response = await this._client.GetAsync($"v1/pki/ca/pem");
            if (response.IsSuccessStatusCode)
            {
                var caPem = await response.Content.ReadAsStringAsync();

                // .NET 9: PEM direkt parsen
                using var ca = X509Certificate2.CreateFromPem(caPem.AsSpan());
                // CreateFromPem throws when the body holds no certificate PEM, and GetPkiInfo does
                // not catch that exception.
                return ca.Subject;
            }
            else
            {
                return null;
            }
        }

        public async Task<PkiInfo> GetPkiInfo()
        {
            // The leading slash resolves against the host root of the client's base address,
            // whereas the token paths resolve relative to that address.
            var response = await this._client.GetAsync($"/v1/sys/mounts/{CertMountPath}/tune");
            if (!response.IsSuccessStatusCode)
            {
                return PkiInfo.NotEnabled;
            }
            var body = await response.Content.ReadAsStringAsync();

            var parsed = JsonSerializerExtensions.DeserializeAnonymousType(
                body,
                new
                {
                    default_lease_ttl = 0,
                    max_lease_ttl = 0,
                });
            if (parsed == null)
            {
                return PkiInfo.NotEnabled;
            }

            var info = new PkiInfo
            {
                IsEnabled = true,
                DefaultLeaseTime = parsed.default_lease_ttl,
                MaxLeaseTime = parsed.max_lease_ttl,
            };

            // A failed CA request leaves CaSubject null while IsEnabled stays true.
            info.CaSubject = await this.ReadCaSubject();

            return info;
        }

        public async Task SetPkiInfo(PkiInfo info)
        {
            // Here $$ makes {{...}} interpolate, so values 3600 and 86400 produce unquoted
            // numbers: {"default_lease_ttl": 3600, "max_lease_ttl": 86400}. CaSubject and
            // IsEnabled are not sent.
            string content = $$"""
            {
              "default_lease_ttl": {{info.DefaultLeaseTime}},
              "max_lease_ttl": {{info.MaxLeaseTime}}
            }
            """;
            await this._client.PostAsync($"/v1/sys/mounts/{CertMountPath}/tune", new StringContent(content));
        }
    }

    public class PkiInfo
    {
        /// <summary>
        /// One shared mutable instance is returned for every failed read, so any change made to it
        /// is seen by later callers.
        /// </summary>
        public static PkiInfo NotEnabled = new PkiInfo { IsEnabled = false };

        public bool IsEnabled { get; set; } = false;

        public string? CaSubject { get; set; }

        public int DefaultLeaseTime { get; set; } = 0;

        public int MaxLeaseTime { get; set; } = 0;
    }

    public class TokenInfo
    {
        public bool IsRoot { get; set; }

        public string Name { get; set; } = default!;

        public bool Renewable { get; set; }

        public DateTimeOffset ExpireTime { get; set; }
    }
}
