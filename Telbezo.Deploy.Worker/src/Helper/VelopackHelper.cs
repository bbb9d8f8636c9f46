using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Worker;

public static partial class VelopackHelper
{
    /// <summary>
    /// The Velopack release feed files, e.g. releases.win-x64.json.
    /// </summary>
    [GeneratedRegex(@"^releases\.[^/\\]+\.json$", RegexOptions.IgnoreCase)]
    public static partial Regex VelopackAssetFeedPattern();
}
