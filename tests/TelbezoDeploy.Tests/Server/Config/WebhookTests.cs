/*
 * Runs end to end on the hosted server. A new client file is added to the configuration repository
 * and committed, then a POST to /webhook must answer 202 Accepted. After that, client3 has to
 * appear in the configuration within the polling window. WaitFor retries a condition every 200 ms
 * for up to 20 seconds.
 */
using System.Diagnostics;
using System.Text;
using Microsoft.Extensions.DependencyInjection;

namespace Telbezo.Deploy.Tests.Server;

public class WebhookTests : IClassFixture<ServerHostFixture>
{
    private readonly ServerHostFixture _f;

    public WebhookTests(ServerHostFixture fixture)
    {
        _f = fixture;
    }

    [Fact]
    public async Task Webhook_ReloadsConfigurationFromNewCommit()
    {
        var configuration = _f.Host.Services.GetRequiredService<IDeployConfigurationManager>();
        // Waits until the initial configuration has loaded, so that client3 showing up later comes
        // from the reload. The result of this wait is not asserted.
        await WaitFor(async () => (await configuration.GetClientNames()).TryPickT0(out var names, out _) && names.Contains("client1"));

        var repo = Path.Combine(_f.WorkDir, "config");
        await File.WriteAllTextAsync(Path.Combine(repo, "clients", "more.yml"), "clients:\n  - name: client3\n");
        ConfigurationFixture.Commit(repo);

        // The payload names the repository config, the same name as the folder committed to above.
        var response = await _f.Client.PostAsync("/webhook",
            new StringContent("{\"repository\":{\"name\":\"config\"},\"push\":{\"changes\":[{\"commits\":[{\"hash\":\"abc\"}]}]}}", Encoding.UTF8, "application/json"));

        Assert.Equal(System.Net.HttpStatusCode.Accepted, response.StatusCode);
        Assert.True(await WaitFor(async () => (await configuration.GetClientNames()).TryPickT0(out var names, out _) && names.Contains("client3")));
    }

    /// <summary>
    /// Returns false on timeout instead of throwing, leaving the assertion to the caller.
    /// </summary>
    private static async Task<bool> WaitFor(Func<Task<bool>> condition)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < TimeSpan.FromSeconds(20))
        {
            if (await condition())
                return true;
            await Task.Delay(200);
        }

        return false;
    }
}
