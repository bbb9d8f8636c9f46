/*
 * Builds an in-memory model of clients, products and variables from YAML supplied by an
 * IConfigurationYamlProvider, and answers lookups against it. Every public query first awaits
 * Load, which fills the three arrays once in a fixed order, because variable parsing matches
 * file-name pieces against the clients and products already read. The provider's
 * ConfigurationChanged event clears the loaded flag and reloads. Reload rebuilds the provider
 * first, then loads. Results come back as OneOf values: the wanted data, or an ErrorResponse when
 * a client or product name is unknown.
 */
using OneOf;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.GitRepositoryConfigurations;

public class GitRepositoryConfigurationManager
{
    protected readonly ILogger<GitRepositoryConfigurationManager> _logger;
    protected AsyncLock _lock = new AsyncLock();
    private readonly IConfigurationYamlProvider _yamlProvider;
    /// <summary>
    /// Set only after all three reads finish. If a read throws, it stays false, so the next query
    /// tries the whole load again.
    /// </summary>
    private bool _isLoaded = false;
    protected Client[] _clients = [];
    protected Product[] _products = [];
    protected Variable[] _variables = [];

    public GitRepositoryConfigurationManager(IConfigurationYamlProvider configurationYamlProvider,
        ILogger<GitRepositoryConfigurationManager> logger)
    {
        _logger = logger;
        _yamlProvider = configurationYamlProvider;
        _yamlProvider.ConfigurationChanged += _yamlProvider_ConfigurationChanged;
    }

    private void _yamlProvider_ConfigurationChanged(object? sender, EventArgs e)
    {
        _logger?.LogDebug("Got ConfigurationChanged");
        // Load is started here without being awaited. Queries that run during it can still see the
        // previous arrays.
        _isLoaded = false;
        Load();
    }

    public async Task Reload()
    {
        _isLoaded = false;
        // The handler is detached while the provider rebuilds, so change events raised by Rebuild
        // do not start a second Load alongside the one below. The finally block reattaches it even
        // if Rebuild throws; in that case Load is not reached.
        _yamlProvider.ConfigurationChanged -= _yamlProvider_ConfigurationChanged;
        try
        {
            await _yamlProvider.Rebuild();
        }
        finally
        {
            _yamlProvider.ConfigurationChanged += _yamlProvider_ConfigurationChanged;
        }
        await Load();
    }

    private async Task Load()
    {
        // Double-checked test: the first check avoids taking the lock on the common already-loaded
        // path. The second check stops callers that were queued on the lock from reading
        // everything again once the first caller finishes.
        if (!_isLoaded)
        {
            using (await _lock.LockAsync())
            {
                if (!_isLoaded)
                {
                    _logger?.LogDebug("Reading configuration...");
                    // Order matters: ReadVariables uses _clients and _products to recognise
                    // client, product, group, target and canary names in variable file names.
                    await ReadClients();
                    await ReadProducts();
                    await ReadVariables();
                    _isLoaded = true;
                }
            }
        }
    }

    public async Task<OneOf<Client, ErrorResponse>> GetClient(string name)
    {
        await Load();
        // Matching is exact and case-sensitive. When names repeat, the first entry in file order
        // wins.
        var client = _clients.Where(x => x.Name == name).FirstOrDefault();
        if (client is null)
        {
            return new ErrorResponse($"Client {name} not found!");
        }

        return client;
    }

    public async Task<OneOf<string[], ErrorResponse>> GetClientNames(bool skipLoad = false)
    {
        // With skipLoad set, the current arrays are returned as they are, which are empty before
        // the first load finishes.
        if (!skipLoad)
        {
            await Load();
        }

        return _clients.Select(x => x.Name).ToArray();
    }

    public async Task<OneOf<Product, ErrorResponse>> GetProduct(string name)
    {
        await Load();
        var product = _products.Where(x => x.Name == name).FirstOrDefault();
        if (product is null)
        {
            return new ErrorResponse($"Product {name} not found!");
        }

        return product;
    }

    public async Task<OneOf<string[], ErrorResponse>> GetProductNames(bool skipLoad = false)
    {
        if (!skipLoad)
        {
            await Load();
        }

        return _products.Select(x => x.Name).ToArray();
    }

    public async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetProductsOfClient(string clientName)
    {
        await Load();
        Dictionary<string, string> products = new Dictionary<string, string>();
        var clientOrError = await this.GetClient(clientName);
        // An unknown client or product returns its ErrorResponse at once, and no partial
        // dictionary is returned.
        if (!clientOrError.IsSuccess())
        {
            return clientOrError.AsT1;
        }

        foreach (var p in clientOrError.AsSuccess().Products)
        {
            var productOrError = await this.GetProduct(p);
            if (!productOrError.IsSuccess())
            {
                return productOrError.AsT1;
            }

            // A canary part in the product's artifact name overrides the client's DeploymentGroup
            // when choosing which version to read. Products with no version for that group are
            // left out of the result.
            var versionGroup = productOrError.AsSuccess().Name.ParseArtifactName().canary;
            var deploymentGroup = !string.IsNullOrEmpty(versionGroup)
                ? versionGroup
                : clientOrError.AsSuccess().DeploymentGroup;
            var version = productOrError.AsSuccess().GetVersion(deploymentGroup);
            if (!string.IsNullOrEmpty(version))
            {
                // Dictionary.Add throws if the client lists the same product twice and both have
                // versions.
                products.Add(p, version);
            }
        }

        return products;
    }

    public async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(Client client, string artifactName)
    {
        await Load();
        // A null client gives an empty dictionary and does not parse artifactName.
        if (client is null)
        {
            return new Dictionary<string, string>();
        }

        var group = client.VariablesGroup;
        var (productName, target, _, _, _, canary, _) = artifactName.ParseArtifactName();
        var dict = new SortedDictionary<string, string>();
        // A blank field on a variable acts as a wildcard. A filled field must equal the client,
        // product, target, canary or variables group (ignoring case), or the entry is dropped.
        // Sorting puts entries with fewer or shorter qualifiers first.
        var vars = _variables
            .Where(x => string.IsNullOrEmpty(x.Client) || x.Client.Equals(client.Name, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(x.Product) || x.Product.Equals(productName, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(x.Target) || x.Target.Equals(target, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(x.Canary) || x.Canary.Equals(canary, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(x.Group) || x.Group.Equals(group, StringComparison.OrdinalIgnoreCase))
            .OrderBy(x => string.IsNullOrEmpty(x.Client) ? 0 : string.IsNullOrEmpty(x.Client) ? 1 : 2)
            .ThenBy(x => x.Client?.Length ?? 0)
            .ThenBy(x => x.Product?.Length ?? 0)
            .ThenBy(x => x.Target?.Length ?? 0)
            .ThenBy(x => x.Canary?.Length ?? 0)
            .ThenBy(x => x.Name.Length)
            .ToArray();
        // Later entries overwrite earlier ones with the same name, so the more specific entry
        // wins. For example, Name=X with no client is applied first, then Name=X with Client=c1
        // replaces it for client c1. The dictionary returns names in sorted order.
        foreach (var v in vars)
        {
            if (dict.ContainsKey(v.Name))
            {
                dict[v.Name] = v.Value;
            }
            else
            {
                dict.Add(v.Name, v.Value);
            }
        }

        return dict;
    }

    protected virtual async Task ReadClients()
    {
        _logger?.LogDebug("ReadClients");

        var reader = new YamlFileClientsReader(_logger);

        var clientsConfigurations = await _yamlProvider.GetClientsYaml();

        // Every clients YAML document is parsed, and the results are joined into one array in the
        // order the provider returns them.
        _clients = clientsConfigurations.SelectMany(x => reader.ReadYml(x.Yaml)).ToArray();
    }

    protected virtual async Task ReadProducts()
    {
        _logger?.LogDebug("ReadProducts");

        var reader = new YamlFileProductsReader(_logger);

        var productsConfigurations = await _yamlProvider.GetProductsYaml();

        var products = new List<Product>();
        foreach (var (fileName, yml) in productsConfigurations)
        {
            foreach (var product in reader.ReadYml(yml))
            {
                products.Add(product with { VersionsInfo = product.VersionsInfo });
            }
        }

        _products = products.ToArray();
    }

    protected virtual async Task ReadVariables()
    {
        _logger?.LogDebug("ReadVariables");

        var reader = new YamlFileVariablesReader(_logger);

        var variables = new List<Variable>();

        // Lookup sets of known variable groups, targets and canaries, taken from the loaded
        // clients and products. Blank targets and canaries are left out, so they can never match a
        // file-name piece.
        var variableGroups = _clients.Select(x => x.VariablesGroup).Distinct().ToArray();
        var parsedArtifactNames = _products.Select(x => x.Name.ParseArtifactName()).ToArray();
        var targets = parsedArtifactNames.Select(x => x.target).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
        var canaries = parsedArtifactNames.Select(x => x.canary).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();

        var configurations = await _yamlProvider.GetVariablesYaml();
        foreach (var (configName, yml) in configurations)
        {
            // The text after the last dot is treated as an extension and removed, so "a/b.yml"
            // becomes "a/b".
            var name = configName;
            if (name.Contains('.'))
            {
                name = name.Substring(0, name.LastIndexOf('.'));
            }

            string product = String.Empty;
            string target = String.Empty;
            string clientName = String.Empty;
            string group = String.Empty;
            string canary = String.Empty;

            // Pieces come from splitting on slashes (backslashes become slashes first) and also
            // from splitting the whole name on '+'. So "c1/web+x" yields "c1", "web+x", "c1/web"
            // and "x".
            var namePieces = name.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            namePieces.AddRange(name.Split('+', StringSplitOptions.RemoveEmptyEntries));
            foreach (var piece in namePieces.Distinct())
            {
                // Only the text before the first "__" is compared. The checks below run in a fixed
                // priority: full product name, product base name, client, variable group, target,
                // then canary. Each slot keeps its first match, and a matched piece moves on to
                // the next piece.
                var pieceName = piece.Contains("__") ? piece.Substring(0, piece.IndexOf("__")) : piece;
                if (string.IsNullOrEmpty(product))
                {
                    product = _products.Select(x => x.Name).Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(product))
                    {
                        if (string.IsNullOrEmpty(target) || string.IsNullOrEmpty(canary))
                        {
                            // A full product-name match also supplies target and canary from the
                            // artifact name, but only for slots that are still empty.
                            var (_, localTarget, _, _, _, localCanary, _) = piece.ParseArtifactName();
                            if (string.IsNullOrEmpty(target)) target = localTarget;
                            if (!string.IsNullOrEmpty(canary)) continue;
                            canary = localCanary;
                        }

                        continue;
                    }
                }

                if (string.IsNullOrEmpty(product))
                {
                    // Falls back to the product part of each artifact name, so a piece can name a
                    // product without its target or canary.
                    product = _products.Select(x => x.Name.ParseArtifactName().productName).Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(product))
                    {
                        continue;
                    }
                }

                if (string.IsNullOrEmpty(clientName))
                {
                    clientName = _clients.Select(x => x.Name).Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(clientName))
                    {
                        continue;
                    }
                }

                if (string.IsNullOrEmpty(group))
                {
                    group = variableGroups.Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(group))
                    {
                        continue;
                    }
                }

                if (string.IsNullOrEmpty(target))
                {
                    target = targets.Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(target))
                    {
                        continue;
                    }
                }

                if (string.IsNullOrEmpty(canary))
                {
                    canary = canaries.Where(x => x.Equals(pieceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? String.Empty;
                    if (!string.IsNullOrEmpty(canary))
                    {
                        continue;
                    }
                }
            }

            // Values taken from the file name only fill fields the YAML left blank. Values written
            // explicitly in the file take precedence.
            var vars = reader.ReadYml(yml);
            if (vars is not null && vars.Length > 0)
            {
                for (int i = 0; i < vars.Length; i++)
                {
                    if (string.IsNullOrEmpty(vars[i].Product) && !string.IsNullOrEmpty(product))
                    {
                        vars[i] = vars[i] with { Product = product };
                    }

                    if (string.IsNullOrEmpty(vars[i].Target) && !string.IsNullOrEmpty(target))
                    {
                        vars[i] = vars[i] with { Target = target };
                    }

                    if (string.IsNullOrEmpty(vars[i].Client) && !string.IsNullOrEmpty(clientName))
                    {
                        vars[i] = vars[i] with { Client = clientName };
                    }

                    if (string.IsNullOrEmpty(vars[i].Group) && !string.IsNullOrEmpty(group))
                    {
                        vars[i] = vars[i] with { Group = group };
                    }

                    if (string.IsNullOrEmpty(vars[i].Canary) && !string.IsNullOrEmpty(canary))
                    {
                        vars[i] = vars[i] with { Canary = canary };
                    }
                }

                variables.AddRange(vars);
            }
        }

        // The array is replaced as a whole only after every file has been processed.
        _variables = variables.ToArray();
    }
}
