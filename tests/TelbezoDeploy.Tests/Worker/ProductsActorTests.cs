using System.Globalization;
using Microsoft.Extensions.Logging.Abstractions;
using Proto;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker;
using Telbezo.Deploy.Worker.Actors;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Tests.Worker;

/// <summary>
/// The worker's parsers on the real output of the Deploy stand-in, installed in a product folder
/// whose registry lives in a .deploy-standin folder above it.
/// </summary>
public class ProductsActorTests : IDisposable
{
    private readonly string _base = Directory.CreateTempSubdirectory("workercore").FullName;
    private readonly string _product;
    private readonly string _deploy;

    public ProductsActorTests()
    {
        Directory.CreateDirectory(Path.Combine(_base, ".deploy-standin"));
        _product = Path.Combine(_base, "Sample-App-1.2.3");
        Directory.CreateDirectory(Path.Combine(_product, "Deploy"));
        _deploy = DeployConstants.GetDeployFileName(_product);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Deploy", "Deploy"), _deploy);
        File.WriteAllText(Path.Combine(_product, "appsettings.json"), "{ \"Urls\": \"http://localhost:5123\" // tdFreeport\n}");
    }

    public void Dispose() => Directory.Delete(_base, true);

    private async Task<string> Run(params string[] args)
    {
        var (success, info, error) = await new ExecuteStrategy(NullLogger.Instance).RunProcess(new RunProcessConfig(_deploy, args) { ReturnMessages = true });
        Assert.True(success, error);
        return info;
    }

    [Fact]
    public async Task AnalyseListResult_ReadsInstalledService()
    {
        await Run("--target Deploy");

        var result = ProductsActor.AnalyseListResult(await Run("--target List"));

        var product = Assert.Single(result.AsT0);
        Assert.Equal(("Sample-App", "1.2.3", ServiceState.Running, _product), (product.Name, product.Version, product.State, product.Path));
        Assert.Equal(["localhost:5123"], product.Endpoints);
    }

    [Fact]
    public async Task AnalyseListResult_CutOffList_IsError()
    {
        await Run("--target Deploy");
        var list = await Run("--target List");

        var result = ProductsActor.AnalyseListResult(list.Replace(DeployConstants.ListResultEnd, string.Empty));

        Assert.True(result.IsT1);
        Assert.StartsWith("Failed to analyse", result.AsT1.Text);
    }

    [Fact]
    public async Task GetProductInfoByPath_ParsesStatusOfStoppedService()
    {
        await Run("--target Deploy");
        await Run("--target stop");
        var system = new ActorSystem();
        var pid = system.Root.Spawn(Props.FromProducer(() => new ProductsActor(new ProductsActor.Config(), NullLogger<ProductsActor>.Instance)));

        var info = await system.Root.RequestAsync<ProductInfo>(pid, new GetProductInfoByPath(_product), TimeSpan.FromSeconds(30));

        Assert.Equal(("Sample-App", "1.2.3", ServiceState.Stopped), (info.Name, info.Version, info.State));
        await system.ShutdownAsync();
    }

    [Fact]
    public void AnalyseListResult_CpuAndMemoryWithDecimalPoint_OnGermanHost()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var result = ProductsActor.AnalyseListResult($"{DeployConstants.ListResultStart}\nService: Sample-App;1.2.3;Running;/opt/sample;;12.4;30.4\n{DeployConstants.ListResultEnd}");

            var product = Assert.Single(result.AsT0);
            Assert.Equal(("12%", "30MB"), (product.Info["cpu"], product.Info["memory"]));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task GetProductInfoByPath_MissingFolder_IsUnspecified()
    {
        var system = new ActorSystem();
        var pid = system.Root.Spawn(Props.FromProducer(() => new ProductsActor(new ProductsActor.Config(), NullLogger<ProductsActor>.Instance)));

        var info = await system.Root.RequestAsync<ProductInfo>(pid, new GetProductInfoByPath(Path.Combine(_base, "Gone-App-1.2.3")), TimeSpan.FromSeconds(10));

        Assert.Equal(("1.2.3", ServiceState.Unspecified), (info.Version, info.State));
        await system.ShutdownAsync();
    }

    [Fact]
    public async Task HostsEntries_FromListHostsEntriesLog()
    {
        var strategy = new DeployExecutionStrategy(NullLogger<DeployExecutionStrategy>.Instance) { WithSudo = false };
        await strategy.Execute(_product, "--target EnsureHostsEntry", "--ip 10.1.2.3", "--hostname app.local");
        await strategy.Execute(_product, "--target EnsureHostsEntry", "--ip 10.1.2.4", "--hostname app.local");

        var log = await strategy.Execute(_product, content => content, "--target ListHostsEntries");

        Assert.Equal(new Dictionary<string, string> { ["app.local"] = "10.1.2.4" }, HostsBuilder.GetEntries(log.AsT0, false));
    }
}
