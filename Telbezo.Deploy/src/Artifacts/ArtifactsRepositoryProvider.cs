/*
 * Maps a repository source name to an IArtifactsRepository. The reserved names "none" and
 * "wellknown" are matched first, ignoring case. Any other name is then looked up among the
 * configured NuGet package sources, and a name found nowhere throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using NuGet.Configuration;

namespace Telbezo.Deploy.Artifacts;

public class ArtifactsRepositoryProvider : IArtifactsRepositoryProvider
{
    private readonly IDictionary<string, PackageSource> _nugetPackageSources;
    private readonly WellknownArtifactsRepository _wellknownArtifactsRepository;
    private readonly ILogger _logger;

    public ArtifactsRepositoryProvider(IDictionary<string, PackageSource> nugetPackageSources, WellknownArtifactsRepository wellknownArtifactsRepository, ILogger logger)
    {
        _nugetPackageSources = nugetPackageSources;
        _wellknownArtifactsRepository = wellknownArtifactsRepository;
        _logger = logger;
    }

    public IArtifactsRepository? Get(string sourceName)
    {
        if (string.Equals("none", sourceName, StringComparison.OrdinalIgnoreCase))
            return new NoneArtifactsRepository();

        if (string.Equals("wellknown", sourceName, StringComparison.OrdinalIgnoreCase))
            return _wellknownArtifactsRepository;

        // A NuGet source named "None" or "WellKnown", in any casing, is never reached because the
        // checks above win. Each match builds a fresh NugetRepository that shares the provider's
        // logger.
        if (_nugetPackageSources.ContainsKey(sourceName))
            return new NugetArtifactsRepository(new Nuget.NugetRepository(_nugetPackageSources[sourceName], _logger));

        throw new NotImplementedException("ArtifactsRepostory '" + sourceName + "' not implemented!");
    }
}
