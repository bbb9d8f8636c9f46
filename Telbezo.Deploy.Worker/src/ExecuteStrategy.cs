using System.Diagnostics;
using System.Text;

namespace Telbezo.Deploy.Worker;

/// <summary>
/// Runs one external process as a RunProcessConfig describes it. Parameters are joined with spaces
/// into one command line, so an entry such as "--logfile path" reaches the process as two arguments.
/// </summary>
public class ExecuteStrategy
{
    private readonly ILogger _logger;

    public ExecuteStrategy(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// success: started and, unless SkipValidateExitCode, exited with 0 within CancelAfter.
    /// info: the standard output when ReturnMessages is set. error: the error output, or why it failed.
    /// </summary>
    public async Task<(bool success, string info, string error)> RunProcess(RunProcessConfig config)
    {
        var (fileName, parameters, workingDirectory) = config.GetProcessInfo();
        // A bare file name is taken from the working directory when it lies there.
        if (!string.IsNullOrEmpty(workingDirectory) && !Path.IsPathRooted(config.FileName) && File.Exists(Path.Combine(workingDirectory, config.FileName)))
        {
            var local = Path.Combine(workingDirectory, config.FileName);
            if (fileName == config.FileName)
                fileName = local;
            else
                parameters[0] = local;
        }

        var startInfo = new ProcessStartInfo(fileName, string.Join(" ", parameters))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = workingDirectory,
        };
        foreach (var env in config.Envs)
        {
            startInfo.Environment[env.Key] = env.Value;
        }

        var info = new StringBuilder();
        var error = new StringBuilder();
        var process = new Process { StartInfo = startInfo };
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null)
                return;
            config.OutputHandler?.Invoke(e.Data);
            if (config.ReturnMessages)
                lock (info) info.AppendLine(e.Data);
        };
        process.ErrorDataReceived += (_, e) =>
        {
            if (e.Data == null)
                return;
            config.OutputHandler?.Invoke(e.Data);
            lock (error) error.AppendLine(e.Data);
        };

        _logger?.LogDebug("RunProcess {file} {arguments}", startInfo.FileName, startInfo.Arguments);
        try
        {
            process.Start();
        }
        catch (Exception ex)
        {
            _logger?.LogError("RunProcess {file}: {error}", startInfo.FileName, ex.Message);
            process.Dispose();
            return (false, string.Empty, ex.Message);
        }
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        // The process keeps running and its output is still read; the exit code is unknown.
        if (config.SkipWaitForExit)
        {
            return (true, string.Empty, string.Empty);
        }

        using (process)
        {
            using var cts = new CancellationTokenSource(config.CancelAfter);
            try
            {
                await process.WaitForExitAsync(cts.Token);
            }
            catch (OperationCanceledException)
            {
                _logger?.LogWarning("RunProcess {file}: timeout after {timeout}", startInfo.FileName, config.CancelAfter);
                try
                {
                    process.Kill(entireProcessTree: true);
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning("RunProcess kill: {error}", ex.Message);
                }
                lock (info) lock (error)
                    return (false, info.ToString(), $"Timeout after {config.CancelAfter}. {error}".Trim());
            }

            var exitCode = process.ExitCode;
            var success = config.SkipValidateExitCode || exitCode == 0;
            lock (info) lock (error)
            {
                var errorText = error.ToString();
                if (!success && string.IsNullOrEmpty(errorText))
                    errorText = $"Exit code {exitCode}";
                return (success, info.ToString(), errorText);
            }
        }
    }
}
