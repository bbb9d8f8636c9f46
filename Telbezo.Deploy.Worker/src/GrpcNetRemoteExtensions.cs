using Proto.Remote;

namespace Telbezo.Deploy.Worker;

public static class GrpcNetRemoteExtensions
{
    /// <summary>
    /// A remote configuration that uses the Grpc.Net library for communication between remote hosts.
    /// </summary>
    /// <param name="config">The configuration to extend.</param>
    /// <param name="useHttps">Whether to use https or http for the remoting channel.</param>
    public static RemoteConfig UseHttps(this RemoteConfig config, bool useHttps = true) =>
        config with { UseHttps = useHttps };
}
