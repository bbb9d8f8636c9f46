/*
 * Loads product definitions from a YAML file into Product records sorted by Name. ReadFile reads
 * the text and hands it to ReadYml, which deserializes it with camelCase keys. All fields pass
 * through as text except MaxMemory, which is parsed to an integer. Read and parse failures are
 * logged, and the methods return an empty array instead of throwing.
 */
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Data;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Telbezo.Deploy.GitRepositoryConfigurations
{
    internal class YamlFileProductsReader(ILogger logger)
    {
        private readonly ILogger? _logger = logger ?? null;

        public Product[] ReadFile(string fileName)
        {
            var text = string.Empty;

            // A failed read is logged, and ReadYml then receives an empty string.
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

        public Product[] ReadYml(string yml)
        {
            var yaml = new DeserializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();

            ProductsDocument data;
            try
            {
                // A malformed document is logged and gives an empty product list.
                data = yaml.Deserialize<ProductsDocument>(yml);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Failed to parse Yaml");
                return Array.Empty<Product>();
            }

            // A null document or a null products list also gives an empty array.
            if (data?.Products is null)
                return Array.Empty<Product>();

            // MaxMemory must be a plain integer string: "512" becomes 512, while "512m" or an
            // empty value becomes 0.
            return data.Products.OrderBy(x => x.Name).Select(x => new Product(x.Name, x.VersionInfo, x.Source, x.Pipeline, x.Labels, x.ScriptBeforeCert,
               x.CopyCertTo, x.CopyKeyTo, x.ScriptAfterCert, x.RemovePipeline, x.ArtifactType, !string.IsNullOrEmpty(x.MaxMemory) && int.TryParse(x.MaxMemory, out var maxm) ? maxm : 0))
                .ToArray();
        }

        internal class ProductEntry
        {
            public string Name { get; set; } = string.Empty;
            /// <summary>
            /// This value becomes the second Product constructor argument.
            /// </summary>
            public string VersionInfo { get; set; } = string.Empty;
            public string Source { get; set; } = string.Empty;
            public string Pipeline { get; set; } = string.Empty;
            public string Labels { get; set; } = string.Empty;
            public string CopyCertTo { get; set; } = string.Empty;
            public string CopyKeyTo { get; set; } = string.Empty;
            public string ScriptBeforeCert { get; set; } = string.Empty;
            public string ScriptAfterCert { get; set; } = string.Empty;
            public string RemovePipeline { get; set; } = string.Empty;
            public string ArtifactType { get; set; } = string.Empty;
            public string MaxMemory { get; set; } = string.Empty;
        }

        internal class ProductsDocument
        {
            public ProductEntry[] Products { get; set; } = Array.Empty<ProductEntry>();
        }
    }
}
