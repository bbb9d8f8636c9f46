/*
 * Extends the base configuration manager's product loading with two enrichment passes over the
 * inherited _products array. The first pass asks a NuGet feed for the latest package version. The
 * second resolves git_hash functions embedded in each product's VersionsInfo into hashes read from
 * local git repositories. Each pass swaps an updated record into the array at the position of the
 * record it replaces.
 */
using Microsoft.Extensions.Logging;
using NuGet.Configuration;
using Telbezo.Deploy.Data;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.GitRepos;
using Telbezo.Deploy.Nuget;

namespace Telbezo.Deploy.GitRepositoryConfigurations
{
    public class GitRepositoryWithEnrichedVersionInfoConfigurationManager(IConfigurationYamlProvider configurationYamlProvider,
        string gitReposBasePath,
        Dictionary<string, NuGet.Configuration.PackageSource> nugetPackageSources,
        ILogger<GitRepositoryConfigurationManager> logger)
        : GitRepositoryConfigurationManager(configurationYamlProvider,
            logger)
    {
        /// <summary>
        /// A null dictionary becomes an empty one, so every Source lookup in SetLatest simply
        /// misses and no NuGet query is made.
        /// </summary>
        private readonly Dictionary<string, NuGet.Configuration.PackageSource> _nugetPackageSources =
            nugetPackageSources is null ? new Dictionary<string, NuGet.Configuration.PackageSource>() : nugetPackageSources;

        /// <summary>
        /// A null base path is passed on to GitRepo as an empty string.
        /// </summary>
        private readonly string _gitReposBasePath = gitReposBasePath ?? string.Empty;

        /// <summary>
        /// The enrichment passes need the products that the base class has already loaded into
        /// _products. SetGitHash then iterates over the records that SetLatest may have replaced.
        /// </summary>
        protected override async Task ReadProducts()
        {
            await base.ReadProducts();

            await SetLatest();
            await SetGitHash();
        }

        private async Task SetLatest()
        {
            // Products whose VersionsInfo already contains "latest=" are skipped. The loop runs
            // over a ToArray snapshot because the body writes back into _products.
            foreach (var product in _products.Where(x => !x.VersionsInfo.Contains("latest=")).ToArray())
            {
                // Only products whose Source key names a configured package source are queried.
                if (_nugetPackageSources.TryGetValue(product.Source, out var nugetPackageSource))
                {
                    var nugetRepo = new NugetRepository(nugetPackageSource, _logger);
                    // A null or empty answer from the feed leaves the product unchanged.
                    if (await nugetRepo.GetLatest(product.Name) is { } version && !string.IsNullOrEmpty(version))
                    {
                        // For "stable=1.2,latest" and feed version "2.0", any entry starting with
                        // "latest" is dropped, leaving ["stable=1.2"], and "latest=2.0" is then
                        // appended.
                        var versionsInfo = string.IsNullOrEmpty(product.VersionsInfo)
                            ? Array.Empty<string>()
                            : product.VersionsInfo.Split(",", StringSplitOptions.RemoveEmptyEntries)
                                .Where(x => !x.StartsWith("latest"));

                        // Union also removes duplicate entries before they are joined with
                        // Product.Separator.
                        var enrichedProduct = product with
                        {
                            VersionsInfo = string.Join(Product.Separator, versionsInfo.Union(new[]
                            {
                                "latest=" + version
                            }))
                        };


                        // The record is located again with Array.IndexOf; if it is not found, a
                        // warning is logged and the array is left as it was.
                        var index = Array.IndexOf(_products, product);
                        if (index != -1)
                        {
                            _products[index] = enrichedProduct;
                        }
                        else
                        {
                            _logger?.LogWarning("Product not found in list '{product}'", product?.Name ?? string.Empty);
                        }
                    }
                }
            }
        }

        private async Task SetGitHash()
        {
            foreach (var product in _products.ToArray())
            {
                // current holds the latest rewritten record, so that several functions in one
                // VersionsInfo build on each other's replacements.
                var current = product;
                // Each extracted function gives its name, its argument text, and the full text to
                // substitute.
                foreach (var (name, rawValue, fullText) in FunctionHelper.ExtractFunctions(product.VersionsInfo))
                {
                    if (name == "git_hash")
                    {
                        // The first space-separated token is the repository, and an optional
                        // second token is a folder inside it.
                        var vals = rawValue.Split(" ", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                        var gitRepo = new GitRepo(vals[0], _gitReposBasePath, _logger);

                        // With a folder, the folder's hash is used; otherwise the hash of the
                        // whole repository is used.
                        var result = vals.Length > 1
                            ? await gitRepo.GetFolderHash(vals[1])
                            : await gitRepo.GetGitHash();

                        if (!string.IsNullOrEmpty(result))
                        {
                            // The lookup uses current rather than product, because a previous
                            // replacement may already have stored current in the array.
                            var index = Array.IndexOf(_products, current);
                            current = current with
                            {
                                VersionsInfo = current.VersionsInfo.Replace(fullText, result)
                            };
                            _products[index] = current;
                        }
                    }
                    else
                    {
                        // Any function name other than git_hash is left untouched in VersionsInfo
                        // and only logged.
                        _logger?.LogWarning("function not defined {name}", name);
                    }
                }
            }
        }
    }
}
