/*
 * Unit tests of shared helpers: artifact file names parsed and rebuilt, certificate alternative
 * names grouped by type, the Velopack feed JSON, the hash of an environment-variables command, and
 * RequestSave, which reports an actor request as a response or as an error tuple.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Proto;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Vpk;

namespace Telbezo.Deploy.Tests.Shared;

public class ArtifactNameTests
{
    /// <summary>
    /// Each row gives the expected product, target, version, label, detail, canary and extension,
    /// with an empty string for a part absent from the name. In the first row, for example, x64 is
    /// the target, Test is the canary, 6.242.0 is the version and exe is the extension.
    /// </summary>
    [Theory]
    [InlineData("avap-3d-install-x64-Test-6.242.0.exe", "avap-3d-install", "x64", "6.242.0", "", "", "Test", "exe")]
    [InlineData("telbezo-deploy-worker-linux-x64-1.2.3.nupkg", "telbezo-deploy-worker", "linux-x64", "1.2.3", "", "", "", "nupkg")]
    [InlineData("avap-3d-install-x64-Test-6.242.0b", "avap-3d-install", "x64", "6.242.0", "", "b", "Test", "")]
    [InlineData("traefik-win-x64", "traefik", "win-x64", "", "", "", "", "")]
    public void ParseAndBuildAreInverse(string name, string product, string target, string version, string label, string detail, string canary, string ext)
    {
        var parts = name.ParseArtifactName();

        Assert.Equal((product, target, version, label, detail, canary, ext), parts);
        // Item3, Item4, Item5 and Item7 are the unnamed tuple fields for version, label, detail
        // and extension; rebuilding them must give back exactly the input name.
        Assert.Equal(name, RegexHelpers.GetName(parts.productName, parts.target, parts.Item3, parts.Item4, parts.Item5, parts.canary, parts.Item7));
        // ParseDirectory uses the parent folder name as the label and returns no extension, so
        // client1 shows up where the file name had an empty label.
        Assert.Equal((product, target, version, "client1", detail, canary), RegexHelpers.ParseDirectory(new DirectoryInfo(Path.Combine(Path.GetTempPath(), "client1", name))));
    }

    [Fact]
    public void MalformedNameGivesEmptyParts()
    {
        // A name that does not fit the pattern gives seven empty strings, not null and not an
        // exception.
        Assert.Equal(("", "", "", "", "", "", ""), "setup.exe".ParseArtifactName());
    }
}

public class SharedBehaviourTests
{
    [Fact]
    public void SubjectAlternativeNamesAreGroupedAndSorted()
    {
        using var key = ECDsa.Create();
        var request = new CertificateRequest("CN=client1", key, HashAlgorithmName.SHA256);
        var sans = new SubjectAlternativeNameBuilder();
        sans.AddDnsName("b.example");
        sans.AddDnsName("a.example");
        sans.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(sans.Build());
        using var cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));

        var list = cert.GetSubjectAlternativeNamesList();

        // The DNS names come back sorted, although they were added as b and then a.
        Assert.Equal(["a.example", "b.example"], list[AlternativeNameTypes.DNSName]);
        Assert.Equal(["127.0.0.1"], list[AlternativeNameTypes.IPAddress]);
        // GetCertInfos takes the name from the subject CN and joins each group of names with
        // commas.
        var (_, name, dns, ips, _, _, _) = new CertHelper(null).GetCertInfos(cert);
        Assert.Equal(("client1", "a.example,b.example", "127.0.0.1"), (name, dns, ips));
    }

    [Fact]
    public void VelopackFeedSurvivesRoundTrip()
    {
        const string json = """
            {"Assets":[{"PackageId":"App","Version":"1.2.3","Type":"Full","FileName":"App-1.2.3-full.nupkg",
              "SHA1":"AB","SHA256":"CD","Size":42,"NotesMarkdown":"# n","NotesHTML":"<h1>n</h1>"}]}
            """;

        var feed = VelopackAssetFeed.FromJson(json);

        Assert.Equal("1.2.3", feed.Assets.Single().Version);
        // DeepEquals compares structure, so property order and whitespace in the output do not
        // matter, but every field, including both notes, must survive the round trip.
        Assert.True(JsonNode.DeepEquals(JsonNode.Parse(json), JsonNode.Parse(feed.ToJson())));
    }

    [Fact]
    public void EnvsHashIgnoresEntryOrder()
    {
        var a = new SetEnvsCommand("c", [new("A", "1"), new("B", "2")]);
        var b = new SetEnvsCommand("c", [new("B", "2"), new("A", "1")]);
        var c = new SetEnvsCommand("c", [new("A", "1"), new("B", "3")]);

        Assert.Equal(a.GetHash(), b.GetHash());
        // The order of the entries must not change the hash, but a changed value must.
        Assert.NotEqual(a.GetHash(), c.GetHash());
    }

    [Fact]
    public async Task RequestSaveReturnsResponseOrTimeoutError()
    {
        await using var system = new ActorSystem();
        var echo = system.Root.Spawn(Props.FromFunc(ctx =>
        {
            if (ctx.Message is string s) ctx.Respond("echo " + s);
            return Task.CompletedTask;
        }));
        // This actor never responds, so the request can end only through its 100 ms timeout.
        var silent = system.Root.Spawn(Props.FromFunc(_ => Task.CompletedTask));

        var ok = await system.Root.RequestSave<string>(echo, "hi", TimeSpan.FromSeconds(5));
        var (response, isError, msg) = await system.Root.RequestSave<object>(silent, "hi", TimeSpan.FromMilliseconds(100));

        Assert.Equal(("echo hi", false), (ok.Response, ok.IsError));
        Assert.True(isError);
        Assert.Null(response);
        // A timeout is reported as IsError with a null response and a non-empty message, without
        // throwing.
        Assert.False(string.IsNullOrEmpty(msg));
    }
}
