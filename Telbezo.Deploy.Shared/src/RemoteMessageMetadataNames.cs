/*
 * Holds the metadata key strings for the client name and the version.
 */
namespace Telbezo.Deploy;

public static class RemoteMessageMetadataNames
{
    public static string ClientName = "clientname";

    public static string Version = "version";
}
