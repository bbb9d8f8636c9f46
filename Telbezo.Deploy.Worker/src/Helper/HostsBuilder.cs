namespace Telbezo.Deploy.Worker;

public static class HostsBuilder
{
    /// <summary>
    /// Reads hosts file lines ("ip hostname [alias…]") into hostname -> ip; the last line wins.
    /// Lines commented out with '#' are skipped unless includeCommented is set.
    /// </summary>
    public static Dictionary<string, string> GetEntries(string content, bool includeCommented)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var raw in (content ?? string.Empty).Split('\n'))
        {
            var line = raw.Trim();
            if (line.StartsWith('#'))
            {
                if (!includeCommented)
                    continue;
                line = line.TrimStart('#').Trim();
            }
            var hashIndex = line.IndexOf('#');
            if (hashIndex >= 0)
                line = line[..hashIndex];
            var parts = line.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !System.Net.IPAddress.TryParse(parts[0], out _))
                continue;
            foreach (var host in parts.Skip(1))
            {
                result[host] = parts[0];
            }
        }
        return result;
    }
}
