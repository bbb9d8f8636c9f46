/*
 * Extends two protobuf message classes: the file response gets a diagnostic string showing its
 * size instead of its bytes, and the prepare request gets a constructor plus a factory that builds
 * it from an artifact file name.
 */
using Telbezo.Deploy.Helper;

namespace Telbezo.Deploy.Messages;

public sealed partial class GetVelopackFileResponse : Google.Protobuf.ICustomDiagnosticMessage
{
    public string ToDiagnosticString()
    {
        // Reports only Data.Length, so logging never dumps the file payload.
        return
            $"{{ \"FileName\": \"{FileName}\", \"Size\": {Data.Length}}}";
    }
}

public sealed partial class PrepareArtifactRequest
{
    //  artifactname
    //  (*avap-3d-install)(-*x64)(-Test)-6.242.0.exe

    public PrepareArtifactRequest(string clientName, string artifactName, string version)
    {
        ClientName = clientName;
        ProductName = artifactName;
        Version = version;
    }

    internal static PrepareArtifactRequest FromArtifactname(string clientName, string artifactname)
    {
        (string appName, string arch, string version, _, _, _, _) = RegexHelpers.ParseArtifactName(artifactname);
        // Keeps only the parsed app name, architecture and version; ProductName is rebuilt from
        // name and architecture with the other parts blank.
        return new PrepareArtifactRequest
        {
            ClientName = clientName,
            ProductName = RegexHelpers.GetName(appName, arch, "", "", "", "", ""),
            Version = version
        };
    }
}
