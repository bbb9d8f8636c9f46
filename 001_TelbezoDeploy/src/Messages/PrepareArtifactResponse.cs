using Google.Protobuf;

namespace Telbezo.Deploy.Messages;

public sealed partial class PrepareArtifactResponse
{
    /// <summary>
    /// Sets all four fields in one call; the dipeline argument is stored in Pipeline.
    /// </summary>
    public PrepareArtifactResponse(
        string clientName,
        string artifactName,
        string dipeline,
        string downloadUrl)
    {
        ClientName = clientName;
        ArtifactName = artifactName;
        Pipeline = dipeline;
        DownloadUrl = downloadUrl;
    }
}
