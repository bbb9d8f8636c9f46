/*
 * Fills a JSON configuration from variables in two passes. First, #{name} placeholders in the text
 * get JSON-escaped values; then each variable whose colon-separated key names an existing value is
 * written there through JsonEditor. "// tdFreeport" line comments become block comments in between
 * and are restored at the end, each followed by a newline.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Octostache;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Variables;

public class JsonTransformer
{
    private readonly ILogger _logger;

    public JsonTransformer(ILogger logger)
    {
        _logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
    }

    public string Transform(
        string json,
        IDictionary<string, string> variables)
    {
        if (string.IsNullOrEmpty(json))
        {
            return string.Empty;
        }

        var replacer = new Regex(@"\/\/\s*tdFreeport");
        json = replacer.Replace(json, "/* tdFreeport */");
        json = ReplaceVariables(json, variables);

        var keys = JsonEditor.FindReplaceable(json, variables).ToList();

        // Die bis hier aus dem Octostache-Schritt übriggebliebenen Reste; hier endlich
        // auflösen und den Wert als JSON-Literal wieder einsetzen.
        var variablesDictionary = VariableDictionaryHelper.Create(variables);

        foreach (var key in keys)
        {
            // Each key's own value is evaluated with Octostache, so #{...} expressions in it are
            // resolved before SerializeValue chooses between raw JSON and a quoted string.
            var value = variables[key];

            if (!string.IsNullOrEmpty(value))
            {
                _logger.LogDebug("Evaluating value of {key}", key);

                json = JsonEditor.ReplaceValue(json, key, variablesDictionary.Evaluate(value));
            }
            else
            {
                // A null or empty value becomes the JSON string "", since SerializeValue quotes
                // the empty text.
                json = JsonEditor.ReplaceValue(json, key, string.Empty);
            }
        }

        json =
            json.Replace("/* tdFreeport */", "// tdFreeport\n");

        return json;
    }

    private string ReplaceVariables(string json, IDictionary<string, string> variables)
    {
        // Each pass takes the first placeholder name found and replaces every exact "#{name}"
        // occurrence. A name seen a second time ends the loop, as does a parse error; either way
        // the text replaced so far is returned.
        var loopProtector = new List<string>();

        while (true)
        {
            string variableName;

            try
            {
                variableName =
                    VariableHelpers
                        .GetVariableNamesInText(json)
                        .FirstOrDefault() ??
                    string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(ReplaceVariables));
                break;
            }

            if (string.IsNullOrEmpty(variableName))
            {
                break;
            }

            if (loopProtector.Contains(variableName))
            {
                _logger.LogError("ReplaceVariables: loop detected: {name}", variableName);
                break;
            }

            loopProtector.Add(variableName);

            variables.TryGetValue(variableName, out string variableValue);

            // An unknown name gives an empty string. Values are escaped for use inside a JSON
            // string without adding quotes, so a"b becomes a\"b. UnsafeRelaxedJsonEscaping leaves
            // characters such as < and > and non-ASCII letters unescaped.
            var variableValueInJson = JsonEncodedText.Encode(variableValue ?? String.Empty, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value;

            _logger.LogDebug("found {name}, replacing", variableName);
            json = json.Replace($"#{{{variableName}}}", variableValueInJson);
        }

        return json;
    }
}
