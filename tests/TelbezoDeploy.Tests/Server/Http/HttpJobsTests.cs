/*
 * Drives the server's HTTP endpoints through the shared fixture's in-memory test client. It covers
 * certificate downloads, resolving a Vault token to its client name, exchanging a
 * certificate-signed JWT for a token, and downloading an artifact by download token. Tokens and
 * certificates come from an identity manager resolved from the host's services, so every test
 * relies on the fixture having started VaultStub and the host first. Each test checks an accepted
 * case together with a refused one: an unknown token, a JWT signed by a foreign key, or a download
 * token used by another client.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Telbezo.Deploy.Artifacts;

namespace Telbezo.Deploy.Tests.Server;

public class HttpJobsTests : IClassFixture<ServerHostFixture>
{
    private readonly ServerHostFixture _f;

    public HttpJobsTests(ServerHostFixture fixture)
    {
        _f = fixture;
    }

    /// <summary>
    /// The container holds a factory, not the manager itself, so each call creates a new manager
    /// that the caller disposes with using.
    /// </summary>
    private IDeployIdentityManager Identity() => _f.Host.Services.GetRequiredService<Func<IDeployIdentityManager>>()();

    private async Task<string> NewToken(string clientName)
    {
        using var identity = Identity();
        // AsT0 takes the success case of the result union and throws on the other case, so a
        // failed token request fails the test here.
        return (await identity.GetNewToken(clientName)).AsT0;
    }

    private Task<HttpResponseMessage> Get(string url, string? bearer)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        // A null bearer sends no Authorization header at all, rather than an empty one.
        if (bearer != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
        return _f.Client.SendAsync(request);
    }

    /// <summary>
    /// Builds a JWT whose only claim is the name, signed with the given credentials and valid for
    /// one minute, so only the signing key differs between the accepted and the refused request.
    /// </summary>
    private static string Jwt(string name, SigningCredentials credentials)
    {
        var handler = new JwtSecurityTokenHandler();
        return handler.WriteToken(handler.CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity([new Claim(ClaimTypes.Name, name)], "telbezo"),
            SigningCredentials = credentials,
            Expires = DateTime.UtcNow.AddMinutes(1),
        }));
    }

    [Fact]
    public async Task Certs_ServeVaultCaAndEmbeddedRoot()
    {
        var vaultCa = await new HttpClient().GetStringAsync(_f.VaultUrl + "/v1/pki/ca/pem");
        // The server's /certs/ca must return the same text as the Vault PKI CA endpoint.
        Assert.Equal(vaultCa, await _f.Client.GetStringAsync("/certs/ca"));

        using var root = X509Certificate2.CreateFromPem(await _f.Client.GetStringAsync("/certs/root"));
        // Single throws unless there is exactly one basic-constraints extension, and that
        // extension must mark the root as a CA.
        Assert.True(root.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
    }

    [Fact]
    public async Task Clients_NamesClientOfVaultToken_RejectsUnknownToken()
    {
        var response = await Get("/clients", await NewToken("client1"));
        Assert.Equal("client1", await response.Content.ReadAsStringAsync());

        // A token Vault never issued must get 401 rather than an empty name.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get("/clients", "hvs.unknown")).StatusCode);
    }

    [Fact]
    public async Task Token_IssuedForJwtOfVaultCertificate_NotForForeignKey()
    {
        X509Certificate2 cert;
        using (var identity = Identity())
        {
            // The certificate is issued through Vault for client1 and stays in use after its
            // manager is disposed.
            cert = (await identity.CreateCertificate("client1")).AsT0;
        }

        var response = await Get("/token", Jwt("client1", new X509SigningCredentials(cert)));
        var token = await response.Content.ReadAsStringAsync();
        // The token from /token is passed back to /clients, so it must be a Vault token that
        // resolves to client1.
        Assert.Equal("client1", await (await Get("/clients", token)).Content.ReadAsStringAsync());

        using var foreignKey = RSA.Create(2048);
        var foreign = new CertificateRequest("CN=client1", foreignKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-1), DateTimeOffset.UtcNow.AddDays(1));
        // Same subject and same name claim, but a self-signed key Vault never issued, so /token
        // must answer 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get("/token", Jwt("client1", new X509SigningCredentials(foreign)))).StatusCode);
    }

    [Fact]
    public async Task Artifacts_DownloadOnlyForClientOfToken()
    {
        var local = _f.Host.Services.GetRequiredService<LocalArtifactsRepository>();
        await local.Set("product1.1.0.0.nupkg", "payload"u8.ToArray());
        // The download token ties client1 to this one stored artifact name.
        var downloadToken = _f.Host.Services.GetRequiredService<ArtifactsDownloadTokenRepository>().AddToken("client1", "product1.1.0.0.nupkg");

        var response = await Get("/artifacts?downloadToken=" + downloadToken, await NewToken("client1"));
        Assert.Equal("payload", await response.Content.ReadAsStringAsync());

        var otherToken = await NewToken("client2");
        // client2 gets 404, not 401: its Vault token is valid, but the download token belongs to
        // client1.
        Assert.Equal(HttpStatusCode.NotFound, (await Get("/artifacts?downloadToken=" + downloadToken, otherToken)).StatusCode);
    }
}
