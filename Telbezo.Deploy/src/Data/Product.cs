/*
 * Describes a deployable product, turns its non-empty settings into a metadata map, and resolves a
 * deploy version from comma-separated env=version pairs. GetArtifactName fills gaps in the parsed
 * name using GetVersion, which reads pairs via GetVersions, follows one-step aliases between
 * environments and falls back to the default entry.
 */
using System.Text.RegularExpressions;
using Semver;
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Data;

public record Product(string Name, string VersionsInfo = "", string Source = "", string Pipeline = "",
    string Labels = "", string ScriptBeforeCert = "", string CopyCertTo = "", string CopyKeyTo = "",
    string ScriptAfterCert = "", string RemovePipeline = "", string ArtifactType = "", int MaxMemory = 0)
{
    public static readonly char Separator = ',';
    public static Product Empty { get; } = new(string.Empty);

    public IDictionary<string, string> AsMetadata()
    {
        Dictionary<string, string> metadata = new()
        {
            { nameof(VersionsInfo), VersionsInfo },
            { nameof(Source), Source },
            { nameof(Pipeline), Pipeline },
            { nameof(Labels), Labels },
            { nameof(ScriptBeforeCert), ScriptBeforeCert },
            { nameof(CopyCertTo), CopyCertTo },
            { nameof(CopyKeyTo), CopyKeyTo },
            { nameof(ScriptAfterCert), ScriptAfterCert },
            { nameof(RemovePipeline), RemovePipeline },
            { nameof(ArtifactType), ArtifactType },
            { nameof(MaxMemory), MaxMemory > 0 ? $"{MaxMemory}" : string.Empty },
        };

        return metadata
            .Where(x => !string.IsNullOrEmpty(x.Value))
            .ToDictionary(x => x.Key, x => x.Value);
    }

    public string GetArtifactName(string versionIdentifier)
    {
        var (customerName, projectName, rcVersionName, _, _, canary, fileExt) = RegexHelpers.ParseArtifactName(Name);

        // A version already in the name wins; otherwise versionIdentifier is resolved, possibly to
        // an empty string.
        rcVersionName = string.IsNullOrEmpty(rcVersionName) ? GetVersion(versionIdentifier) : rcVersionName;
        // Only an ArtifactType of exactly "exe" yields "exe"; anything else, including empty,
        // yields "nupkg".
        fileExt = string.IsNullOrEmpty(fileExt) ? ArtifactType == "exe" ? "exe" : "nupkg" : fileExt;

        var artifactName = RegexHelpers.GetName(
            customerName,
            projectName,
            rcVersionName,
            string.Empty,
            string.Empty,
            canary,
            fileExt);
        
        return artifactName;
    }

    public string GetVersion(string identifier)
    {
        // A semantic version identifier bypasses the lookup and is cut to major.minor.patch,
        // dropping any prerelease suffix.
        if (SemVersion.TryParse(identifier, SemVersionStyles.Any, out SemVersion? semVersion) && semVersion != null)
        {
            return $"{semVersion.Major}.{semVersion.Minor}.{semVersion.Patch}";
        }

        // Build lookup: environment -> version (from "env=version" pairs)
        var envToVersion = GetVersions()
            .GroupBy(x => x.key)
            .ToDictionary(x => x.Key, x => x.First().version);

        // Build chain: directEnv -> fallbackVersion (value in versions is another env name)
        // e.g., test="prod" means test falls back to prod
        foreach (var kvp in envToVersion.Where(x => !SemVersion.TryParse(x.Value, SemVersionStyles.Any, out _)).ToArray())
        {
            // Duplicate keys kept their first pair; one alias level is substituted, so
            // "prod=1.2.3,test=prod" gives test 1.2.3.
            if (envToVersion.TryGetValue(kvp.Value, out var fallback))
            {
                envToVersion[kvp.Key] = fallback;
            }
        }

        // Resolve identifier using fallback chain
        var targetEnv = identifier;
        // An empty identifier falls back to the canary part of the name, if present.
        if (string.IsNullOrEmpty(targetEnv))
        {
            var canary = RegexHelpers.ParseArtifactName(Name).canary;
            if (!string.IsNullOrEmpty(canary))
            {
                targetEnv = canary;
            }
        }

        // First, check if any key IS the target env directly
        foreach (var (env, version) in envToVersion)
        {
            // With no target at all, only a key spelled exactly default or production is accepted,
            // while a named target is matched ignoring case.
            if (string.IsNullOrEmpty(targetEnv))
            {
                // If no target specified, prefer "default" or "production" key
                if (env is "default" or "production")
                {
                    return version;
                }
            }
            else if (string.Equals(targetEnv, env, StringComparison.OrdinalIgnoreCase))
            {
                return version;
            }
        }

        // If we didn't find a direct key match, try "default"
        if (targetEnv != "default")
        {
            // The recursive call cannot recurse again, so an unknown environment such as dev ends
            // in default's version, matched ignoring case, or an empty string.
            return GetVersion("default");
        }

        return string.Empty;
    }

    public IEnumerable<(string key, string version)> GetVersions()
    {
        if (string.IsNullOrEmpty(VersionsInfo))
        {
            yield break;
        }
        
        // Unanchored, so it finds the first name=version run in an entry; versions may hold
        // letters, digits, underscores and dots.
        var pattern = new Regex(@"(?<name>\w+)=(?<version>(\d|\.|\w)+)");
        foreach (var info in VersionsInfo.Split(Separator, StringSplitOptions.RemoveEmptyEntries))
        {
            var match = pattern.Match(info);
            // Entries lacking a match, such as one without an equals sign, are skipped.
            if (match.Success)
            {
                yield return (match.Groups["name"].Value, match.Groups["version"].Value);
            }
        }
    }
}
