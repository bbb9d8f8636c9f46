// Stand-in for the Vault server: the HTTP API endpoints the deploy server calls (tokens, identity,
// AppRole, KV v2 mount "deploy", PKI mount "pki", sys/auth, sys/mounts/pki/tune), in-memory state.
// Start: dotnet VaultStub.dll --RootToken dev-root [--urls http://127.0.0.1:8200]
using System.Formats.Asn1;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:8200");
var app = builder.Build();
var rootToken = app.Configuration["RootToken"];
if (string.IsNullOrEmpty(rootToken))
{
    rootToken = Guid.NewGuid().ToString("N");
    Console.WriteLine($"Root Token: {rootToken}");
}
var vault = new VaultState(rootToken, app.Configuration["PkiRole"] ?? "deployment", app.Configuration["CaCommonName"] ?? "Deploy Root CA");

string[] open = ["/v1/auth/approle/login", "/v1/pki/ca/pem", "/v1/pki/ca_chain", "/v1/pki/cert/"];
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path.Value ?? "";
    if (!open.Any(p => path.StartsWith(p, StringComparison.Ordinal)))
    {
        var header = ctx.Request.Headers["X-Vault-Token"].ToString();
        if (string.IsNullOrEmpty(header) && ctx.Request.Headers.Authorization.ToString() is { } a && a.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            header = a[7..].Trim();
        // Any unexpired token is accepted for every path here and policies are never checked,
        // whereas Vault refuses requests that the token's policies do not allow.
        var token = vault.FindToken(header);
        if (token == null)
        {
            await V.Err(403, "permission denied").ExecuteAsync(ctx);
            return;
        }
        ctx.Items["token"] = token;
    }
    await next();
});
string[] get = ["GET"], post = ["POST", "PUT"], list = ["LIST", "GET"];
Token Caller(HttpContext c) => (Token)c.Items["token"]!;
bool IsList(HttpContext c) => c.Request.Method == "LIST" || c.Request.Query["list"] == "true";

// tokens
app.MapMethods("/v1/auth/token/lookup", post, async (HttpContext c) =>
{
    var t = vault.FindToken(V.Str(await V.Body(c), "token"));
    return t == null ? V.Err(403, "bad token") : V.Ok(vault.Lookup(t));
});
app.MapMethods("/v1/auth/token/lookup-self", ["GET", "POST"], (HttpContext c) => V.Ok(vault.Lookup(Caller(c))));
app.MapMethods("/v1/auth/token/create", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var parent = Caller(c);
    var policies = V.List(b, "policies") is { Length: > 0 } p ? p : parent.Policies;
    var name = V.Str(b, "display_name") is { Length: > 0 } d ? "token-" + d : "token";
    var meta = b["meta"]?.Deserialize<Dictionary<string, string>>();
    // Requested policies and no_parent are used as given. Vault lets only root or sudo callers
    // make orphan tokens, and it limits a non-root caller's child tokens to a subset of its own
    // policies.
    var t = vault.NewToken("auth/token/create", name, policies, parent.EntityId, V.Seconds(b["ttl"]) ?? VaultState.SystemTtl,
        b["renewable"]?.GetValue<bool>() ?? true, meta, V.Bool(b, "no_parent"));
    return V.Ok(auth: vault.Auth(t));
});
app.MapMethods("/v1/auth/token/renew-self", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var t = Caller(c);
    lock (vault)
    {
        if (!t.Renewable) return V.Err(400, "lease is not renewable");
        // The new TTL is not capped here, whereas Vault limits renewals by the token's maximum
        // TTL.
        t.Ttl = V.Seconds(b["increment"]) ?? t.Ttl;
        t.Expire = DateTimeOffset.UtcNow.AddSeconds(t.Ttl);
    }
    return V.Ok(auth: vault.Auth(t));
});

// identity
app.MapMethods("/v1/identity/entity", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    lock (vault)
    {
        var id = V.Str(b, "id");
        var name = V.Str(b, "name");
        Entity? e = null;
        if (!string.IsNullOrEmpty(id) && !vault.Entities.TryGetValue(id, out e)) return V.Err(400, "entity not found from id");
        var byName = string.IsNullOrEmpty(name) ? null : vault.Entities.Values.FirstOrDefault(x => x.Name == name);
        if (byName != null && e != null && byName != e) return V.Err(400, "entity name is already in use");
        e ??= byName;
        var created = e == null;
        e ??= vault.AddEntity(string.IsNullOrEmpty(name) ? "entity_" + V.Id()[..8] : name);
        if (!string.IsNullOrEmpty(name)) e.Name = name;
        if (b["metadata"] is JsonObject m) e.Metadata = m.Deserialize<Dictionary<string, string>>()!;
        if (b.ContainsKey("policies")) e.Policies = V.List(b, "policies");
        e.Updated = DateTimeOffset.UtcNow;
        return created ? V.Ok(new { id = e.Id, name = e.Name, aliases = (object?)null }) : Results.NoContent();
    }
});
app.MapGet("/v1/identity/entity/id/{id}", (string id) =>
{
    lock (vault) return vault.Entities.TryGetValue(id, out var e) ? V.Ok(vault.EntityData(e)) : V.Err(404);
});
app.MapGet("/v1/identity/entity/name/{name}", (string name) =>
{
    lock (vault) return vault.Entities.Values.FirstOrDefault(x => x.Name == name) is { } e ? V.Ok(vault.EntityData(e)) : V.Err(404);
});
app.MapMethods("/v1/identity/entity-alias", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var (name, canonical, accessor) = (V.Str(b, "name"), V.Str(b, "canonical_id"), V.Str(b, "mount_accessor"));
    lock (vault)
    {
        if (string.IsNullOrEmpty(name)) return V.Err(400, "missing alias name");
        if (vault.MountType(accessor) is not { } type) return V.Err(400, "invalid mount accessor \"" + accessor + "\"");
        if (!vault.Entities.ContainsKey(canonical)) return V.Err(400, "invalid canonical ID");
        var alias = vault.Aliases.FirstOrDefault(x => x.Name == name && x.MountAccessor == accessor);
        if (alias != null && alias.CanonicalId != canonical) return V.Err(400, "alias already exists for requested entity");
        alias ??= vault.AddAlias(name, canonical, accessor, type);
        return V.Ok(new { id = alias.Id, canonical_id = alias.CanonicalId });
    }
});
app.MapMethods("/v1/identity/lookup/entity", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var (id, name, aliasId, aliasName, aliasAccessor) = (V.Str(b, "id"), V.Str(b, "name"), V.Str(b, "alias_id"), V.Str(b, "alias_name"), V.Str(b, "alias_mount_accessor"));
    if (new[] { id, name, aliasId, aliasName }.Count(x => !string.IsNullOrEmpty(x)) != 1) return V.Err(400, "one and only one of the lookup criteria must be supplied");
    if (!string.IsNullOrEmpty(aliasName) && string.IsNullOrEmpty(aliasAccessor)) return V.Err(400, "both 'alias_name' and 'alias_mount_accessor' needs to be set");
    lock (vault)
    {
        var alias = vault.Aliases.FirstOrDefault(x => x.Id == aliasId || (x.Name == aliasName && x.MountAccessor == aliasAccessor));
        var e = vault.Entities.Values.FirstOrDefault(x => x.Id == id || x.Name == name || x.Id == alias?.CanonicalId);
        return e == null ? Results.NoContent() : V.Ok(vault.EntityData(e));
    }
});

// approle
app.MapMethods("/v1/auth/approle/role/{role}", post, async (HttpContext c, string role) =>
{
    var b = await V.Body(c);
    lock (vault)
    {
        // Only policies, token_policies and token_ttl are read from the body. Other role settings
        // that Vault accepts, such as secret_id_ttl or token_max_ttl, are ignored.
        if (!vault.Roles.TryGetValue(role, out var r)) vault.Roles[role] = r = new Role(role, V.Id());
        if (b.ContainsKey("policies") || b.ContainsKey("token_policies")) r.Policies = V.List(b, b.ContainsKey("token_policies") ? "token_policies" : "policies");
        r.TokenTtl = V.Seconds(b["token_ttl"]) ?? r.TokenTtl;
    }
    return Results.NoContent();
});
app.MapGet("/v1/auth/approle/role/{role}/role-id", (string role) =>
{
    lock (vault) return vault.Roles.TryGetValue(role, out var r) ? V.Ok(new { role_id = r.RoleId }) : V.Err(404);
});
app.MapMethods("/v1/auth/approle/role/{role}/secret-id", ["GET", "POST", "PUT", "LIST"], (HttpContext c, string role) =>
{
    lock (vault)
    {
        if (!vault.Roles.TryGetValue(role, out var r)) return V.Err(400, $"role \"{role}\" does not exist");
        if (IsList(c)) return r.SecretIds.Count == 0 ? V.Err(404) : V.Ok(new { keys = r.SecretIds.Keys.ToArray() });
        if (c.Request.Method == "GET") return V.Err(405, "unsupported operation");
        var (secret, accessor) = (Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
        r.SecretIds[accessor] = secret;
        return V.Ok(new { secret_id = secret, secret_id_accessor = accessor, secret_id_ttl = 0, secret_id_num_uses = 0 });
    }
});
app.MapMethods("/v1/auth/approle/role/{role}/secret-id-accessor/destroy", post, async (HttpContext c, string role) =>
{
    var accessor = V.Str(await V.Body(c), "secret_id_accessor");
    lock (vault)
    {
        if (!vault.Roles.TryGetValue(role, out var r)) return V.Err(400, $"role \"{role}\" does not exist");
        return r.SecretIds.Remove(accessor) ? Results.NoContent() : V.Err(400, $"failed to find accessor entry for secret_id_accessor: \"{accessor}\"");
    }
});
app.MapMethods("/v1/auth/approle/login", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var (roleId, secretId) = (V.Str(b, "role_id"), V.Str(b, "secret_id"));
    Token t;
    lock (vault)
    {
        var r = vault.Roles.Values.FirstOrDefault(x => x.RoleId == roleId);
        if (r == null) return V.Err(400, "invalid role ID");
        if (!r.SecretIds.ContainsValue(secretId)) return V.Err(400, "invalid secret id");
        var alias = vault.Aliases.FirstOrDefault(x => x.Name == roleId && x.MountAccessor == vault.AppRoleAccessor);
        if (alias == null)
        {
            var e = vault.AddEntity("entity_" + V.Id()[..8]);
            alias = vault.AddAlias(roleId, e.Id, vault.AppRoleAccessor, "approle");
        }
        t = vault.NewToken("auth/approle/login", "approle", ["default", .. r.Policies], alias.CanonicalId, r.TokenTtl ?? VaultState.SystemTtl,
            true, new() { ["role_name"] = r.Name }, true);
    }
    return V.Ok(auth: vault.Auth(t));
});
app.MapGet("/v1/sys/auth", () =>
{
    var mounts = new Dictionary<string, object?>
    {
        ["approle/"] = V.Mount(vault.AppRoleAccessor, "approle"),
        ["token/"] = V.Mount(vault.TokenAccessor, "token")
    };
    return Results.Json(new Dictionary<string, object?>(mounts) { ["data"] = mounts, ["request_id"] = V.Id(), ["lease_id"] = "", ["renewable"] = false, ["lease_duration"] = 0, ["wrap_info"] = null, ["warnings"] = null, ["auth"] = null }, V.Json);
});

// KV v2 "deploy"
app.MapGet("/v1/deploy/data/{**path}", (string path) =>
{
    lock (vault)
    {
        // Only the newest write is kept for each path, so a version query parameter has no effect,
        // unlike Vault, which keeps and serves older versions.
        if (!vault.Kv.TryGetValue(path, out var s)) return V.Err(404);
        return V.Ok(new { data = s.Data, metadata = V.KvMeta(s) });
    }
});
app.MapMethods("/v1/deploy/data/{**path}", post, async (HttpContext c, string path) =>
{
    var b = await V.Body(c);
    if (b["data"] is not JsonObject data) return V.Err(400, "no data provided");
    lock (vault)
    {
        // Check-and-set options in the body are ignored, so the write always succeeds and raises
        // the version by one, where Vault rejects a write whose cas value does not match.
        var s = vault.Kv[path] = new Secret(data.DeepClone().AsObject(), (vault.Kv.TryGetValue(path, out var old) ? old.Version : 0) + 1, DateTimeOffset.UtcNow);
        return V.Ok(V.KvMeta(s));
    }
});

// PKI "pki"
app.MapMethods("/v1/pki/issue/{role}", post, async (HttpContext c, string role) => vault.Pki.Issue(role, await V.Body(c), null));
app.MapMethods("/v1/pki/sign/{role}", post, async (HttpContext c, string role) =>
{
    var b = await V.Body(c);
    CertificateRequest csr;
    try
    {
        csr = CertificateRequest.LoadSigningRequestPem(V.Str(b, "csr"), HashAlgorithmName.SHA256);
    }
    catch (Exception ex)
    {
        return V.Err(400, "certificate request could not be parsed: " + ex.Message);
    }
    return vault.Pki.Issue(role, b, csr.PublicKey);
});
app.MapGet("/v1/pki/cert/{serial}", (string serial) =>
{
    lock (vault) return vault.Pki.Find(serial) is { } cert
        ? V.Ok(new { certificate = cert.ExportCertificatePem(), revocation_time = 0, revocation_time_rfc3339 = "", issuer_id = vault.Pki.IssuerId })
        : V.Err(404);
});
app.MapMethods("/v1/pki/certs", list, (HttpContext c) =>
{
    if (!IsList(c)) return V.Err(405, "unsupported operation");
    lock (vault) return V.Ok(new { keys = vault.Pki.Certs.Keys.ToArray() });
});
app.MapGet("/v1/pki/ca/pem", () => Results.Text(vault.Pki.Ca.ExportCertificatePem(), "application/pem-certificate-chain"));
app.MapGet("/v1/pki/ca_chain", () => Results.Text(vault.Pki.Ca.ExportCertificatePem(), "application/pem-certificate-chain"));
app.MapMethods("/v1/pki/tidy", post, async (HttpContext c) =>
{
    var b = await V.Body(c);
    var limit = DateTimeOffset.UtcNow.AddSeconds(-(V.Seconds(b["safety_buffer"]) ?? 72 * 3600));
    // The removal is done before the 202 answer is sent, whereas Vault runs tidy in the background
    // and reports only that it started.
    if (V.Bool(b, "tidy_cert_store"))
        lock (vault)
            foreach (var (serial, cert) in vault.Pki.Certs.Where(x => x.Value != vault.Pki.Ca && x.Value.NotAfter.ToUniversalTime() < limit).ToArray())
                vault.Pki.Certs.Remove(serial);
    return Results.Json(new { request_id = V.Id(), data = (object?)null, warnings = new[] { "Tidy operation successfully started. Any information from the operation will be printed to Vault's server logs." } }, V.Json, statusCode: 202);
});
app.MapGet("/v1/sys/mounts/{mount}/tune", (string mount) =>
{
    if (mount != "pki") return V.Err(400, $"cannot fetch sysview for path \"{mount}/\"");
    var tune = new Dictionary<string, object?> { ["default_lease_ttl"] = vault.Pki.DefaultTtl, ["max_lease_ttl"] = vault.Pki.MaxTtl, ["force_no_cache"] = false, ["description"] = "" };
    return Results.Json(new Dictionary<string, object?>(tune) { ["data"] = tune, ["request_id"] = V.Id() }, V.Json);
});
app.MapMethods("/v1/sys/mounts/{mount}/tune", post, async (HttpContext c, string mount) =>
{
    if (mount != "pki") return V.Err(400, $"cannot tune \"{mount}/\"");
    var b = await V.Body(c);
    lock (vault)
    {
        if (V.Seconds(b["default_lease_ttl"]) is { } d) vault.Pki.DefaultTtl = d == 0 ? VaultState.SystemTtl : d;
        if (V.Seconds(b["max_lease_ttl"]) is { } m) vault.Pki.MaxTtl = m == 0 ? VaultState.SystemTtl : m;
    }
    return Results.NoContent();
});
app.MapFallback(() => V.Err(404));

app.Run();

class Token
{
    public string Id = "", Accessor = "", DisplayName = "", Path = "";
    public string[] Policies = [];
    public string? EntityId;
    public Dictionary<string, string>? Meta;
    public bool Renewable, Orphan;
    public int Ttl;
    public DateTimeOffset Created = DateTimeOffset.UtcNow;
    public DateTimeOffset? Expire;
}

class Entity(string id, string name)
{
    public string Id = id, Name = name;
    public Dictionary<string, string> Metadata = [];
    public string[] Policies = [];
    public DateTimeOffset Created = DateTimeOffset.UtcNow, Updated = DateTimeOffset.UtcNow;
}

record Alias(string Id, string Name, string CanonicalId, string MountAccessor, string MountType, DateTimeOffset Created);

class Role(string name, string roleId)
{
    public string Name = name, RoleId = roleId;
    public string[] Policies = [];
    public int? TokenTtl;
    public Dictionary<string, string> SecretIds = []; // accessor -> secret id
}

record Secret(JsonObject Data, int Version, DateTimeOffset Created);

class VaultState
{
    public const int SystemTtl = 768 * 3600;
    public readonly Dictionary<string, Token> Tokens = [];
    public readonly Dictionary<string, Entity> Entities = [];
    public readonly List<Alias> Aliases = [];
    public readonly Dictionary<string, Role> Roles = [];
    public readonly Dictionary<string, Secret> Kv = [];
    public readonly string AppRoleAccessor = "auth_approle_" + V.Id()[..8], TokenAccessor = "auth_token_" + V.Id()[..8];
    public readonly Pki Pki;

    public VaultState(string rootToken, string pkiRole, string caName)
    {
        Tokens[rootToken] = new Token { Id = rootToken, Accessor = V.Id(), DisplayName = "root", Path = "auth/token/root", Policies = ["root"], Orphan = true };
        Pki = new Pki(pkiRole, caName, this);
    }

    public Token? FindToken(string id)
    {
        lock (this) return Tokens.TryGetValue(id ?? "", out var t) && (t.Expire == null || t.Expire > DateTimeOffset.UtcNow) ? t : null;
    }

    public Token NewToken(string path, string name, string[] policies, string? entityId, int ttl, bool renewable, Dictionary<string, string>? meta, bool orphan)
    {
        var t = new Token { Id = "hvs." + V.Id(), Accessor = V.Id(), Path = path, DisplayName = name, Policies = policies, EntityId = entityId, Ttl = ttl, Renewable = renewable, Meta = meta, Orphan = orphan };
        t.Expire = ttl > 0 ? t.Created.AddSeconds(ttl) : null;
        lock (this) Tokens[t.Id] = t;
        return t;
    }

    public object Auth(Token t) => new
    {
        client_token = t.Id, accessor = t.Accessor, policies = t.Policies, token_policies = t.Policies, metadata = t.Meta,
        lease_duration = t.Ttl, renewable = t.Renewable, entity_id = t.EntityId ?? "", token_type = "service", orphan = t.Orphan, num_uses = 0
    };

    public object Lookup(Token t) => new
    {
        accessor = t.Accessor, creation_time = t.Created.ToUnixTimeSeconds(), creation_ttl = t.Ttl, display_name = t.DisplayName,
        entity_id = t.EntityId ?? "", expire_time = t.Expire?.Utc(), explicit_max_ttl = 0, id = t.Id, issue_time = t.Created.Utc(),
        meta = t.Meta, num_uses = 0, orphan = t.Orphan, path = t.Path, policies = t.Policies, renewable = t.Renewable,
        ttl = t.Expire is { } e ? Math.Max(0, (int)(e - DateTimeOffset.UtcNow).TotalSeconds) : 0, type = "service"
    };

    public Entity AddEntity(string name)
    {
        var e = new Entity(V.Id(), name);
        Entities[e.Id] = e;
        return e;
    }

    public Alias AddAlias(string name, string canonicalId, string accessor, string type)
    {
        var a = new Alias(V.Id(), name, canonicalId, accessor, type, DateTimeOffset.UtcNow);
        Aliases.Add(a);
        return a;
    }

    public string? MountType(string accessor) => accessor == AppRoleAccessor ? "approle" : accessor == TokenAccessor ? "token" : null;

    public object EntityData(Entity e) => new
    {
        id = e.Id, name = e.Name, metadata = e.Metadata, policies = e.Policies, disabled = false, namespace_id = "root",
        creation_time = e.Created.Utc(), last_update_time = e.Updated.Utc(), direct_group_ids = Array.Empty<string>(),
        group_ids = Array.Empty<string>(), inherited_group_ids = Array.Empty<string>(), merged_entity_ids = (object?)null,
        aliases = Aliases.Where(a => a.CanonicalId == e.Id).Select(a => new
        {
            id = a.Id, name = a.Name, canonical_id = a.CanonicalId, mount_accessor = a.MountAccessor, mount_type = a.MountType,
            mount_path = "auth/" + a.MountType + "/", metadata = (object?)null, creation_time = a.Created.Utc(), last_update_time = a.Created.Utc()
        }).ToArray()
    };
}
