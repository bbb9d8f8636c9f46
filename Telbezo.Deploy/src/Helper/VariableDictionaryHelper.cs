using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Octostache;
using Telbezo.Deploy.Variables;

namespace Telbezo.Deploy.Helper;

/// <summary>
/// Helper for initializing <see cref="VariableDictionary"/> instances.
/// </summary>
public static class VariableDictionaryHelper
{
    /// <summary>
    /// Creates <see cref="VariableDictionary"/> instance and preloads the specified variables.
    /// Variables containing JSON documents will be expanded by their keys (concatenated with the original key by <b>:</b>.
    /// </summary>
    /// <param name="values">Pairs to be added.</param>
    /// <returns>The new dictionary.</returns>
    public static VariableDictionary Create(
        IEnumerable<KeyValuePair<string, string>> values)
    {
        var dictionary = new VariableDictionary();
        Fill(dictionary, values);
        return dictionary;
    }

        /// <summary>
        /// Preloads the specified variables.
        /// Variables containing JSON documents will be expanded by their keys (concatenated with the original key by <b>:</b>.
        /// </summary>
        /// <param name="d">The dictionary to be filled.</param>
        /// <param name="values">Pairs to be added.</param>
        public static void Fill(this VariableDictionary d, IEnumerable<KeyValuePair<string, string>>? values)
        {
            // Null or empty input leaves the dictionary as it is.
            if (values == null || !values.Any()) return;

            JsonVariableReader jsonVariableReader = new JsonVariableReader();
            foreach (KeyValuePair<string, string> kvp in values)
            {
                // The raw JSON text stays under its own key, so the whole document can still be
                // used next to the expanded keys.
                d.Add(kvp.Key, kvp.Value);
                if (JsonVariableReader.IsJson(kvp.Value))
                {
                    foreach (KeyValuePair<string, string> jsonKvp in jsonVariableReader.Read(kvp.Value))
                    {                       
                        // Keys from the reader are joined with a colon, e.g. key "Db" with reader
                        // key "Port" becomes "Db:Port".
                        d.Add(kvp.Key + ":" + jsonKvp.Key, jsonKvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the expression, variables or simple text witch may contain variables. Then the evaluated result is merged with  
        /// the content of the given variables. This helper should only be used if you expect that the evaluation
        /// results a JSON object only (Same rules like <seealso cref="JsonTransformer"/>):
        /// </summary>
        /// <remarks>
        /// The new evaluated JSON dictionary will be merged into a new dictionary and returned.
        /// </remarks>
        /// <param name="d">The  variable dictionary.</param>
        /// <param name="expressionOrVariableOrText">The expression, variables or simple text</param>
        /// <param name="values">The key value pairs to be merged into evaluated JSON.</param>
        /// <returns>The evaluated and modified JSON or the original value if not convertible.</returns>
        public static string EvaluateAndApplyJson(
            this VariableDictionary d,
            string expressionOrVariableOrText,
            IDictionary<string, string> values)
        {
            // Empty input gives an empty string without any evaluation.
            if (string.IsNullOrEmpty(expressionOrVariableOrText)) return string.Empty;

            string evaluated = d.Evaluate(expressionOrVariableOrText);
            if (!string.IsNullOrEmpty(evaluated) && JsonVariableReader.IsJson(evaluated))
            {
                // Overrides are looked for only when the input names a variable; plain text or a
                // complex expression gives no name, so the evaluated JSON is returned as it is.
                string? variableName = VariableHelpers.GetVariableName(expressionOrVariableOrText);
                if (!string.IsNullOrEmpty(variableName))
                {
                    string find = variableName + ":";
                    // StartsWith uses the current culture and is case-sensitive, so only keys with
                    // the exact "name:" prefix count; the prefix is removed before the pairs go to
                    // the transformer.
                    var pairs = values.Where(x => x.Key.StartsWith(find)) // only matching variables
                                    .Select(x => (Key: x.Key[find.Length..], Value: x.Value))
                                    .ToDictionary(t => t.Key, t => t.Value);
                    if (pairs.Count > 0)
                    {
                        // Modify the JSON.
                        evaluated = new JsonTransformer(null).Transform(evaluated, pairs);
                    }
                }
            }
            return evaluated ?? string.Empty;
        }
    }
