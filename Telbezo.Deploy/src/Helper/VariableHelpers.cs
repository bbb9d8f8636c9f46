using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// The <c>#{Name}</c> placeholders that VariableDictionary evaluates.
/// </summary>
public static partial class VariableHelpers
{
    [GeneratedRegex(@"#\{(?<name>[^{}]+)\}")]
    public static partial Regex VariablePattern();

    /// <summary>
    /// The name when the whole text (apart from surrounding whitespace) is one placeholder,
    /// otherwise null.
    /// </summary>
    public static string? GetVariableName(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        var match = VariablePattern().Match(text.Trim());
        return match.Success && match.Length == text.Trim().Length ? match.Groups["name"].Value : null;
    }

    /// <summary>
    /// The names of all placeholders in the text, in order of appearance, each once.
    /// </summary>
    public static IEnumerable<string> GetVariableNamesInText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return [];
        }

        return VariablePattern().Matches(text).Select(x => x.Groups["name"].Value).Distinct();
    }
}
