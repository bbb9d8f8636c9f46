/*
 * Mutable classes that mirror a Traefik dynamic configuration: routers, services and middlewares
 * are keyed by name, and a router refers to its service and middlewares by those names.
 */
using System.Collections.Generic;

namespace Telbezo.Deploy.Traefik;

public class TraefikRequestsConfig
{
    public Dictionary<string, TraefikRouter> Routers { get; set; } = new();
    public Dictionary<string, TraefikService> Services { get; set; } = new();
    public Dictionary<string, TraefikMiddleware> Middlewares { get; set; } = new();
}

public class TraefikRouter
{
    public string Service { get; set; } = string.Empty;
    public string Rule { get; set; } = string.Empty;
    public List<string> Entrypoints { get; set; } = new();
    public List<string> Middlewares { get; set; } = new();

    /// <summary>
    /// Null means the router has no TLS section, unlike the collections, which start empty.
    /// </summary>
    public TraefikTlsConfig? Tls { get; set; }
}

public class TraefikTlsConfig
{
    public bool Passthrough;
}
