using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Options;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Proto;
using Proto.Remote;
using Proto.Remote.GrpcNet;
using Telbezo.Deploy.App;
using Telbezo.Deploy.App.Services;
using Telbezo.Deploy.Artifacts;
using Telbezo.Deploy.Authentication;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Remote;
using Telbezo.Deploy.S3;
using Telbezo.Deploy.Vault;

namespace Telbezo.Deploy;

public class Startup
{
    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    public void ConfigureServices(IServiceCollection services)
    {
        // Binds the Deploy, Vault and S3 sections; an absent section leaves default values.
        services.Configure<DeployConfiguration>(Configuration.GetSection("Deploy"));
        services.Configure<VaultConfiguration>(Configuration.GetSection("Vault"));
        services.Configure<S3Config>(Configuration.GetSection("S3"));

        services.AddControllers();

        // Authentication: "VaultBearer" takes a vault token naming a client; the JWT scheme takes
        // a token the worker signed with the client certificate the vault PKI issued to it.
        services.AddSingleton<VaultTokensPrincipalProvider>();
        // No default scheme is set, so each policy below names the scheme it authenticates with.
        services.AddAuthentication()
            .AddScheme<VaultAuthenticationOptions, VaultBearerAuthenticationHandler>(VaultBearerAuthenticationHandler.AuthenticationScheme, _ => { })
            .AddJwtBearer();
        // Issuer and audience are not checked, and lifetime checking keeps its default; a token is
        // accepted by its signature against the claimed client's certificate keys.
        services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
            .Configure<Func<IDeployIdentityManager>>((o, factory) => o.TokenValidationParameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                IssuerSigningKeyResolver = (token, _, _, _) => GetClientSigningKeys(factory, token),
            });
        services.AddAuthorization(o =>
        {
            o.AddPolicy("token-policy", p => p.AddAuthenticationSchemes(VaultBearerAuthenticationHandler.AuthenticationScheme).RequireAuthenticatedUser());
            o.AddPolicy("jwt-policy", p => p.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser());
        });

        // Vault: every identity manager gets fresh clients and is disposed by its user.
        services.AddSingleton<VaultCertificatesCache>();
        services.AddTransient(sp => new VaultConfigurationManager(CreateVaultClient(sp), sp.GetRequiredService<ILogger<VaultConfigurationManager>>()));
        // Each call yields a new manager with its own vault client, and the caller disposes it.
        services.AddSingleton<Func<IDeployIdentityManager>>(sp => () => new VaultIdentityManager(
            sp.GetRequiredService<VaultConfigurationManager>(),
            sp.GetRequiredService<VaultCertificatesCache>(),
            sp.GetRequiredService<IDeployConfigurationManager>(),
            CreateVaultClient(sp),
            sp.GetRequiredService<ILogger<VaultIdentityManager>>()));
        services.AddScoped(sp => new ConfigurationOfVaultService(CreateVaultClient(sp)));

        // The actor system, with Proto.Remote served by this host's gRPC endpoint.
        services.AddSingleton(new ActorSystem(ActorSystemConfig.Setup()));
        services.AddSingleton(RemoteConfig.BindToLocalhost().WithProtoMessages(DeployReflection.Descriptor));
        services.AddSingleton<EndpointManager>();
        services.AddSingleton<HostedGrpcNetRemote>();
        services.AddSingleton<IRemote>(sp => sp.GetRequiredService<HostedGrpcNetRemote>());
        services.AddSingleton<RemotingGrpcService>();
        // The interceptor runs for every gRPC service in this host and needs a Name claim on the
        // caller.
        services.AddGrpc(o => o.Interceptors.Add<AuthenticationInterceptor>());
        services.AddSingleton(sp => new Intercom(sp.GetRequiredService<ActorSystem>()));
        services.AddSingleton<IDeployConfigurationManager, DeployConfigurationManagerInActorSystem>();
        services.AddHostedService<DeployService>();

        // Artifacts
        services.AddSingleton<WellknownArtifactsRepository>();
        services.AddSingleton<IArtifactsRepositoryProvider>(sp => new ArtifactsRepositoryProvider(
            DeployNugetSource.ToPackageSources(sp.GetRequiredService<IOptions<DeployConfiguration>>().Value.NugetSources),
            sp.GetRequiredService<WellknownArtifactsRepository>(),
            sp.GetRequiredService<ILogger<ArtifactsRepositoryProvider>>()));
        services.AddSingleton(sp => new LocalArtifactsRepository(
            sp.GetRequiredService<IOptions<DeployConfiguration>>().Value.PackagePath,
            sp.GetRequiredService<ILogger<LocalArtifactsRepository>>()));
        services.AddSingleton<ArtifactsDownloadTokenRepository>();

        // UI
        services.AddRazorComponents().AddInteractiveServerComponents();
        services.AddFluentUIComponents();
    }

    public void Configure(IApplicationBuilder app)
    {
        // The server runs from its build output, so the static web assets (FluentUI's _content,
        // blazor.web.js) are mapped in every environment, not only in Development.
        Microsoft.AspNetCore.Hosting.StaticWebAssets.StaticWebAssetsLoader.UseStaticWebAssets(
            app.ApplicationServices.GetRequiredService<IWebHostEnvironment>(), Configuration);
        app.ApplicationServices.GetRequiredService<HostedGrpcNetRemote>().ServerAddressesFeature =
            app.ServerFeatures.Get<IServerAddressesFeature>();

        // Authentication and authorization sit between routing and endpoints so the endpoint's
        // policy is known when they run.
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseAntiforgery();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapGrpcService<RemotingGrpcService>().RequireAuthorization("token-policy");
            endpoints.MapStaticAssets();
            endpoints.MapRazorComponents<Telbezo.Deploy.App.Components.App>().AddInteractiveServerRenderMode();
        });
    }

    private static HttpClient CreateVaultClient(IServiceProvider sp)
    {
        var vault = sp.GetRequiredService<IOptions<VaultConfiguration>>().Value;
        // Ensures exactly one trailing slash so relative paths stay under the base path; a Url
        // with or without a trailing slash gives the same base address.
        var client = new HttpClient { BaseAddress = new Uri(vault.Url.TrimEnd('/') + "/") };
        client.DefaultRequestHeaders.Add("X-Vault-Token", vault.Token);
        return client;
    }

    /// <summary>
    /// The keys of the client's vault-issued certificates whose alternative names still match the
    /// client's configuration; the client is the (unvalidated) name claim of the token.
    /// </summary>
    private static IEnumerable<SecurityKey> GetClientSigningKeys(Func<IDeployIdentityManager> factory, string token)
    {
        // The token is read unvalidated. The claim only selects whose keys to try, and the
        // signature check that follows decides.
        var clientName = new JsonWebToken(token).Claims
            .FirstOrDefault(x => x.Type is JwtRegisteredClaimNames.UniqueName or ClaimTypes.Name)?.Value;
        if (string.IsNullOrEmpty(clientName))
        {
            return [];
        }

        using var identityManager = factory();
        // Blocks on the async call because the key resolver is synchronous.
        var certs = identityManager.GetCertificates(clientName).GetAwaiter().GetResult();
        if (certs.IsT1)
        {
            return [];
        }

        // ToArray runs the vault checks now, before the using disposes the identity manager; a
        // lazy query would run after it.
        return certs.AsT0
            .Where(cert => identityManager.HasValidAlternativeNames(cert).GetAwaiter().GetResult().Match(valid => valid, _ => false))
            .Select(cert => cert.GetECDsaPublicKey() is { } ecdsa ? new ECDsaSecurityKey(ecdsa) : (SecurityKey)new X509SecurityKey(cert))
            .ToArray();
    }
}
