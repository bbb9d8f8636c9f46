namespace Telbezo.Deploy.App;

public static class Constants
{
    /// <summary>
    /// How long the UI waits for an answer of the server's actors.
    /// </summary>
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
}
