/*
 * Fetches packages and version lists from one NuGet V3 feed. ParseName first reduces an artifact
 * name to a package id and version. Each public call then builds its own SourceCacheContext and
 * gets a FindPackageByIdResource through GetFindPackageByIdResource. GetPackage buffers the .nupkg
 * in memory, and GetLatest picks the highest numeric version. Both report failure through null or
 * an empty string, logging to the optional logger.
 */
using Microsoft.Extensions.Logging;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Nuget
{
    public class NugetRepository
    {
        private PackageSource _packageSource;
        /// <summary>
        /// May be null; each NuGet call wraps it in a fresh NugetLogger.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger? _logger;

        public NugetRepository(PackageSource packageSource, Microsoft.Extensions.Logging.ILogger? logger)
        {
            _packageSource = packageSource;
            _logger = logger;
        }

        /// <summary>
        /// Returns the whole package in a MemoryStream positioned at 0, which the caller owns and
        /// must dispose. Returns null when the name lacks an id or version, the feed resource can't
        /// be built, or the download fails or yields nothing.
        /// </summary>
        public async Task<Stream?> GetPackage(string name)
        {
            var (packageId, version) = ParseName(name);

            if (string.IsNullOrEmpty(packageId)
                || string.IsNullOrEmpty(version))
            {
                _logger?.LogWarning("Invalid name: {name}", name);
                return null;
            }

            // The context is disposed when the method returns, which is after the download has
            // finished.
            using var cache = new SourceCacheContext
            {
                DirectDownload = true,
                NoCache = true
            };

            var resource = await GetFindPackageByIdResource(cache);
            if (resource is null) return null;

            var packageStream = new MemoryStream();
            try
            {
                await resource.CopyNupkgToStreamAsync(
                    packageId,
                    new NuGetVersion(version),
                    packageStream,
                    cache,
                    new NugetLogger(_logger),
                    CancellationToken.None);

                // Rewinds so the caller reads from the first byte rather than from the end left by
                // the copy.
                packageStream.Position = 0L;
            }
            catch (FatalProtocolException)
            {
                // Protocol failures, such as an unreachable feed, return null without logging;
                // other errors are logged and return null too, as the stream may hold part of the
                // package.
                return null;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "NugetArtifactsRepository.Get");
                return null;
            }

            // An empty stream, from a missing package, is reported as null rather than returned.
            return packageStream?.Length > 0 ? packageStream : null;
        }

        /// <summary>
        /// Returns "Major.Minor.Patch" of the newest version. Returns an empty string when the name
        /// has no id, the resource can't be built, or no versions exist. Any version given in the
        /// name is ignored.
        /// </summary>
        public async Task<string> GetLatest(string name)
        {
            string? packageId = ParseName(name).packageId;

            if (string.IsNullOrEmpty(packageId))
            {
                _logger?.LogWarning("Invalid name: {name}", name);
                return string.Empty;
            }

            using var cache = new SourceCacheContext
            {
                DirectDownload = true,
                NoCache = true
            };

            var resource = await GetFindPackageByIdResource(cache);
            if (resource is null)
            {
                _logger?.LogWarning("Package not found {name}", name);
                return string.Empty;
            };

            // Unlike GetPackage, failures from this call are not caught here and reach the caller.
            var versions = await resource.GetAllVersionsAsync(
                packageId,
                cache,
                new NugetLogger(_logger),
                CancellationToken.None);

            if (versions is null || !versions.Any()) {
                _logger?.LogWarning("not found {name}", name);
                return string.Empty;
            }

            // Sorts on the numeric System.Version part, so prerelease labels don't affect the
            // order and are dropped from the result; for 1.2.0, 1.10.0 and 2.0.0-beta this returns
            // "2.0.0".
            var v = versions
                .OrderBy(x => x.Version)
                .Last();

            return $"{v.Major}.{v.Minor}.{v.Patch}";
        }

        /// <summary>
        /// Returns both parts null if the parsed id or name part is empty. Otherwise GetName
        /// rebuilds the id from just those two parts, with every other part blank, and the version
        /// is passed through as parsed, possibly empty.
        /// </summary>
        public static (string? packageId, string? version) ParseName(string name)
        {
            var (packageId, namePart, version, _, _, _, _) = RegexHelpers.ParseArtifactName(name);

            if (string.IsNullOrEmpty(packageId)
                || string.IsNullOrEmpty(namePart))
            {
                return (null, null);
            }

            var id = RegexHelpers.GetName(packageId, namePart, "", "", "", "", "");

            return (id, version);
        }

        /// <summary>
        /// Logs and returns null when the resource can't be obtained. When HOME is unset, it is set
        /// process-wide to the local application data folder before the resource is requested, and
        /// it stays set for later calls.
        /// </summary>
        private async Task<FindPackageByIdResource?> GetFindPackageByIdResource(SourceCacheContext cache)
        {
            var repository = Repository.Factory.GetCoreV3(_packageSource);

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOME")))
            {
                var homePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                _logger?.LogDebug("Set HOME to {homePath}", homePath);
                Environment.SetEnvironmentVariable("HOME", homePath);
            }

            try
            {
                return await repository.GetResourceAsync<FindPackageByIdResource>();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "GetFindPackageByIdResource");
            }

            return null;
        }
    }
}
