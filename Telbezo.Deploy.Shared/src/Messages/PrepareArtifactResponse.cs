using Google.Protobuf;

namespace Telbezo.Deploy.Messages;

public sealed partial class PrepareArtifactResponse
{
    /// <summary>
    /// Sets all four fields in one call.
    /// </summary>
    public PrepareArtifactResponse(
        string clientName,
        string artifactName,
        string pipeline,
        string downloadUrl)
    {
        ClientName = clientName;
        ArtifactName = artifactName;
        Pipeline = pipeline;
        DownloadUrl = downloadUrl;
    }
}
