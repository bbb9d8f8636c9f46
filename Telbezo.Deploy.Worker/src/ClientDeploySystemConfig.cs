/*
 * Holds the worker's connection and timing settings. ServerAddress turns any input into an https
 * URL with an explicit port, and the two Get…Intervall methods turn minute settings into randomly
 * jittered waits.
 */
namespace Telbezo.Deploy.Worker;

public class ClientDeploySystemConfig
{
    private string _serverAddress = string.Empty;

    public string Path { get; set; } = string.Empty;

    public string ServerAddress
    {
        get => _serverAddress;
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                _serverAddress = string.Empty;
                return;
            }

            var fullValue = value;
            if (!string.IsNullOrEmpty(fullValue) && !fullValue.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                fullValue = $"https://{fullValue}";
            }

            // Input that cannot be parsed yields an empty string, and the later length check
            // leaves it empty.
            _serverAddress = Uri.TryCreate(fullValue, UriKind.Absolute, out var uri) ? uri.ToString() : string.Empty;

            // URI von GenerateTokenHandler hat am Ende einen /, hier ist er ggf. ungültig
            if (_serverAddress.EndsWith('/'))
            {
                _serverAddress = _serverAddress[..^1];
            }

            if (_serverAddress.Length > 8 && !_serverAddress[8..].Contains(':'))
            {
                // notwendig: Sonst Exception: "first line is too long"
                _serverAddress += ":443";
            }
        }
    }

    public string Token { get; set; } = string.Empty;

    public int DeployInterval { get; set; } = 75;

    public int RestartInterval { get; set; } = 600;

    public bool RestartOnFailure { get; set; } = true;

    public TimeSpan RestartOnFailureDelayInSeconds { get; set; } = TimeSpan.FromSeconds(59);

    public TimeSpan GetRestartIntervall()
    {
        // NextSingle returns a value in [0,1), so factor runs from 0.75 to just under 1.25. With
        // the default 600 minutes, the wait falls between 450 and about 750 minutes.
        var factor = 0.75 + (new Random().NextSingle() * 0.5); // 0.75..1.25

        var intervall = TimeSpan.FromMinutes(factor * RestartInterval);
        // A zero setting, or a result above five days, falls back to the plain setting without
        // jitter.
        if (intervall == TimeSpan.Zero || intervall > TimeSpan.FromDays(5))
        {
            // Sollte nicht passieren....
            intervall = TimeSpan.FromMinutes(RestartInterval);
        }

        return intervall;
    }

    public TimeSpan GetDeployIntervall()
    {
        var factor = 0.75 + (new Random().NextSingle() * 0.5); // 0.75..1.25

        // With the default 75 minutes, the wait lies between about 56 and 94 minutes; the fallback
        // cap here is five hours.
        var intervall = TimeSpan.FromMinutes(factor * DeployInterval);
        if (intervall == TimeSpan.Zero || intervall > TimeSpan.FromHours(5))
        {
            // Sollte nicht passieren....
            intervall = TimeSpan.FromMinutes(DeployInterval);
        }

        return intervall;
    }
}
