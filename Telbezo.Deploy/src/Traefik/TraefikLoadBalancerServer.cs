/*
 * Turns one routing endpoint into a Traefik load-balancer server entry, setting Address for TCP
 * routes and Url for HTTP routes.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telbezo.Deploy.Traefik;

[SuppressMessage("Design", "MA0048:File name must match type name", Justification = "Aus Deinem bestehenden Code")]
public class TraefikLoadBalancerServer
{
	public string? Url { get; set; }
	public string? Address { get; set; }

	public static TraefikLoadBalancerServer Create(TraefikRoutingType type, TraefikRoutingConfigEndpoint endpoint)
	{
		return type switch
		{
			TraefikRoutingType.Tcp => new TraefikLoadBalancerServer
			{
				Address = endpoint.Url
			},
			TraefikRoutingType.Http => new TraefikLoadBalancerServer
			{
				Url = (endpoint.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase)
					? endpoint.Url
					: "http://" + endpoint.Url)
			},
			_ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
		};
	}
}
