// Stand-in for the Octostache package (VariableDictionary: Add and Evaluate of #{Name} placeholders).
using System.Text.RegularExpressions;

namespace Octostache;

public class VariableDictionary
{
    private const int MaxDepth = 32;
    private static readonly Regex Placeholder = new(@"#\{([^{}]+)\}", RegexOptions.Compiled);
    private readonly Dictionary<string, string> _variables = new(StringComparer.OrdinalIgnoreCase);

    public void Add(string name, string value) => _variables[name] = value;

    public string Evaluate(string text) => Evaluate(text, []);

    // 'resolving' holds the names on the current path; a name met again (a cycle) or a path deeper
    // than MaxDepth is left as its placeholder.
    private string Evaluate(string text, List<string> resolving)
    {
        if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
        return Placeholder.Replace(text, m =>
        {
            var name = m.Groups[1].Value.Trim();
            if (resolving.Count >= MaxDepth || resolving.Contains(name, StringComparer.OrdinalIgnoreCase)
                || !_variables.TryGetValue(name, out var value) || value == null)
                return m.Value;
            resolving.Add(name);
            var result = Evaluate(value, resolving);
            resolving.RemoveAt(resolving.Count - 1);
            return result;
        });
    }
}
