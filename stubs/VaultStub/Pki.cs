// Stand-in for the Vault server: the PKI mount (a CA made at start that issues and signs
// certificates with the names the caller asks for) and the response helpers.
using System.Formats.Asn1;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

class Pki
{
    public readonly X509Certificate2 Ca;
    public readonly string IssuerId = Guid.NewGuid().ToString();
    public readonly Dictionary<string, X509Certificate2> Certs = []; // serial "xx-xx-..." -> certificate
    public int DefaultTtl = VaultState.SystemTtl, MaxTtl = VaultState.SystemTtl;
    private readonly string _role;
    private readonly object _lock;
    private readonly RSA _caKey = RSA.Create(2048);

    public Pki(string role, string caName, object stateLock)
    {
        (_role, _lock) = (role, stateLock);
        var dn = new X500DistinguishedNameBuilder();
        dn.AddCommonName(caName);
        var req = new CertificateRequest(dn.Build(), _caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, true));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        Ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-1), DateTimeOffset.UtcNow.AddYears(10));
        Certs[Serial(Ca, '-')] = Ca;
    }

    public static string Serial(X509Certificate2 c, char sep) => Convert.ToHexStringLower(c.SerialNumberBytes.Span).Chunk(2).Select(x => new string(x)).Aggregate((a, b) => a + sep + b);

    public X509Certificate2? Find(string serial) =>
        serial == "ca" ? Ca : Certs.GetValueOrDefault(serial.Replace(':', '-').ToLowerInvariant());

    // issue (publicKey null: a new RSA key is made and returned) or sign (the CSR's public key).
    // Subject and alternative names come from the request data, as the role uses no CSR names.
    public IResult Issue(string role, JsonObject b, PublicKey? publicKey)
    {
        if (role != _role) return V.Err(400, $"unknown role: {role}");
        var cn = V.Str(b, "common_name");
        if (string.IsNullOrEmpty(cn)) return V.Err(400, "the common_name field is required");
        var names = V.List(b, "alt_names").Prepend(cn).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        var san = new AsnWriter(AsnEncodingRules.DER);
        using (san.PushSequence())
        {
            foreach (var n in names)
                san.WriteCharacterString(UniversalTagNumber.IA5String, n, new Asn1Tag(TagClass.ContextSpecific, n.Contains('@') ? 1 : 2));
            foreach (var ip in V.List(b, "ip_sans"))
            {
                if (!IPAddress.TryParse(ip, out var addr)) return V.Err(400, $"the value \"{ip}\" is not a valid IP address");
                san.WriteOctetString(addr.GetAddressBytes(), new Asn1Tag(TagClass.ContextSpecific, 7));
            }
            foreach (var uri in V.List(b, "uri_sans"))
            {
                if (!Uri.TryCreate(uri, UriKind.Absolute, out _)) return V.Err(400, $"the value \"{uri}\" is not a valid URI");
                san.WriteCharacterString(UniversalTagNumber.IA5String, uri, new Asn1Tag(TagClass.ContextSpecific, 6));
            }
            foreach (var other in V.List(b, "other_sans"))
            {
                // "<oid>;UTF8:<value>"
                var parts = other.Split(';', 2);
                if (parts.Length != 2 || !parts[1].StartsWith("UTF8:", StringComparison.OrdinalIgnoreCase) && !parts[1].StartsWith("UTF-8:", StringComparison.OrdinalIgnoreCase))
                    return V.Err(400, $"invalid other SAN \"{other}\": expected <oid>;UTF8:<value>");
                using (san.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
                {
                    try { san.WriteObjectIdentifier(parts[0]); }
                    catch (ArgumentException) { return V.Err(400, $"invalid other SAN OID \"{parts[0]}\""); }
                    using (san.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
                        san.WriteCharacterString(UniversalTagNumber.UTF8String, parts[1][(parts[1].IndexOf(':') + 1)..]);
                }
            }
        }

        // The key made here is always RSA 2048, whereas Vault takes the key type and size from the
        // role's key_type and key_bits.
        using var key = publicKey == null ? RSA.Create(2048) : null;
        var dn = new X500DistinguishedNameBuilder();
        dn.AddCommonName(cn);
        var req = new CertificateRequest(dn.Build(), publicKey ?? PublicKey.CreateFromSubjectPublicKeyInfo(key!.ExportSubjectPublicKeyInfo(), out _), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyAgreement, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2")], false));
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(Ca, true, false));
        req.CertificateExtensions.Add(new X509Extension("2.5.29.17", san.Encode(), false));

        int ttl;
        lock (_lock) ttl = Math.Min(V.Seconds(b["ttl"]) ?? DefaultTtl, MaxTtl);
        var notAfter = DateTimeOffset.UtcNow.AddSeconds(ttl);
        if (notAfter > Ca.NotAfter) notAfter = Ca.NotAfter;
        var serial = RandomNumberGenerator.GetBytes(20);
        serial[0] = (byte)(serial[0] & 0x7F | 0x01);
        var stored = req.Create(Ca.SubjectName, X509SignatureGenerator.CreateForRSA(_caKey, RSASignaturePadding.Pkcs1), DateTimeOffset.UtcNow.AddSeconds(-30), notAfter, serial);
        lock (_lock) Certs[Serial(stored, '-')] = stored;

        var caPem = Ca.ExportCertificatePem();
        var data = new Dictionary<string, object?>
        {
            ["certificate"] = stored.ExportCertificatePem(), ["issuing_ca"] = caPem, ["ca_chain"] = new[] { caPem },
            ["serial_number"] = Serial(stored, ':'), ["expiration"] = notAfter.ToUnixTimeSeconds()
        };
        if (key != null)
        {
            data["private_key"] = key.ExportRSAPrivateKeyPem();
            data["private_key_type"] = "rsa";
        }
        return V.Ok(data);
    }
}

static class V
{
    public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string Utc(this DateTimeOffset d) => d.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'");

    public static string Id() => Guid.NewGuid().ToString();

    public static IResult Ok(object? data = null, object? auth = null) => Results.Json(new
    {
        request_id = Id(), lease_id = "", renewable = false, lease_duration = 0, data, wrap_info = (object?)null, warnings = (object?)null, auth
    }, Json);

    public static IResult Err(int status, params string[] errors) => Results.Json(new { errors }, Json, statusCode: status);

    public static async Task<JsonObject> Body(HttpContext c)
    {
        var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
        try { return string.IsNullOrWhiteSpace(text) ? [] : JsonNode.Parse(text) as JsonObject ?? []; }
        catch (JsonException) { return []; }
    }

    public static string Str(JsonObject o, string key) => o[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : "";

    public static bool Bool(JsonObject o, string key) => o[key] is JsonValue v && (v.TryGetValue<bool>(out var b) ? b : v.TryGetValue<string>(out var s) && bool.TryParse(s, out b) && b);

    // Vault takes lists as a JSON array or a comma-separated string.
    public static string[] List(JsonObject o, string key) =>
        (o[key] is JsonArray a ? a.Select(x => x?.ToString() ?? "") : Str(o, key).Split(','))
        .Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();

    // Durations: a number of seconds or a string like "90", "30s", "15m", "1h", "7d".
    public static int? Seconds(JsonNode? n)
    {
        if (n is not JsonValue v) return null;
        if (v.TryGetValue<int>(out var i)) return i;
        if (!v.TryGetValue<string>(out var s) || string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        if (int.TryParse(s, out i)) return i;
        // Only a single unit suffix is read. A compound value such as "1h30m" gives null, because
        // "1h30" fails to parse, and Issue then falls back to DefaultTtl. Vault also parses such
        // Go-style durations.
        var unit = s[^1] switch { 's' => 1, 'm' => 60, 'h' => 3600, 'd' => 86400, _ => 0 };
        return unit > 0 && double.TryParse(s[..^1], System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)(d * unit) : null;
    }

    public static object Mount(string accessor, string type) => new
    {
        accessor, type, description = "", local = false, seal_wrap = false, external_entropy_access = false, options = (object?)null,
        uuid = Id(), config = new { default_lease_ttl = 0, max_lease_ttl = 0, token_type = "default-service" }
    };

    public static object KvMeta(Secret s) => new
    {
        created_time = s.Created.Utc(), custom_metadata = (object?)null, deletion_time = "", destroyed = false, version = s.Version
    };
}
