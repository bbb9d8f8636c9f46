/*
 * Exercises the variable handling without git or actors. JsonTransformer and JsonEditor work on
 * raw JSON text, and GitRepositoryConfigurationManager is fed from in-memory YAML through
 * YamlProvider. Probe exposes the manager's parsed variables so the tests can check how each
 * variable file's name and content were combined.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.GitRepositoryConfigurations;
using Telbezo.Deploy.Variables;

namespace Telbezo.Deploy.Tests.Server;

public class VariablesTests
{
    [Fact]
    public void JsonTransformer_ReplacesPlaceholdersAndPathsKeepsFreeportMarker()
    {
        // The input has a line comment after the Urls value, which the test expects to find
        // unchanged in the output text.
        var json = "{\n  \"Urls\": \"http://127.0.0.1:5000\", // tdFreeport\n  \"Db\": \"#{ConnectionString}\",\n  \"Logging\": {},\n  \"Name\": \"x\"\n}";
        // ConnectionString itself refers to DataDir, so Db is expected to resolve in two steps:
        // #{ConnectionString}, then Data Source=#{DataDir}/a.db, then Data Source=/data/a.db.
        // Logging holds JSON text and is expected to replace the empty object as a nested object.
        // Name is replaced as a whole value, giving /data.
        var variables = new Dictionary<string, string>
        {
            ["ConnectionString"] = "Data Source=#{DataDir}/a.db",
            ["DataDir"] = "/data",
            ["Logging"] = "{ \"LogLevel\": { \"Default\": \"Warning\" } }",
            ["Name"] = "#{DataDir}",
        };

        var result = new JsonTransformer(null!).Transform(json, variables);

        Assert.Contains("\"http://127.0.0.1:5000\", // tdFreeport\n", result);
        var o = JObject.Parse(result);
        Assert.Equal("Data Source=/data/a.db", (string?)o["Db"]);
        Assert.Equal("Warning", (string?)o["Logging"]!["LogLevel"]!["Default"]);
        Assert.Equal("/data", (string?)o["Name"]);
    }

    [Fact]
    public void JsonEditor_PathsAfterNestedArrays_ValuesThatAreNoJsonNumbersQuoted()
    {
        var json = "{ \"x\": { \"a\": [[1], [2]], \"b\": 5 }, \"n\": 0, \"z\": 0 }";

        // Paths use colons, and x:b has to be found after the nested arrays inside x. A value that
        // reads as a JSON number is written bare, so 6 becomes a number. 1,000 and 01234 stay
        // quoted strings, because a comma and a leading zero are not valid in JSON numbers.
        json = JsonEditor.ReplaceValue(json, "x:b", "6");
        json = JsonEditor.ReplaceValue(json, "n", "1,000");
        json = JsonEditor.ReplaceValue(json, "z", "01234");

        var o = JObject.Parse(json);
        Assert.Equal(6, (int?)o["x"]!["b"]);
        Assert.Equal("1,000", (string?)o["n"]);
        Assert.Equal("01234", (string?)o["z"]);
    }

    [Fact]
    public async Task ReadConfiguration_FilesWithoutContentGiveNoEntries()
    {
        // A blank file and a file holding only a YAML comment are expected to give empty lists
        // rather than errors.
        var provider = new YamlProvider([("clients.yml", "\n")], [("products.yml", "# none\n")], [("x64.yml", "\n")]);
        var manager = new Probe(provider);

        Assert.Empty((await manager.GetClientNames()).AsT0);
        Assert.Empty((await manager.GetProductNames()).AsT0);
        Assert.Empty(manager.Variables);
    }

    [Fact]
    public async Task ReadVariables_FileNameFillsEmptyFields()
    {
        // Expected results by file name: from client1+sample.yml, A gets client1 and sample, while
        // B keeps the product webapp set in its YAML. From dev+client1__old.yml, C gets Client
        // client1 and Group dev, and the __old suffix does not appear in the client.
        // webapp-x64-Beta.yml gives D the Product, Target x64 and Canary Beta. x64.yml gives E
        // only Target x64 and an empty Product.
        var provider = new YamlProvider(
            [("clients.yml", "clients:\n  - name: client1\n    variablesGroup: dev\n")],
            [("products.yml", "products:\n  - name: sample-x64\n  - name: webapp-x64-Beta\n")],
            [
                ("client1+sample.yml", "variables:\n  - name: A\n  - name: B\n    product: webapp\n"),
                ("dev+client1__old.yml", "variables:\n  - name: C\n"),
                ("webapp-x64-Beta.yml", "variables:\n  - name: D\n"),
                ("x64.yml", "variables:\n  - name: E\n"),
            ]);
        var manager = new Probe(provider);
        // The result is discarded. It is awaited only so that the manager has answered a query
        // before its variables are inspected.
        await manager.GetClientNames();
        var v = manager.Variables.ToDictionary(x => x.Name);

        Assert.Equal(("client1", "sample"), (v["A"].Client, v["A"].Product));
        Assert.Equal(("client1", "webapp"), (v["B"].Client, v["B"].Product));
        Assert.Equal(("client1", "dev"), (v["C"].Client, v["C"].Group));
        Assert.Equal(("webapp-x64-Beta", "x64", "Beta"), (v["D"].Product, v["D"].Target, v["D"].Canary));
        Assert.Equal(("", "x64"), (v["E"].Product, v["E"].Target));
    }

    /// <summary>
    /// Derives from the manager only to read the inherited _variables field.
    /// </summary>
    private class Probe(IConfigurationYamlProvider provider)
        : GitRepositoryConfigurationManager(provider, NullLogger<GitRepositoryConfigurationManager>.Instance)
    {
        public Variable[] Variables => _variables;
    }

    /// <summary>
    /// Serves fixed name and YAML pairs. Subscribing to ConfigurationChanged does nothing and
    /// Rebuild completes at once, so the data never changes after the first read.
    /// </summary>
    private class YamlProvider((string Name, string Yaml)[] clients, (string Name, string Yaml)[] products, (string Name, string Yaml)[] variables)
        : IConfigurationYamlProvider
    {
        public Task<(string Name, string Yaml)[]> GetProductsYaml() => Task.FromResult(products);
        public Task<(string Name, string Yaml)[]> GetClientsYaml() => Task.FromResult(clients);
        public Task<(string Name, string Yaml)[]> GetVariablesYaml() => Task.FromResult(variables);
        public event EventHandler? ConfigurationChanged { add { } remove { } }
        public Task Rebuild() => Task.CompletedTask;
    }
}
