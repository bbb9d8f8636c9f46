/*
 * Picks the artifacts repository that serves a given source name.
 */
namespace Telbezo.Deploy.Artifacts;

public interface IArtifactsRepositoryProvider
{
    IArtifactsRepository Get(string sourceName);
}
