namespace Telbezo.Deploy;

/// <summary>
/// Describes one external process run. Parameters keep their given order and are passed after
/// FileName.
/// </summary>
public class RunProcessConfig(string fileName, params string[] parameters)
{
    public string FileName { get; } = fileName;

    public string[] Parameters { get; } = parameters;

    public string WorkingDirectory { get; set; } = string.Empty;

    public Action<string> OutputHandler { get; set; } = _ => { };

    /// <summary>
    /// Defaults to 30 seconds.
    /// </summary>
    public TimeSpan CancelAfter { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// When true when executes the command under linux with 'super user do'
    /// </summary>
    public bool AsSudo { get; set; }

    public Dictionary<string, string> Envs { get; init; } = new Dictionary<string, string>();

    /// <summary>
    /// When true output messages will be returned on result of the task.
    /// Remark: Depending on the number of messages this will consumes a lot of memory.
    /// </summary>
    public bool ReturnMessages { get; set; }

    /// <summary>
    /// When true than the process won't wait for exit.
    /// When this happens, an incorrect exit code may be returned.
    /// </summary>
    public bool SkipWaitForExit { get; set; }

    public bool SkipValidateExitCode { get; set; }
}
