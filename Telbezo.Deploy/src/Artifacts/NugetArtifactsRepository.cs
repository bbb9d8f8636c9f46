/*
 * Adapts a NugetRepository to IArtifactsRepository by passing the artifact name straight to its
 * package lookup.
 */
using System.IO;
using System.Threading.Tasks;
using Telbezo.Deploy.Nuget;

namespace Telbezo.Deploy.Artifacts;

public class NugetArtifactsRepository : IArtifactsRepository
{
    readonly NugetRepository _repository;

    public NugetArtifactsRepository(NugetRepository repository)
    {
        _repository = repository;
    }

    public Task<Stream?> Get(string name)
    {
        return _repository.GetPackage(name);
    }
}
