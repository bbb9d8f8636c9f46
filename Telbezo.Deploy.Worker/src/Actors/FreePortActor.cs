using System.Net;
using System.Net.Sockets;
using Proto;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors;

/// <summary>
/// Hands out free TCP ports; a port is handed out once per worker run, because it is only bound
/// later when the product starts.
/// </summary>
public class FreePortActor(ILogger<FreePortActor> logger) : IActor
{
    private readonly ILogger<FreePortActor> _logger = logger;
    private readonly HashSet<int> _handedOut = [];

    public Task ReceiveAsync(IContext context)
    {
        if (context.Message is GetFreePort)
        {
            context.Respond(new GetFreePortResponse(NextFreePort()));
        }
        return Task.CompletedTask;
    }

    private int NextFreePort()
    {
        while (true)
        {
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            if (_handedOut.Add(port))
            {
                _logger?.LogDebug("FreePort {port}", port);
                return port;
            }
        }
    }
}
