/*
 * Mutable property classes that model Traefik service and middleware definitions. A service can
 * hold a load balancer of servers and a weighted set of named services with optional cookie
 * stickiness, and a middleware can hold a strip-prefix list and a regex path replacement. Arrays
 * and strings start empty rather than null. The nested service, middleware and sticky objects stay
 * null until they are assigned.
 */
using Telbezo.Deploy.Messages;
using System;

namespace Telbezo.Deploy.Traefik;

public class TraefikService
{
	public TraefikLoadBalancer LoadBalancer { get; set; }

	public TraefikWeighted Weighted { get; set; }
}

public class TraefikMiddleware
{
	public TraefikMiddlewareStripPrefix StripPrefix { get; set; }

	public TraefikMiddlewareReplacePathRegex ReplacePathRegex { get; set; }
}

public class TraefikMiddlewareStripPrefix
{
	public string[] Prefixes { get; set; } = Array.Empty<string>();
}

public class TraefikMiddlewareReplacePathRegex
{
	public string Regex { get; set; } = string.Empty;

	public string Replacement { get; set; } = string.Empty;
}

public class TraefikSticky
{
	public TraefikStickyCookie Cookie { get; set; } = new TraefikStickyCookie();

	/// <summary>
	/// Builds a stickiness setting whose cookie carries the given name.
	/// </summary>
	public static TraefikSticky ForCookie(string name)
	{
		TraefikSticky sticky = new TraefikSticky();
		sticky.Cookie.Name = name;
		return sticky;
	}
}

public class TraefikStickyCookie
{
	public string Name { get; set; } = string.Empty;
}

public class TraefikWeighted
{
	public TraefikSticky Sticky { get; set; }

	public TraefikWeightedService[] Services { get; set; } = Array.Empty<TraefikWeightedService>();
}

public class TraefikWeightedService
{
	public int Weight { get; set; }

	public string Name { get; set; } = string.Empty;
}

public class TraefikLoadBalancer
{
	public TraefikLoadBalancerServer[] Servers { get; set; } = Array.Empty<TraefikLoadBalancerServer>();
}
