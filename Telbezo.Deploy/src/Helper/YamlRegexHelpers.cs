using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// Reads Traefik docker-style labels, one per line, from a product's labels text, e.g.
/// <c>traefik.http.routers.api.rule=Host(`a`) &amp;&amp; PathPrefix(`/api`)</c>,
/// <c>traefik.http.middlewares.strip.stripprefix.prefixes=/api</c> or
/// <c>traefik.http.services.api.loadbalancer.server.url=http://localhost:5000</c>. A line may also be a
/// YAML list item (<c>- "..."</c>) or use ':' instead of '='.
/// </summary>
public static partial class YamlRegexHelpers
{
    [GeneratedRegex(@"^\s*(?:-\s*)?[""']?traefik\.(?<type>\w+)\.(?<kind>routers|middlewares|services)\.(?<name>[^.\s=:]+)\.(?<key>[^=:\s]+)\s*[=:]\s*(?<value>.*?)[""']?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)]
    private static partial Regex LabelPattern();

    [GeneratedRegex(@"\bHost(?:SNI)?\(\s*`(?<value>[^`]*)`")]
    private static partial Regex HostPattern();

    [GeneratedRegex(@"\bPathPrefix\(\s*`(?<value>[^`]*)`")]
    private static partial Regex PathPrefixPattern();

    private static IEnumerable<(string Type, string Kind, string Name, string Key, string Value)> ReadLabels(string labels)
    {
        if (string.IsNullOrEmpty(labels))
        {
            yield break;
        }

        foreach (Match m in LabelPattern().Matches(labels.Replace("\r", string.Empty)))
        {
            yield return (m.Groups["type"].Value.ToLowerInvariant(), m.Groups["kind"].Value.ToLowerInvariant(),
                m.Groups["name"].Value, m.Groups["key"].Value.ToLowerInvariant(), m.Groups["value"].Value.Trim());
        }
    }

    /// <summary>
    /// One entry per router rule label: the whole rule, the router type and the first Host (or
    /// HostSNI) and PathPrefix values in it (empty when absent).
    /// </summary>
    public static IEnumerable<(string Rule, string Type, string Host, string PathPrefix)> ExtractTraefikRuleFromLabels(string labels)
    {
        return ReadLabels(labels)
            .Where(x => x.Kind == "routers" && x.Key == "rule")
            .Select(x => (x.Value, x.Type, HostPattern().Match(x.Value).Groups["value"].Value,
                PathPrefixPattern().Match(x.Value).Groups["value"].Value));
    }

    /// <summary>
    /// One entry per middleware label; Middleware is the kind (e.g. "stripprefix") and Config holds
    /// the option of that line, e.g. "prefixes" -> "/api".
    /// </summary>
    public static IEnumerable<(string Name, string Type, string Middleware, Dictionary<string, string> Config)> ExtractTraefikMiddlewaresFromLabels(string labels)
    {
        foreach (var label in ReadLabels(labels).Where(x => x.Kind == "middlewares" && x.Key.Contains('.')))
        {
            var dot = label.Key.IndexOf('.');
            yield return (label.Name, label.Type, label.Key[..dot],
                new Dictionary<string, string> { { label.Key[(dot + 1)..], label.Value } });
        }
    }

    /// <summary>
    /// One entry per service server label (loadbalancer.server.url, or .address for tcp).
    /// </summary>
    public static IEnumerable<(string Name, string Type, string Url)> ExtractTraefikServiceFromLabels(string labels)
    {
        return ReadLabels(labels)
            .Where(x => x.Kind == "services" && x.Key is "loadbalancer.server.url" or "loadbalancer.server.address")
            .Select(x => (x.Name, x.Type, x.Value));
    }
}
