using System.Collections.Concurrent;
using Proto;
using Telbezo.Deploy.Actors;

namespace Telbezo.Deploy.App;

/// <summary>
/// The UI's way into the server's ActorSystem. Keeps the connected clients by name as the client
/// coordinator publishes them (UpdateClient on the EventStream) and raises ClientsChanged.
/// </summary>
public class Intercom
{
    private readonly ConcurrentDictionary<string, ClientInfo> _clients = new();

    public Intercom(ActorSystem system)
    {
        System = system;
        System.EventStream.Subscribe<UpdateClient>(OnUpdateClient);
    }

    public ActorSystem System { get; }

    public ClientInfo[] Clients => _clients.Values.OrderBy(x => x.Name).ToArray();

    public event EventHandler? ClientsChanged;

    private void OnUpdateClient(UpdateClient update)
    {
        if (update.Removed)
        {
            _clients.TryRemove(update.ClientInfo.Name, out _);
        }
        else
        {
            _clients[update.ClientInfo.Name] = update.ClientInfo;
        }

        ClientsChanged?.Invoke(this, EventArgs.Empty);
    }
}
