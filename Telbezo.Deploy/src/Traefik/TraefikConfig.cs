/*
 * Pairs HTTP and TCP Traefik request settings, each initialized to a new instance so neither
 * starts out null.
 */
namespace Telbezo.Deploy.Traefik;

public class TraefikConfig
{
	public TraefikRequestsConfig Http { get; set; } = new TraefikRequestsConfig();

	public TraefikRequestsConfig Tcp { get; set; } = new TraefikRequestsConfig();
}
