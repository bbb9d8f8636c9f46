using System.Diagnostics;
using Microsoft.Extensions.Logging.Abstractions;
using Telbezo.Deploy.Worker;

namespace Telbezo.Deploy.Tests.Worker;

public class ExecuteStrategyTests
{
    private readonly ExecuteStrategy _strategy = new(NullLogger.Instance);

    [Fact]
    public async Task RunProcess_Timeout_KillsProcess()
    {
        var watch = Stopwatch.StartNew();

        var (success, _, error) = await _strategy.RunProcess(new RunProcessConfig("sleep", "30") { CancelAfter = TimeSpan.FromMilliseconds(300) });

        Assert.False(success);
        Assert.StartsWith("Timeout", error);
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task RunProcess_ExitCode_FailsUnlessSkipped()
    {
        var failed = await _strategy.RunProcess(new RunProcessConfig("false"));
        var skipped = await _strategy.RunProcess(new RunProcessConfig("false") { SkipValidateExitCode = true });

        Assert.Equal((false, "Exit code 1"), (failed.success, failed.error));
        Assert.True(skipped.success);
    }

    [Theory]
    [InlineData("deploy.example", "https://deploy.example:443")]
    [InlineData("https://deploy.example:5001/", "https://deploy.example:5001")]
    public void ServerAddress_IsNormalised(string value, string expected)
    {
        Assert.Equal(expected, new ClientDeploySystemConfig { ServerAddress = value }.ServerAddress);
    }
}
