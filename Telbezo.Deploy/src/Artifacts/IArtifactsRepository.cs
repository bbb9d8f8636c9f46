/*
 * Source of named artifacts, each opened asynchronously as a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Telbezo.Deploy.Artifacts;

public interface IArtifactsRepository
{
    Task<Stream> Get(string name);
}
