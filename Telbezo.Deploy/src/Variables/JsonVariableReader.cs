/*
 * Tests whether text is a JSON object, and flattens parsed JSON into key/value pairs whose keys
 * join path segments with ':', the same form JsonEditor's paths use.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Telbezo.Deploy.Variables;

public partial class JsonVariableReader
{
    [GeneratedRegex("^\\s*{")]
    private static partial Regex startLooksLikeJson();

    [GeneratedRegex("}\\s*$")]
    private static partial Regex endLooksLikeJson();

    public static bool IsJson(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // Text must start with '{' and end with '}', apart from whitespace, so arrays and scalars
        // count as not JSON even though they parse.
        if (!startLooksLikeJson().IsMatch(value) || !endLooksLikeJson().IsMatch(value))
        {
            return false;
        }

        try
        {
            var element = JToken.Parse(value);
            return element is not null;
        }
        catch
        {
            return false;
        }
    }

    public KeyValuePair<string, string>[] Read(string json)
    {
        var root = JToken.Parse(json);

        return
            Read(root)
                .ToArray();
    }

    private static IEnumerable<KeyValuePair<string, string>> Read(JToken token)
    {
        switch (token)
        {
            // A JValue's ToString gives strings without quotes, so {"a":{"b":"x"}} yields the pair
            // "a:b" and "x".
            case JValue:
                yield return new KeyValuePair<string, string>(
                    token.Path.Replace('.', ':'),
                    $"{token}");
                break;

            case JObject:
                foreach (var kv in
                         token
                             .Children()
                             .SelectMany(Read))
                {
                    yield return kv;
                }

                // A nested object also yields its whole indented JSON text, after its children's
                // pairs; the root, whose Path is empty, does not. Arrays match no case, so neither
                // they nor their elements produce pairs.
                if (!string.IsNullOrEmpty(token.Path))
                {
                    yield return new KeyValuePair<string, string>(
                        token.Path.Replace('.', ':'),
                        $"{token}");
                }

                break;

            case JProperty:
                foreach (var kv in
                         token
                             .Children()
                             .SelectMany(Read))
                {
                    yield return kv;
                }

                break;
        }
    }
}
