using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Traefik;

/// <summary>
/// One router with its endpoints and middlewares. An entry served under a path prefix keeps its
/// older versions running (delayed shutdown), so its requests stick to one version by a cookie
/// named after the prefix; without a prefix there is no sticky session.
/// </summary>
public record TraefikRoutingConfigEntry(TraefikRoutingType Type, string Name, string Rule,
    TraefikRoutingConfigEndpoint[] Endpoints, string PathPrefix, TraefikRoutingConfigMiddleware[]? Middlewares)
{
    public string StickySessionName => string.IsNullOrEmpty(PathPrefix)
        ? string.Empty
        : "sticky" + Regex.Replace(PathPrefix, "[^A-Za-z0-9]+", "_").TrimEnd('_');
}
