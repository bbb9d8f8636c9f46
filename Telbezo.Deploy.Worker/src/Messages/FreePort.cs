/*
 * The request and reply that FreePortActor exchanges for one TCP port.
 */
namespace Telbezo.Deploy.Worker.Messages;

internal record GetFreePort;

internal record GetFreePortResponse(int Port);
