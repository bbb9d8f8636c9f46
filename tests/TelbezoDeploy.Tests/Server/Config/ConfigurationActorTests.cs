/*
 * Checks, through one shared ConfigurationFixture, that the configuration actor answers each query
 * of DeployConfigurationManagerInActorSystem from the sample git configuration and merges the
 * Vault secrets into the variables. It also checks that TraefikRoutingBuilder turns a reported
 * endpoint into a route. All tests share one actor and one VaultStandIn, so any test that changes
 * the handler's state has to restore it.
 */
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Traefik;

namespace Telbezo.Deploy.Tests.Server;

public class ConfigurationActorTests : IClassFixture<ConfigurationFixture>
{
    private readonly ConfigurationFixture _f;

    public ConfigurationActorTests(ConfigurationFixture fixture)
    {
        _f = fixture;
    }

    [Fact]
    public async Task AnswersEachOperation_VariablesWithVaultSecrets()
    {
        var m = _f.Manager;
        // AsT0 throws when the answer is the error case, so each assertion also checks that the
        // call succeeded. GetClient for an unknown name is expected to give the second case
        // instead.
        Assert.Equal(["client1"], (await m.GetClientNames()).AsT0);
        Assert.Equal(["sample-x64", "webapp-x64", "traefik-x64", "Telbezo.Deploy.Worker-x64"], (await m.GetClient("client1")).AsT0.Products!);
        Assert.True((await m.GetClient("nobody")).IsT1);
        // The expected order differs from the client's product list above, so this also fixes the
        // order in which the actor returns product names.
        Assert.Equal(["sample-x64", "Telbezo.Deploy.Worker-x64", "traefik-x64", "webapp-x64"], (await m.GetProductNames()).AsT0);
        Assert.Equal("local", (await m.GetProduct("Telbezo.Deploy.Worker-x64")).AsT0.Source);
        Assert.Equal("1.0.0", (await m.GetProductsOfClient("client1")).AsT0["webapp-x64"]);

        // The #{DataDir} placeholder stays unresolved in the returned variables. ApiKey and
        // Environment come from the secret that VaultStandIn serves for client1, and Environment
        // shows that the Vault value wins over the git one.
        var variables = (await m.GetVariables("client1", "sample-x64")).AsT0;
        Assert.Equal("Data Source=#{DataDir}/sample.db", variables["ConnectionStrings:Default"]);
        Assert.Equal("s3cret", variables["ApiKey"]);
        Assert.Equal("vault", variables["Environment"]);
    }

    [Fact]
    public async Task GetVariables_VaultUnreachable_KeepsGitVariables()
    {
        // With Fail set, VaultStandIn throws HttpRequestException. The finally block resets it
        // because the fixture is shared with the other tests.
        _f.Vault.Fail = true;
        try
        {
            var variables = (await _f.Manager.GetVariables("client1", "sample-x64")).AsT0;
            Assert.Equal("sample", variables["Environment"]);
            Assert.False(variables.ContainsKey("ApiKey"));
        }
        finally
        {
            _f.Vault.Fail = false;
        }
    }

    [Fact]
    public async Task TraefikRoutingBuilder_BuildsRoutesFromLabels()
    {
        // A worker report for client1 with one running webapp endpoint. The builder reads the
        // product's configuration through the manager.
        var spi = new SetProductsInfoCommand { ClientName = "client1" };
        spi.Entries.Add(new ProductInfo { Name = "webapp-x64", Version = "1.0.0", State = ServiceState.Running, Endpoints = { "127.0.0.1:5080" } });

        var entries = (await new TraefikRoutingBuilder(_f.Manager).Build(spi)).AsT0;
        var yml = entries.ToYml();

        var entry = Assert.Single(entries);
        // The expected rule matches either the endpoint's IP or client1.localhost and limits the
        // route to /webapp. The YAML must hold the same prefix, the backend URL and a sticky
        // cookie name.
        Assert.Equal("(Host(`127.0.0.1`) || Host(`client1.localhost`)) && PathPrefix(`/webapp`)", entry.Rule);
        Assert.Contains("- /webapp", yml);
        Assert.Contains("url: http://127.0.0.1:5080", yml);
        Assert.Contains("name: sticky_webapp", yml);
    }
}
