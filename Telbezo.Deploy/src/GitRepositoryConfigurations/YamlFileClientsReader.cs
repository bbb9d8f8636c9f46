/*
 * Loads client definitions from a YAML file into Client records sorted by Name. ReadFile reads the
 * text and hands it to ReadYml, which deserializes it with camelCase keys and maps each entry.
 * Read and parse failures are logged and do not throw: a failed read passes an empty string on,
 * and a failed parse returns an empty array.
 */
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Data;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Telbezo.Deploy.GitRepositoryConfigurations
{
    internal class YamlFileClientsReader(ILogger logger)
    {
        private readonly ILogger? _logger = logger ?? null;

        public Client[] ReadFile(string fileName)
        {
            var text = string.Empty;
            // If reading the file fails, the exception is logged and parsing continues with an
            // empty string.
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

        /// <summary>
        /// Keys are matched in camelCase, so a YAML key such as deploymentGroup fills
        /// DeploymentGroup.
        /// </summary>
        public Client[] ReadYml(string yml)
        {
            var yaml = new DeserializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();

            ClientsDocument data;
            try
            { 
                data = yaml.Deserialize<ClientsDocument>(yml);
            }
            catch (Exception e)
            {
                // A YAML syntax or type error gives an empty client list rather than an exception.
                _logger?.LogError(e, "Failed to parse YML");
                return Array.Empty<Client>();
            }

            // A document that deserializes to null, or a null clients list, also gives an empty
            // array.
            if (data?.Clients is null)
                return Array.Empty<Client>();

            // Entries are ordered by Name before mapping, and each field is passed positionally to
            // the Client constructor.
            return data.Clients.OrderBy(x => x.Name).Select(x => new Client(x.Name, x.AltNames, x.IpSans, x.OtherSans, x.UriSans, x.Products, x.DeploymentGroup, x.VariablesGroup, x.Hosts, x.KeyType, x.TdAppDomainName, x.Envs)).ToArray();
        }

        internal class ClientsDocument
        {
            /// <summary>
            /// The property defaults keep missing keys at empty values instead of null.
            /// </summary>
            public ClientEntry[] Clients { get; set; } = Array.Empty<ClientEntry>();
        }

        internal class ClientEntry
        {
            public string Name { get; set; } = string.Empty;
            public string Id { get; set; } = string.Empty;
            public string AltNames { get; set; } = string.Empty;
            public string IpSans { get; set; } = string.Empty;
            public string OtherSans { get; set; } = string.Empty;
            public string UriSans { get; set; } = string.Empty;
            public string DeploymentGroup { get; set; } = string.Empty;
            public string VariablesGroup { get; set; } = string.Empty;
            public string[] Products { get; set; } = Array.Empty<string>();
            public string[] Hosts { get; set; } = Array.Empty<string>();
            public string KeyType { get; set; } = string.Empty;
            public string TdAppDomainName { get; set; } = string.Empty;
            public string[] Envs { get; set; } = Array.Empty<string>();
        }
    }
}
