/*
 * Loads variable definitions from a YAML file into Variable records. Document-level Product,
 * Client, Target, Group and Canary values act as defaults for entries that leave those fields
 * empty. After parsing, each variable is split into one record per comma-separated product. Read
 * and parse failures are logged and give an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Data;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Telbezo.Deploy.GitRepositoryConfigurations
{
    internal class YamlFileVariablesReader(ILogger logger)
    {
        private readonly ILogger? _logger = logger ?? null;

        public Variable[] ReadFile(string fileName)
        {
            var text = string.Empty;
            try
            {
                //Read in the hole yaml file
                text = File.ReadAllText(fileName);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, nameof(ReadFile));
            }

            return ReadYml(text);
        }

        public Variable[] ReadYml(string yml)
        {
            // Empty input, including the result of a failed file read, returns before the
            // deserializer is built.
            if (string.IsNullOrEmpty(yml))
            {
                return Array.Empty<Variable>();
            }

            // In YAML, a # preceded by whitespace begins a comment, so a value such as #{token} is
            // masked as SHARP{ before parsing. Only Value is turned back into #{ afterwards.
            yml = yml.Replace("#{", "SHARP{");

            var yaml = new DeserializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();

            VariablesDocument data;
            try
            {
                data = yaml.Deserialize<VariablesDocument>(yml);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Failed to parse yml");
                return Array.Empty<Variable>();
            }

            if (data?.Variables is null)
                return Array.Empty<Variable>();

            // Entries without a Name are discarded. Values are trimmed, and each empty Client,
            // Product, Target, Group or Canary field takes the document-level value.
            var variables = data.Variables
                .Where(x => !string.IsNullOrEmpty(x.Name))
                .OrderBy(x => x.Name)
                .Select(x => new Variable(
                    x.Name,

                    string.IsNullOrEmpty(x.Value) ? string.Empty : x.Value.Trim().Replace("SHARP{", "#{"),

                    string.IsNullOrEmpty(x.Client) ? data.Client : x.Client,
                    string.IsNullOrEmpty(x.Product) ? data.Product : x.Product,
                    string.IsNullOrEmpty(x.Target) ? data.Target : x.Target,
                    string.IsNullOrEmpty(x.Group) ? data.Group : x.Group,
                    string.IsNullOrEmpty(x.Canary) ? data.Canary : x.Canary
                    ))
                .ToArray();

            // SelectMany keeps the Name order while it expands multi-product variables.
            return variables.SelectMany(ExtractProducts).ToArray();
        }

        /// <summary>
        /// A Product of "api, web,," yields two copies, one with Product "api" and one with "web".
        /// </summary>
        internal static IEnumerable<Variable> ExtractProducts(Variable v)
        {
            // A variable with no product is kept once, unchanged.
            if (string.IsNullOrEmpty(v.Product))
            {
                yield return v;
                yield break;
            }

            // Blank pieces are dropped, so a Product made only of commas, such as ",", yields no
            // variables at all.
            foreach (var product in v.Product.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                yield return v with { Product = product };
            }
        }

        /// <summary>
        /// These top-level keys supply the defaults for every entry in Variables.
        /// </summary>
        internal class VariablesDocument
        {
            public string Product { get; set; } = string.Empty;
            public string Client { get; set; } = string.Empty;
            public string Target { get; set; } = string.Empty;
            public string Group { get; set; } = string.Empty;
            public string Canary { get; set; } = string.Empty;
            public VariableEntry[] Variables { get; set; } = Array.Empty<VariableEntry>();
        }

        /// <summary>
        /// One variable entry. Empty fields inherit from VariablesDocument.
        /// </summary>
        internal class VariableEntry
        {
            public string Product { get; set; } = string.Empty;
            public string Client { get; set; } = string.Empty;
            public string Target { get; set; } = string.Empty;
            public string Group { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public string Value { get; set; } = string.Empty;
            public string Canary { get; set; } = string.Empty;
        }
    }
}
