using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Worker;

public static class ServiceStateParser
{
    /// <summary>
    /// Maps a state word of the deploy tool (Running, Stopped, Failed; case ignored) to ServiceState;
    /// anything else is Unspecified.
    /// </summary>
    public static ServiceState Parse(string state)
    {
        return state?.Trim().ToLowerInvariant() switch
        {
            "running" => ServiceState.Running,
            "stopped" => ServiceState.Stopped,
            "failed" => ServiceState.Failed,
            _ => ServiceState.Unspecified,
        };
    }
}
