/*
 * Routing kinds for Traefik; None, being first, is the zero default.
 */
namespace Telbezo.Deploy.Traefik;

public enum TraefikRoutingType
{
    None,
    Tcp,
    Http
}
