/*
 * Serves the same placeholder artifact for every name: an in-memory zip holding a single entry
 * "none" whose text is the line "none".
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace Telbezo.Deploy.Artifacts;

public class NoneArtifactsRepository : IArtifactsRepository
{
    public Task<Stream> Get(string name)
    {
        var memoryStream = new MemoryStream();
        // leaveOpen true keeps the MemoryStream usable once disposing the archive has written its
        // zip directory; the position is rewound below so readers start at the zip header.
        using (var archive = new ZipArchive(
            memoryStream, ZipArchiveMode.Create, true))
        {
            var entry = archive.CreateEntry("none");
            var entryStream = entry.Open();
            using var sw = new StreamWriter(entryStream, Encoding.UTF8);

            sw.WriteLine("none");

            sw.Flush();
            sw.Close();
            sw.Dispose();

            entryStream.Close();
            archive.Dispose();
        }

        memoryStream.Position = 0;
        return Task.FromResult((Stream)memoryStream);
    }
}
