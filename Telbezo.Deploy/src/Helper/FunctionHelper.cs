using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// Finds function calls written as <c>name(parameter)</c> in configuration text, e.g.
/// <c>git_hash(repo src)</c> or <c>traefik_add_all_hosts_rule(PathPrefix(`/x`))</c>. Function names
/// are lower case with an underscore, so Traefik's own matchers such as Host(...) are not taken.
/// </summary>
public static partial class FunctionHelper
{
    [GeneratedRegex(@"(?<![\w.])(?<name>[a-z][a-z0-9]*_[a-z0-9_]*)\((?<parameter>(?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!)))\)")]
    private static partial Regex FunctionPattern();

    public static IEnumerable<(string name, string parameter, string fullText)> ExtractFunctions(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            yield break;
        }

        foreach (Match match in FunctionPattern().Matches(text))
        {
            yield return (match.Groups["name"].Value, match.Groups["parameter"].Value.Trim(), match.Value);
        }
    }
}
