/*
 * Replaces one value in a JSON text, addressed by a colon-separated path, by splicing the text, so
 * the rest of the document keeps its formatting and comments. WalkJson streams tokens with
 * Newtonsoft's JsonTextReader and tracks the current path as property names and array indices. It
 * calls a visitor for each container start and scalar, and the visitor can stop the walk.
 * ReplaceValueRaw stops at the first matching path and maps the reader's line and column back to a
 * string index to cut out the old value. FindReplaceable walks everything to report which keys
 * exist.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telbezo.Deploy.Variables;

public static class JsonEditor
{
    /// <summary>
    /// Path "a:b:0" addresses json["a"]["b"][0]; SerializeValue first turns the plain-text value
    /// into a JSON literal.
    /// </summary>
    public static string ReplaceValue(string json, string path, string newValue)
    {
        var target = path.Split(':');

        var newJsonValue = SerializeValue(newValue);

        return ReplaceValueRaw(json, target, newJsonValue);
    }

    /// <summary>
    /// Ersetzt den Wert an <paramref name="path"/> durch den als rohes JSON-
    /// Literal in <paramref name="newJsonValue"/> übergebenen Wert, ohne ihn zu
    /// interpretieren oder zu serialisieren. Ist der Zielwert ein Objekt oder Array,
    /// wird dessen gesamter Bereich ersetzt.
    /// </summary>
    public static string ReplaceValueRaw(string json, string[] path, string newJsonValue)
    {
        string result = null;

        // Returning true ends the walk, so only the first matching token is replaced; the reader
        // still stands on that token, and the Replace methods read its position from it.
        WalkJson(json, (currentPath, tokenType, reader) =>
        {
            if (!PathMatches(currentPath, path))
            {
                return false;
            }

            result = tokenType is JsonToken.StartObject or JsonToken.StartArray
                ? ReplaceObjectOrArrayAtPosition(json, reader, newJsonValue)
                : ReplaceAtPosition(json, reader, newJsonValue);

            return true;
        });

        return result ?? json;
    }

    /// <summary>
    /// Returns the variable keys whose colon paths name an existing value or container, ignoring
    /// case: keys "Db:Host" and "Missing" against {"db":{"host":"x"}} give only "Db:Host".
    /// </summary>
    public static IEnumerable<string> FindReplaceable(
        string json,
        IDictionary<string, string> variables)
    {
        var targets = variables.Keys
            .Select(k => (Key: k, Path: k.Split(':')))
            .ToList();

        var found = new HashSet<string>();

        // The visitor always returns false, so the whole document is walked and each visited path
        // is checked against each key.
        WalkJson(json, (currentPath, _, _) =>
        {
            foreach (var (key, target) in targets)
            {
                if (PathMatches(currentPath, target))
                {
                    found.Add(key);
                }
            }

            return false;
        });

        // Reihenfolge des Aufrufers beibehalten.
        return variables.Keys.Where(k => found.Contains(k));
    }

    // Erhält den bestehenden Rückgabevertrag: aus dem als "Wert" übergebenen Klartext wird
    // wieder ein JSON-Literal erzeugt. Ein bereits JSON-formatierter Wert (Objekt, Array oder
    // Skalar, den JToken.Parse akzeptiert) wird dagegen unverändert übernommen.
    private static string SerializeValue(string newValue)
    {
        if (newValue is null)
        {
            return "null";
        }

        var trimmed = newValue.Trim();

        // Text starting with '{' or '[' that parses is kept raw but trimmed; "[1,2" fails the
        // parse and ends up quoted as a string.
        if (trimmed.Length > 0
            && (trimmed[0] is '{' or '[')
            && TryParseToken(trimmed))
        {
            return trimmed;
        }

        // Keywords are recognised only in lower case, so "True" is written as the string "True".
        if (trimmed is "null" or "true" or "false")
        {
            return trimmed;
        }

        // Zusätzlich als Zahl erhalten, wenn der Wert in Wirklichkeit eine Zahl ist.
        if (Regex.IsMatch(trimmed, @"^-?(0|[1-9]\d*)(\.\d+)?([eE][+-]?\d+)?$"))
        {
            // The pattern follows the JSON number grammar, so "-1.5e3" stays a number, while
            // "007", "+1" or ".5" fail it and are quoted.
            return trimmed;
        }

        // The fallback serializes the untrimmed input, so " hi " keeps its spaces inside the
        // quotes, whereas numbers and keywords above were trimmed.
        return JsonConvert.SerializeObject(newValue);
    }

    private static bool TryParseToken(string json)
    {
        try
        {
            JToken.Parse(json);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static void WalkJson(string json, Func<List<string>, JsonToken, JsonTextReader, bool> visitor)
    {
        // SupportMultipleContent lets reading continue past the first top-level value.
        // DateParseHandling.None keeps date-like strings as String tokens, which the scalar case
        // handles; a Date token would not be visited.
        using var reader = new JsonTextReader(new StringReader(json))
        {
            SupportMultipleContent = true,
            DateParseHandling = DateParseHandling.None
        };

        // stack holds the segments of the enclosing containers and currentProperty the name
        // waiting for its value. arrayIndex is the next element's index in the current array, or
        // -1 inside an object. containerIndexStack keeps each parent's arrayIndex for restoring
        // when a container ends.
        var stack = new List<string>();
        string currentProperty = null;
        var arrayIndex = -1;
        var containerIndexStack = new Stack<int>();

        while (reader.Read())
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                case JsonToken.StartArray:
                    {
                        // The path is built before descending, so a container is visited under the
                        // path its property or index gives it.
                        var currentPath = BuildCurrentPath(stack, currentProperty, arrayIndex);

                        if (visitor(currentPath, reader.TokenType, reader))
                        {
                            return;
                        }

                        if (reader.TokenType == JsonToken.StartObject)
                        {
                            // An object pushes its property name, or its index when it is an array
                            // element; the root object pushes nothing.
                            if (currentProperty != null)
                            {
                                stack.Add(currentProperty);
                            }
                            else if (arrayIndex >= 0)
                            {
                                stack.Add(arrayIndex.ToString());
                            }

                            containerIndexStack.Push(arrayIndex);
                            arrayIndex = -1;
                            currentProperty = null;
                        }
                        else
                        {
                            if (currentProperty != null)
                            {
                                stack.Add(currentProperty);
                            }

                            containerIndexStack.Push(arrayIndex);
                            arrayIndex = 0;
                            currentProperty = null;
                        }

                        break;
                    }

                case JsonToken.EndObject:
                case JsonToken.EndArray:
                    {
                        // The root container pushed no segment, so the guard keeps the pop from
                        // removing from an empty stack; an array inside an array pushed none
                        // either, so it pops none.
                        if (stack.Count > 0 && (reader.TokenType == JsonToken.EndObject || containerIndexStack.Peek() < 0))
                        {
                            stack.RemoveAt(stack.Count - 1);
                        }

                        // Restoring and advancing the parent's index gives the element after a
                        // nested container the next index: in [{"a":1},2] the 2 is at path "1".
                        arrayIndex = containerIndexStack.Pop();

                        if (arrayIndex >= 0)
                        {
                            arrayIndex++;
                        }

                        break;
                    }

                case JsonToken.PropertyName:
                    {
                        currentProperty = (string)reader.Value;
                        break;
                    }

                case JsonToken.String:
                case JsonToken.Integer:
                case JsonToken.Float:
                case JsonToken.Boolean:
                case JsonToken.Null:
                    {
                        var currentPath = BuildCurrentPath(stack, currentProperty, arrayIndex);

                        if (visitor(currentPath, reader.TokenType, reader))
                        {
                            return;
                        }

                        // A scalar either consumes the pending property name or advances the array
                        // index. Example: {"a":[1,{"b":2}]} visits 1 at "a:0", the inner object at
                        // "a:1" and 2 at "a:1:b".
                        if (currentProperty != null)
                        {
                            currentProperty = null;
                        }
                        else if (arrayIndex >= 0)
                        {
                            arrayIndex++;
                        }

                        break;
                    }
            }
        }
    }

    private static List<string> BuildCurrentPath(List<string> stack, string currentProperty, int arrayIndex)
    {
        var currentPath = new List<string>(stack);

        if (currentProperty != null)
        {
            currentPath.Add(currentProperty);
        }
        else if (arrayIndex >= 0)
        {
            currentPath.Add(arrayIndex.ToString());
        }

        return currentPath;
    }

    /// <summary>
    /// Paths must have equal length, so "a" does not match "a:b"; segments compare ordinally and
    /// ignore case, so "Db:Host" matches "db:host".
    /// </summary>
    private static bool PathMatches(List<string> current, string[] target)
    {
        if (current.Count != target.Length)
        {
            return false;
        }

        for (var i = 0; i < target.Length; i++)
        {
            if (!string.Equals(current[i], target[i], StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Ersetzt den gesamten Bereich vom Öffnungszeichen des Objekts/Arrays
    /// (an der im Reader aktuellen Zeile/Spalte) bis zur passenden schließenden Klammer
    /// durch <paramref name="newValue"/>.
    /// </summary>
    private static string ReplaceObjectOrArrayAtPosition(
        string json,
        JsonTextReader reader,
        string newValue)
    {
        // GetAbsoluteIndex returns the index just past the character at the reader's line and
        // column, so one less lands on the opening bracket.
        var objStart = GetAbsoluteIndex(json, reader.LineNumber, reader.LinePosition) - 1;

        var open = json[objStart];
        var close = open == '{' ? '}' : ']';

        var depth = 0;
        var inString = false;
        var end = json.Length;

        // Only the container's own bracket kind is counted, and string contents are skipped along
        // with escaped characters. In {"a":{"x":"}"},"b":2} with target "a", the range replaced is
        // {"x":"}"}.
        for (var i = objStart; i < json.Length; i++)
        {
            var c = json[i];

            if (inString)
            {
                if (c == '\\') i++;
                else if (c == '"') inString = false;
                continue;
            }

            if (c == '"') inString = true;
            else if (c == open) depth++;
            else if (c == close)
            {
                depth--;
                if (depth == 0)
                {
                    end = i + 1; // exklusiv
                    break;
                }
            }
        }

        return json[..objStart] + newValue + json[end..];
    }

    /// <summary>
    /// Ersetzt nur den Roh-String des Wertes (Zahl, String, Bool, Null) – für skalare Werte.
    /// </summary>
    private static string ReplaceAtPosition(
        string json,
        JsonTextReader reader,
        string newValue)
    {
        // For a scalar the reader's position names the value's last character, the closing quote
        // for strings, so this index is the exclusive end of the old value.
        var endIndex = GetAbsoluteIndex(json, reader.LineNumber, reader.LinePosition);
        var valueStartIndex = FindValueStart(json, endIndex);

        return json[..valueStartIndex] + newValue + json[endIndex..];
    }

    private static int GetAbsoluteIndex(string json, int line, int column)
    {
        var currentLine = 1;
        var currentColumn = 0;

        for (var i = 0; i < json.Length; i++)
        {
            currentColumn++;

            if (currentLine == line && currentColumn == column)
            {
                return i + 1;
            }

            if (json[i] == '\n')
            {
                currentLine++;
                currentColumn = 0;
            }
        }

        return json.Length;
    }

    /// <summary>
    /// Walks back to the value's first character. For a string this is the nearest earlier quote
    /// with an even number of backslashes before it, since an odd number means the quote is
    /// escaped. For other scalars it is the first character after whitespace, ':', ',' or '['. In
    /// {"n": 42} it returns the index of '4'.
    /// </summary>
    private static int FindValueStart(string json, int endIndex)
    {
        var i = endIndex - 1;

        if (json[i] == '"')
        {
            i--;

            while (i >= 0)
            {
                if (json[i] == '"')
                {
                    var backslashes = 0;

                    for (var j = i - 1; j >= 0 && json[j] == '\\'; j--)
                    {
                        backslashes++;
                    }

                    if (backslashes % 2 == 0)
                    {
                        return i;
                    }
                }

                i--;
            }

            return endIndex;
        }

        while (i >= 0 && !char.IsWhiteSpace(json[i]) && json[i] != ':' && json[i] != ',' && json[i] != '[')
        {
            i--;
        }

        return i + 1;
    }
}
