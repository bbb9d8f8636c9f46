/*
 * Turns routing entries into a Traefik dynamic configuration and returns it as YAML. ToYml sends
 * each entry to the Http or Tcp section by its type. For that section it adds a router, then the
 * services, then the middlewares; the middleware step looks up the router added just before, so
 * the order matters. Router and service names are built from the entry name plus a fixed suffix,
 * which is how a router finds its service. Sections left without routers are dropped before
 * serializing.
 */
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Telbezo.Deploy.Traefik;

public static class TraefikHttpConfigEntryExtensions
{
    /// <summary>
    /// Appends "-service" unless the name already ends with it, ignoring case: "shop" becomes
    /// "shop-service", while "Shop-Service" stays as it is. AddRouter and AddServices both use it,
    /// so the router's service reference matches the registered key.
    /// </summary>
    private static string GetServiceName(TraefikRoutingConfigEntry entry)
    {
        if (entry.Name.EndsWith("-service", StringComparison.OrdinalIgnoreCase))
        {
            return entry.Name;
        }

        return $"{entry.Name}-service";
    }

    private static string GetMiddlewareName(TraefikRoutingConfigEntry entry)
    {
        if (entry.Name.EndsWith("-middleware", StringComparison.OrdinalIgnoreCase))
        {
            return entry.Name;
        }

        return $"{entry.Name}-middleware";
    }

    /// <summary>
    /// Names one per-version service behind a sticky weighted service; dots become underscores, so
    /// entry "shop" with version "1.2.3" gives "shop-service-1_2_3".
    /// </summary>
    private static string GetWeightedServiceName(TraefikRoutingConfigEntry entry, string version)
    {
        return $"{GetServiceName(entry)}-{version.Replace(".", "_")}";
    }

    private static string GetRouterName(TraefikRoutingConfigEntry entry)
    {
        if (entry.Name.EndsWith("-router", StringComparison.OrdinalIgnoreCase))
        {
            return entry.Name;
        }

        return $"{entry.Name}-router";
    }

    /// <summary>
    /// Each entry gets one router under its GetRouterName key, pointing to GetServiceName and
    /// carrying the entry's rule unchanged.
    /// </summary>
    private static void AddRouter(TraefikRequestsConfig config, TraefikRoutingConfigEntry entry)
    {
        // Everything should always serve only through HTTPS
        var router = new TraefikRouter()
        {
            Rule = entry.Rule,
            Service = GetServiceName(entry),
            Entrypoints = new List<string>() { "websecure" },
            Tls = new TraefikTlsConfig()
        };

        // TCP entries swap the empty TLS block for one with passthrough, so the encrypted
        // connection is forwarded to the backend rather than terminated at the entry point.
        if (entry.Type is TraefikRoutingType.Tcp)
        {
            router.Tls = new TraefikTlsConfig()
            {
                Passthrough = true
            };
        }
        
        config.Routers.Add(GetRouterName(entry), router);
    }

    private static void AddServices(TraefikRequestsConfig config, TraefikRoutingConfigEntry entry)
    {
        // Skip if no endpoints configured
        if (entry.Endpoints.Length == 0)
        {
            return;
        }

        // Router always operates with a service and only one service can be specified
        // So this will serve as a single service even if we have multiple targets
        // But we need weighted load balancer to support "sticky" sessions
        // Weighted load balancer is operating with multiple unknown services which need to be also configured
        if (String.IsNullOrEmpty(entry.StickySessionName))
        {
            // Without a sticky session name only the first endpoint becomes a server; with three
            // endpoints the second and third do not appear in the output.
            var service = new TraefikService()
            {
                LoadBalancer = new TraefikLoadBalancer()
                {
                    Servers = [TraefikLoadBalancerServer.Create(entry.Type, entry.Endpoints[0])]
                },
            };

            config.Services.Add(GetServiceName(entry), service);
            
            return;
        }

        // The largest version string by the default string comparison counts as the main version;
        // with versions "1.2" and "1.3" it is "1.3".
        var version = entry.Endpoints.Select(x => x.Version).Max() ?? string.Empty;
        
        foreach (var endpoint in entry.Endpoints)
        {
            var service = new TraefikService()
            {
                LoadBalancer = new TraefikLoadBalancer()
                {
                    Servers = [TraefikLoadBalancerServer.Create(entry.Type, endpoint)]
                }
            };
            
            // Each endpoint becomes its own one-server service keyed by its version, so the
            // weighted service below can address endpoints one by one.
            config.Services.Add(GetWeightedServiceName(entry, endpoint.Version), service);
        }
        
        // Example: entry "shop", sticky name "sid" and versions "1.2" and "1.3" give weight 1 to
        // "shop-service-1_2" and 1000 to "shop-service-1_3". About 1000 in 1001 new sessions then
        // go to 1.3, and the cookie keeps a session on its first pick. Every endpoint whose
        // version equals the main one gets 1000.
        var weightedService = new TraefikService()
        {
            Weighted = new TraefikWeighted()
            {
                Sticky = TraefikSticky.ForCookie(entry.StickySessionName),
                Services = entry.Endpoints.Select(x => new TraefikWeightedService()
                {
                    Name = GetWeightedServiceName(entry, x.Version),
                    // Max weight always goes to the main (newest) version
                    Weight = x.Version == version ? 1000 : 1
                }).ToArray()
            }
        };
        
        // The weighted service takes the plain service name, the one the router refers to, so
        // requests enter through it.
        config.Services.Add(GetServiceName(entry), weightedService);
    }

    /// <summary>
    /// Each handled middleware is registered under its own Name and appended to this entry's router
    /// in the given order; other middleware types match no case and are left out.
    /// </summary>
    private static void AddMiddlewares(TraefikRequestsConfig config, TraefikRoutingConfigEntry entry)
    {
        if (entry.Middlewares is null || entry.Middlewares.Length == 0)
        {
            return;
        }

        // Now only add the ones I know are supported for deployment
        foreach (var middleware in entry.Middlewares)
        {
            switch (middleware)
            {
                case TraefikRoutingConfigStripPrefixMiddleware stripPrefix:
                    var stripPrefixMiddleware = new TraefikMiddleware()
                    {
                        StripPrefix = new TraefikMiddlewareStripPrefix()
                        {
                            Prefixes = stripPrefix.Prefixes
                        }
                    };
                    
                    // The indexer lookup needs AddRouter to have run for this entry in the same
                    // section, which the call order in ToYml provides.
                    var stripPrefixrouter = config.Routers[GetRouterName(entry)];
                    
                    stripPrefixrouter.Middlewares.Add(middleware.Name);

                    config.Middlewares.Add(middleware.Name, stripPrefixMiddleware);
                    break;
                    
                case TraefikRoutingConfigReplacePathRegexMiddleware replacePathRegex:
                    var replacePathRegexMiddleware = new TraefikMiddleware()
                    {
                        ReplacePathRegex = new TraefikMiddlewareReplacePathRegex()
                        {
                            Regex = replacePathRegex.Regex,
                            Replacement = replacePathRegex.Replacement
                        }
                    };
                    
                    var replacePathRegexrouter = config.Routers[GetRouterName(entry)];
                    
                    replacePathRegexrouter.Middlewares.Add(middleware.Name);

                    config.Middlewares.Add(middleware.Name, replacePathRegexMiddleware);
                    break;
            }
        }
    }

    /// <summary>
    /// Generates the traefik configuration for all entries in the collection and serializes it to YAML.
    /// Type Http or TCP is taken from the type of the entry.
    /// </summary>
    public static string ToYml(this IEnumerable<TraefikRoutingConfigEntry> entries)
    {
        var config = new TraefikConfig
        {
            Http = new TraefikRequestsConfig(),
            Tcp = new TraefikRequestsConfig()
        };

        // Entries whose type is neither Http nor Tcp fail both checks and add nothing.
        foreach (var entry in entries)
        {
            // Store in the correct section
            if (entry.Type is TraefikRoutingType.Http)
            {
                TraefikHttpConfigEntryExtensions.AddRouter(config.Http, entry);
                TraefikHttpConfigEntryExtensions.AddServices(config.Http, entry);
                TraefikHttpConfigEntryExtensions.AddMiddlewares(config.Http, entry);
            }
            else
            {
                if (entry.Type is TraefikRoutingType.Tcp)
                {
                    TraefikHttpConfigEntryExtensions.AddRouter(config.Tcp, entry);
                    TraefikHttpConfigEntryExtensions.AddServices(config.Tcp, entry);
                    TraefikHttpConfigEntryExtensions.AddMiddlewares(config.Tcp, entry);
                }
            }
        }

        // A section with no routers becomes null, and OmitNull then drops its key; input with only
        // HTTP entries yields no tcp section.
        if (config.Http.Routers.Count == 0)
        {
            config.Http = null;
        }

        if (config.Tcp.Routers.Count == 0)
        {
            config.Tcp = null;
        }
        
        // Serialize config to YAML and return
        var serializer = new SerializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull | DefaultValuesHandling.OmitDefaults | DefaultValuesHandling.OmitEmptyCollections)
            .Build();
        
        // The serializer writes camel-case keys and leaves out nulls, default values and empty
        // collections, so unset optional fields do not appear.
        var yaml = serializer.Serialize(config);

        return yaml ?? string.Empty;
    }
}
