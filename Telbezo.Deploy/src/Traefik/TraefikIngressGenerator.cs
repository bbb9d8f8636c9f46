/*
 * Immutable records that describe routing inputs: a versioned backend endpoint with a weight, and
 * named middlewares, two of which carry prefix-stripping or path-rewrite settings.
 */
using Octostache;

namespace Telbezo.Deploy.Traefik;

/// <summary>
/// Url may be a bare host and port; TraefikLoadBalancerServer.Create adds an http scheme for HTTP
/// routes.
/// </summary>
public record TraefikRoutingConfigEndpoint(string Version, string Url, int Weight = 0);

public record TraefikRoutingConfigMiddleware(string Name)
{
    public string Name { get; init; } = Name;
}

// Middleware für das Entfernen des Prefix
public record TraefikRoutingConfigStripPrefixMiddleware(string Name, string[] Prefixes) : TraefikRoutingConfigMiddleware(Name)
{
    public string[] Prefixes { get; init; } = Prefixes;
}

/// <summary>
/// The request path that matches Regex is rewritten to Replacement.
/// </summary>
public record TraefikRoutingConfigReplacePathRegexMiddleware(string Name, string Regex, string Replacement) : TraefikRoutingConfigMiddleware(Name)
{
    public string Regex { get; init; } = Regex;
    public string Replacement { get; init; } = Replacement;
}
