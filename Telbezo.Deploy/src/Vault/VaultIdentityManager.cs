/*
 * Manages client identities and certificates on a Vault server through its HTTP API, using the
 * HttpClient held by the base class with relative paths under v1/. Token requests go through
 * GetNewToken. It makes sure an AppRole named after the client exists and is tied to the client's
 * identity entity via InitializeClient, then replaces the role's secret IDs and logs in.
 * GetClientOfToken maps a token back to its entity name. Certificate methods read the client's SAN
 * settings from the deploy configuration manager, issue or sign through the PKI role "deployment",
 * and call SetNextRetrieve on the shared certificate cache after each success. Most non-success
 * replies come back as ErrorResponse values carrying the response body rather than exceptions.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using OneOf;
using Sentry;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy.Vault;

public class VaultIdentityManager : VaultManagerBase, IDeployIdentityManager
{
    /// <summary>
    /// Source of the client ID, which GetNewToken uses as the alias's canonical_id; the only
    /// dependency disposed in OnDispose.
    /// </summary>
    private VaultConfigurationManager configurationManager;
    /// <summary>
    /// Shared certificate cache: GetCertificates reads from it, and issuing or signing calls
    /// SetNextRetrieve on it.
    /// </summary>
    private VaultCertificatesCache vaultCertificatesCache;
    /// <summary>
    /// Supplies the client record whose Name, AltNames, IpSans, UriSans and OtherSans feed
    /// certificate requests and SAN checks.
    /// </summary>
    private IDeployConfigurationManager _deployConfigurationManager;
    private readonly ILogger<VaultIdentityManager> _logger;

    public VaultIdentityManager(VaultConfigurationManager configurationManager,
        VaultCertificatesCache vaultCertificatesCache, 
        IDeployConfigurationManager deployConfigurationManager,
        HttpClient httpClient, ILogger<VaultIdentityManager> logger) : base(httpClient)
    {
        this.configurationManager = configurationManager;
        this.vaultCertificatesCache = vaultCertificatesCache;
        _deployConfigurationManager = deployConfigurationManager;
        _logger = logger;
    }

    /// <summary>
    /// Resolves a token to its client in two calls. A token lookup yields the entity_id, then
    /// reading that entity yields its name. A token with no entity fails with "token has no
    /// entityId" before the second call is made.
    /// </summary>
    public async Task<OneOf<string, ErrorResponse>> GetClientOfToken(string token)
    {
        var data = JsonSerializer.Serialize(new { token });
        // The token travels in the request body, not the path; any status other than 200 returns
        // the body as the error.
        var response = await _httpClient.PostAsync($"v1/auth/token/lookup", new StringContent(data));
        if (response.StatusCode != HttpStatusCode.OK)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        var jsonResponse = await response.Content.ReadAsStringAsync();
        var tokenInfo = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { data = new { entity_id = "" } });
        
        var entityId = tokenInfo?.data.entity_id ?? string.Empty;
        if (string.IsNullOrEmpty(entityId))
        {
            return new ErrorResponse("token has no entityId");
        }
        
        var entityResponse = await _httpClient.GetAsync($"v1/identity/entity/id/{entityId}");
        if (entityResponse.StatusCode != HttpStatusCode.OK)
        {
            var content = await entityResponse.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }
        var entityJson = await entityResponse.Content.ReadAsStringAsync();
        var entity = JsonSerializerExtensions.DeserializeAnonymousType(entityJson,
            new { data = new { name = "", metadata = new Dictionary<string, string>() } });
        
        var clientName = entity?.data?.name ?? string.Empty;
        // An entity with an empty name counts as an error, so success always carries a non-empty
        // name.
        return !string.IsNullOrEmpty(clientName) ? clientName : new ErrorResponse("Empty Clientname");
    }
    /// <summary>
    /// Produces a fresh login token for a client; the role name is the client name plus "-role",
    /// e.g. "api" gives "api-role". GetRoleId returns an empty string on 404. In that case
    /// InitializeClient creates the role and links its alias, and the role ID is read again.
    /// InitializeClient's own result is not checked here.
    /// </summary>
    public async Task<OneOf<string, ErrorResponse>> GetNewToken(string clientName)
    {
        var clientId = await configurationManager.GetClientIdVault(clientName);
        if (clientId.IsError())
        {
            return clientId.AsT1;
        }

        var roleName = clientName + "-role";
        var roleId = await GetRoleId(roleName);
        if (roleId.IsError())
        {
            return roleId.AsT1;
        }

        if (string.IsNullOrEmpty(roleId.AsT0))
        {
            await InitializeClient(clientName, clientId.AsT0);
            roleId = await GetRoleId(roleName);
            if (roleId.IsError())
            {
                return roleId.AsT1;
            }
        }
        
        // GetSecretId destroys every existing secret ID of the role before creating a new one, so
        // each call invalidates secrets handed out earlier.
        var secret = await GetSecretId(roleName);
        if (secret.IsError())
        {
            return secret.AsT1;
        }

        var mountAccessor = await GetAppRoleMountAccessor();
        if (mountAccessor.IsError())
        {
            return mountAccessor.AsT1;
        }
        
        // The alias name is the role ID and canonical_id is the client ID, so logins through this
        // role resolve to the client's entity; any non-2xx reply stops before login.
        var data = JsonSerializer.Serialize(new
        {
            name = roleId.AsT0,
            canonical_id = clientId.AsT0,
            mount_accessor = mountAccessor.AsT0
        });
        var response = await _httpClient.PostAsync($"v1/identity/entity-alias", new StringContent(data));
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }
        
        // Only the secret_id half of the tuple is sent; the accessor plays no part in login.
        data = JsonSerializer.Serialize(new
        {
            role_id = roleId.AsT0,
            secret_id = secret.AsT0.Item1
        });
        var loginResponse = await _httpClient.PostAsync($"v1/auth/approle/login", new StringContent(data));   
        if (!loginResponse.IsSuccessStatusCode)
        {
            var content = await loginResponse.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }
        var jsonResponse = await loginResponse.Content.ReadAsStringAsync();
        var login = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { auth = new { client_token = "" } });
        
        var clientToken = login?.auth.client_token ??  string.Empty;
        return !string.IsNullOrEmpty(clientToken) ? clientToken : new ErrorResponse("Empty Token");
    }
    /// <summary>
    /// Makes sure the client's AppRole exists, creating it with deployment-client-policy when
    /// missing, and that its alias points to the entity whose ID equals clientId. The order
    /// matters: the role ID must exist before it can serve as the alias name. After creating the
    /// alias, the entity is looked up again to read back what the server stored.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> InitializeClient(string clientName, string clientId)
    {
        if (string.IsNullOrEmpty(clientName))
        {
            return new ErrorResponse("client.name must not be empty");
        }

        var roleName = clientName + "-role";
        var roleIdResponse = await GetRoleId(roleName, true);
        if (!roleIdResponse.IsSuccess())
        {
            return roleIdResponse.AsT1;
        }

        var existingEntityId = await GetEntityIdByRoleId(roleIdResponse.AsT0);
        // Any lookup failure, including the 204 "empty" case from GetEntityIdByRoleId, is treated
        // as a missing alias and leads to creating one.
        if (!existingEntityId.IsSuccess())
        {
            var mountAccessor = await GetAppRoleMountAccessor();
            if (mountAccessor.IsError())
            {
                return mountAccessor.AsT1;
            }

            var data = JsonSerializer.Serialize(new
            {
                name = roleIdResponse.AsT0,
                canonical_id = clientId,
                mount_accessor = mountAccessor.AsT0
            });
            var response = await _httpClient.PostAsync($"v1/identity/entity-alias", new StringContent(data));
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                return new ErrorResponse(content);
            }

            existingEntityId = await GetEntityIdByRoleId(roleIdResponse.AsT0);
            if (!existingEntityId.IsSuccess())
            {
                return existingEntityId.AsT1;
            }
        }

        // An alias already bound to a different entity is reported, not rebound; success means the
        // alias resolves exactly to clientId.
        if (existingEntityId.AsT0 != clientId)
        {
            // Only Set if match
            return new ErrorResponse("EntityId  != entityIdByRoleAlias");
        }

        return true;
    }

    /// <summary>
    /// Destroys one secret ID through its accessor, so secrets can be removed without knowing their
    /// values; any non-2xx reply returns the body as an error.
    /// </summary>
    private async Task<OneOf<bool, ErrorResponse>> RemoveSecret(string roleName, string secretAccessor)
    {
        var data = new StringContent(JsonSerializer.Serialize(new { secret_id_accessor = secretAccessor }));
            
        var response = await _httpClient.PostAsync($"v1/auth/approle/role/" + roleName + "/secret-id-accessor/destroy", 
            data);
        if (response.IsSuccessStatusCode)
        {
            return true;
        }
        
        var content = await response.Content.ReadAsStringAsync();
        return new ErrorResponse(content);
    }
    /// <summary>
    /// Reads a role's ID. On 404 with createIfNotExists false it returns an empty string, which
    /// callers read as "role missing". Otherwise it creates the role with deployment-client-policy
    /// and repeats the read. That reread falls through to the shared status check, so a failed
    /// reread is still reported.
    /// </summary>
    private async Task<OneOf<string, ErrorResponse>> GetRoleId(string roleName, bool createIfNotExists = false)
    {
        var response = await _httpClient.GetAsync($"v1/auth/approle/role/" + roleName + "/role-id");
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            if (!createIfNotExists)
            {
                return string.Empty;
            }
            
            var payLoad = new
            {
                policies = new[] { "deployment-client-policy", }
            };
            var payloadJsonString = JsonSerializer.Serialize(payLoad);
            var roleCreate =
                await _httpClient.PostAsync($"v1/auth/approle/role/" + roleName, new StringContent(payloadJsonString));
            if (!roleCreate.IsSuccessStatusCode)
            {
                var content = await roleCreate.Content.ReadAsStringAsync();
                return new ErrorResponse(content);
            }

            response = await _httpClient.GetAsync($"v1/auth/approle/role/" + roleName + "/role-id");
        }

        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        var jsonResponse = await response.Content.ReadAsStringAsync();
        var role = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { data = new { role_id = "" } });
        var roleId = role?.data.role_id ?? string.Empty;
        // A success reply without role_id becomes an error; only the 404-without-create path
        // yields an empty string.
        return !string.IsNullOrEmpty(roleId) ? roleId : new ErrorResponse("Empty RoleId");
    }

    /// <summary>
    /// Rotates the role's secrets: it lists existing accessors, destroys each in turn, then creates
    /// a new secret ID and returns (secret_id, secret_id_accessor). A non-200 list reply skips the
    /// cleanup. A failed destroy stops the loop and returns that error, leaving earlier accessors
    /// already removed and no new secret created.
    /// </summary>
    private async Task<OneOf<(string, string), ErrorResponse>> GetSecretId(string roleName)
    {
        var existing = await _httpClient.GetAsync($"v1/auth/approle/role/" + roleName + "/secret-id?list=true");
        if (existing.StatusCode == HttpStatusCode.OK)
        {
            var jsonResponse = await existing.Content.ReadAsStringAsync();
            var secretIds = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
                new { data = new { keys = Array.Empty<string>() } });
            var accessors = secretIds?.data.keys ?? Array.Empty<string>();
            if (accessors != null)
            {
                foreach (var accessor in accessors)
                {
                    var result = await RemoveSecret(roleName, accessor);
                    if (result.IsError())
                    {
                        return result.AsT1;
                    }
                }
            }
        }

        // No parameters are sent, only an empty body marked as JSON.
        var response = await _httpClient.PostAsync($"v1/auth/approle/role/" + roleName + "/secret-id", 
            new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }
        var createdJson = await response.Content.ReadAsStringAsync();
        var created = JsonSerializerExtensions.DeserializeAnonymousType(createdJson,
            new { data = new { secret_id = "", secret_id_accessor = "" } });
        var secret = created?.data;
        // A reply without secret_id is an error; the accessor is returned as read, even if empty.
        if (string.IsNullOrEmpty(secret?.secret_id))
        {
            return new ErrorResponse("Empty secret");
        }

        return (secret.secret_id, secret.secret_id_accessor);
    }
    /// <summary>
    /// Checks whether a certificate's SANs still match the client's configured SANs. Any difference
    /// returns success(false) rather than an error. Errors come only when the subject has no simple
    /// name or the client lookup fails. The client is found by the certificate subject's simple
    /// name.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> HasValidAlternativeNames(X509Certificate2 cert)
    {
        var clientName = cert.GetNameInfo(X509NameType.SimpleName, false);
        if (string.IsNullOrEmpty(clientName))
        {
            return new ErrorResponse("No Clientname");
        }

        var client = await _deployConfigurationManager.GetClient(clientName);
        if (client.IsT1)
        {
            return client.AsT1;
        }
        
        var sanList = cert.GetSubjectAlternativeNamesList();

        // Missing SAN types are added as empty lists so all three types are compared. Without
        // them, a client with configured IPs and a certificate with none would skip the IP check
        // and pass.
        if (!sanList.ContainsKey(AlternativeNameTypes.DNSName))
        {
            sanList.Add(AlternativeNameTypes.DNSName, Array.Empty<string>());
        }

        if (!sanList.ContainsKey(AlternativeNameTypes.IPAddress))
        {
            sanList.Add(AlternativeNameTypes.IPAddress, Array.Empty<string>());
        }

        if (!sanList.ContainsKey(AlternativeNameTypes.URL))
        {
            sanList.Add(AlternativeNameTypes.URL, Array.Empty<string>());
        }

        foreach (var san in sanList)
        {
            switch (san.Key)
            {
                case AlternativeNameTypes.DNSName:
                    // Both sides drop the client name (case-insensitively), then sort and join, so
                    // order and the name's presence do not matter. Example: configured
                    // "b.local,app,a.local" for client "app" and certificate names
                    // ["a.local","app","b.local"] both become "a.local,b.local" and match.
                    var names = string.Join(",", client.AsT0.AltNames.Split(",", StringSplitOptions.RemoveEmptyEntries)
                        .Where(x => !x.Equals(clientName, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x)).Trim();
                    var cerNames = string.Join(",", san.Value.Where(x => !x.Equals(clientName, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x)).Trim();
                    if (!string.Equals(names, cerNames, StringComparison.OrdinalIgnoreCase))
                    {
                        _logger?.LogDebug("DNS changed: '{client}'-'{cert}'", [names, cerNames]);
                        return false;
                    }

                    break;

                case AlternativeNameTypes.IPAddress:
                    // The configured list is split and sorted, then compared element by element,
                    // case-sensitively and without trimming, against the certificate's list in the
                    // order it was read.
                    if (!client.AsT0.IpSans.Split(",", StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).SequenceEqual(san.Value))
                    {
                        _logger?.LogDebug("Ip Address changed: {client}-{cert}", [client.AsT0.IpSans, string.Join(", ", san.Value)]);
                        return false;
                    }

                    break;

                case AlternativeNameTypes.URL:
                    // Same rule as the IP check, applied to URI SANs.
                    if (!client.AsT0.UriSans.Split(",", StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).SequenceEqual(san.Value))
                    {
                        _logger?.LogDebug("Url changed: {client}-{cert}", [client.AsT0.UriSans, string.Join(", ", san.Value)]);
                        return false;
                    }

                    break;
            }
        }

        // Reached only when every SAN type matched; the log lists each type with its names.
        _logger?.LogDebug("Altnames are valid: {names}", sanList.Select(x => $"{x.Key}:{string.Join(",", x.Value)}"));
        return true;
    }

    /// <summary>
    /// Reads all auth mounts and returns the accessor of the AppRole mount. Identity aliases need
    /// that accessor to say which auth method their name belongs to.
    /// </summary>
    private async Task<OneOf<string, ErrorResponse>> GetAppRoleMountAccessor()
    {
        var authResponse = await _httpClient.GetAsync($"v1/sys/auth");
        if (!authResponse.IsSuccessStatusCode)
        {
            var content = await authResponse.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }
        // Mount keys come back with a trailing slash, as in "approle/": {...}. Dropping each slash
        // right before a quote turns the key into "approle" so the anonymous type's property
        // binds; it also strips such slashes anywhere else in the body.
        var jsonAuthResponse = (await authResponse.Content.ReadAsStringAsync()).Replace("/\"", "\"");
        var auth = JsonSerializerExtensions.DeserializeAnonymousType(jsonAuthResponse,
            new { approle = new { accessor = "" } });
        
        var mountAccessor = auth?.approle.accessor ?? string.Empty;
        return !string.IsNullOrEmpty(mountAccessor) ? mountAccessor : new ErrorResponse("empty mount_accessor");
    }

    /// <summary>
    /// Finds the entity owning the alias named by the role ID under the AppRole mount, re-reading
    /// the mount accessor on every call. A 204 reply (no match) becomes the "empty" error, which
    /// InitializeClient reads as a missing alias.
    /// </summary>
    private async Task<OneOf<string, ErrorResponse>> GetEntityIdByRoleId(string roleId)
    { 
        var mountAccessor = await GetAppRoleMountAccessor();
        if (mountAccessor.IsError())
        {
            return mountAccessor.AsT1;
        }
        
        var content = JsonSerializer.Serialize(new
        {
            alias_name = roleId ?? "",
            alias_mount_accessor = mountAccessor.AsT0
        });

        var response = await _httpClient.PostAsync("v1/identity/lookup/entity", new StringContent(content));
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return new ErrorResponse("empty");
        }
        if (!response.IsSuccessStatusCode)
        {
            var responseContent = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(responseContent);
        }
        var jsonResponse = await response.Content.ReadAsStringAsync();
        var entityIdByRoleAlias = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { data = new { id = "" } });
        return !string.IsNullOrEmpty(entityIdByRoleAlias?.data.id)
            ? entityIdByRoleAlias.data.id
            : new ErrorResponse("Empty EntityId");
    }
    /// <summary>
    /// Normalizes the serial to dash-separated pairs, checks that the client exists, and confirms
    /// the PKI store returns a non-empty certificate for that serial. Success means the certificate
    /// can be read back.
    /// </summary>
    public async Task<OneOf<bool, ErrorResponse>> SetClientCertificate(string clientName, string serial)
    {
        // Colon-separated serials are converted, e.g. "0a:1b:2c" becomes "0a-1b-2c", and then skip
        // the pairing below.
        if (serial.Contains(':'))
        {
            serial = serial.Replace(':', '-');
        }

        // Undelimited hex is split into pairs: "0a1b2c" gives "0a-1b-2c". With odd length the last
        // single character forms its own group. For "0a1b2": i=0 gives "0a-", i=2 gives "1b", then
        // at i=4, i+1 equals the length, so "-2" is appended, giving "0a-1b-2".
        if (!serial.Contains('-'))
        {
            var sb = new System.Text.StringBuilder();
            var i = 0;
            while (true)
            {
                sb.Append(serial.Substring(i, 2));
                i += 2;
                if (i >= serial.Length)
                {
                    break;
                }

                if (i + 1 == serial.Length)
                {
                    sb.Append('-');
                    sb.Append(serial.Substring(i));
                    break;
                }

                sb.Append('-');
            }

            serial = sb.ToString();
        }

        var client = await _deployConfigurationManager.GetClient(clientName);
        if (client.IsError())
        {
            return client.AsT1;
        }

        var certExport = await _httpClient.GetAsync($"v1/pki/cert/" + serial);
        if (!certExport.IsSuccessStatusCode)
        {
            var content = await certExport.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        var jsonCertExport = await certExport.Content.ReadAsStringAsync();
        var cert = JsonSerializerExtensions.DeserializeAnonymousType(jsonCertExport,
            new { data = new { certificate = "" } });
        var certContext = cert?.data?.certificate;

        if (string.IsNullOrEmpty(certContext))
        {
            return new ErrorResponse("certificate is empty!");
        }

        return true;
    }

    /// <summary>
    /// Signs a client's DER-encoded CSR with the "deployment" PKI role. The common name and all SAN
    /// fields are sent from the client's configuration record.
    /// </summary>
    public async Task<OneOf<X509Certificate2, ErrorResponse>> SignCertificateRequest(string clientName, byte[] csr)
    {
        var client = await _deployConfigurationManager.GetClient(clientName);
        if (client.IsError())
        {
            return client.AsT1;
        }

        // The raw bytes are wrapped as PEM; Base64FormattingOptions.None keeps the whole Base64
        // text on one line between the markers.
        var data = new
        {
            csr = "-----BEGIN CERTIFICATE REQUEST-----\n"
                  + Convert.ToBase64String(csr, Base64FormattingOptions.None)
                  + "\n-----END CERTIFICATE REQUEST-----",
            ip_sans = client.AsT0.IpSans,
            uri_sans = client.AsT0.UriSans,
            other_sans = client.AsT0.OtherSans,
            common_name = client.AsT0.Name,
            alt_names = client.AsT0.AltNames,
            format = "pem"
        };

        var payLoad = JsonSerializer.Serialize(data);
        var role = "deployment";
        var response = await _httpClient.PostAsync($"v1/pki/sign/" + role, new StringContent(payLoad));
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        var jsonResponse = await response.Content.ReadAsStringAsync();
        var result = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { data = new { certificate = "" } });
        var certResult = result?.data?.certificate;
        if (string.IsNullOrEmpty(certResult))
        {
            return new ErrorResponse("certificate is empty!");
        }

        // The result holds only the public certificate; no private key comes back from signing.
        var cert = X509Certificate2.CreateFromPem(certResult.AsSpan());

        // The cache is notified only after a certificate was parsed, never on a failed request.
        vaultCertificatesCache.SetNextRetrieve();
        return cert;
    }

    /// <summary>
    /// Has the server generate both key and certificate for the client, then checks the issued
    /// serial through SetClientCertificate. It returns a certificate that carries the private key
    /// from the response; unlike SignCertificateRequest, no key pair is made locally.
    /// </summary>
    public async Task<OneOf<X509Certificate2, ErrorResponse>> CreateCertificate(string clientName)
    {
        var client = await _deployConfigurationManager.GetClient(clientName);
        if (client.IsError())
        {
            return client.AsT1;
        }

        var role = "deployment";
        var data = JsonSerializer.Serialize(new
        {
            common_name = client.AsT0.Name,
            alt_names = client.AsT0.AltNames,
            ip_sans = client.AsT0.IpSans,
            uri_sans = client.AsT0.UriSans,
            other_sans = client.AsT0.OtherSans
        });
        var response = await _httpClient.PostAsync($"v1/pki/issue/" + role, new StringContent(data));
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        var jsonResponse = await response.Content.ReadAsStringAsync();
        var issued = JsonSerializerExtensions.DeserializeAnonymousType(jsonResponse,
            new { data = new { certificate = "", issuing_ca = "", private_key = "", serial_number = "" } });

        var certContent = issued?.data;
        if (string.IsNullOrEmpty(certContent?.certificate))
        {
            return new ErrorResponse("Cert is empty!");
        }

        // If the issued certificate cannot be read back by its serial, it is dropped and the error
        // is returned.
        var stored = await SetClientCertificate(client.AsT0.Name, certContent?.serial_number ?? string.Empty);
        if (!stored.IsSuccess())
        {
            return stored.AsT1;
        }

        vaultCertificatesCache.SetNextRetrieve();
        // Passing the key PEM pairs the private key with the certificate; CreateFromPem throws if
        // either text cannot be parsed.
        return X509Certificate2.CreateFromPem((certContent?.certificate).AsSpan(), (certContent?.private_key).AsSpan());
    }

    /// <summary>
    /// Returns the CA certificate as PEM text, without parsing it.
    /// </summary>
    public async Task<OneOf<string, ErrorResponse>> GetCACertificate()
    {
        var response = await _httpClient.GetAsync($"v1/pki/ca/pem");
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Returns the raw body of the ca_chain endpoint, without parsing it.
    /// </summary>
    public async Task<OneOf<string, ErrorResponse>> GetCaChainCertificate()
    {
        var response = await _httpClient.GetAsync($"v1/pki/ca_chain");
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// The cache fetches with this class's HttpClient. An empty result is logged as a warning but
    /// still returned as success with an empty array.
    /// </summary>
    public async Task<OneOf<X509Certificate2[], ErrorResponse>> GetCertificates(string clientName)
    {
        var certs = await vaultCertificatesCache.GetCerts(_httpClient, clientName);
        if (certs.Length == 0)
        {
            _logger.LogWarning("No certificates found");
            return OneOf<X509Certificate2[], ErrorResponse>.FromT0(Array.Empty<X509Certificate2>());
        }

        return OneOf<X509Certificate2[], ErrorResponse>.FromT0(certs);
    }

    /// <summary>
    /// Asks the PKI engine to tidy its certificate store and revoked certificates, using a 24h
    /// safety buffer.
    /// </summary>
    public  async Task<OneOf<bool, ErrorResponse>> TidyCerts()
    {
        var data = "{\"safety_buffer\":\"24h\", \"tidy_cert_store\":true, \"tidy_revoked_certs\":true  }";
        var response = await _httpClient.PostAsync($"v1/pki/tidy", new StringContent(data));
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();
            return new ErrorResponse(content);
        }

        return true;
    }

    /// <summary>
    /// Disposes only the Vault configuration manager before the base cleanup; the cache and the
    /// deploy configuration manager are not disposed here.
    /// </summary>
    protected override void OnDispose()
    {
        configurationManager?.Dispose();
        base.OnDispose();
    }
}
