/*
 * Runs a deploy executable found under a given path and turns its log file into a result. Execute
 * checks that the deploy file exists and marks it executable on Linux. It then runs it, through
 * sudo when WithSudo is set, with an extra --logfile argument pointing at a fresh temp file.
 * Finally it reads that log and hands it to an optional analyser. The bool overload plugs in
 * ProcessLogContent, which strips ANSI codes, drops noise lines and logs any [ERR] lines as
 * errors.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using OneOf;
using Telbezo.Deploy.Worker.Actors;
using Telbezo.Deploy.Worker.Helper;

namespace Telbezo.Deploy.Worker;

public class DeployExecutionStrategy
{
    private readonly ILogger<DeployExecutionStrategy> _logger;

    public DeployExecutionStrategy(ILogger<DeployExecutionStrategy> logger)
    {
        _logger = logger;
        // Sudo is on by default; callers turn it off through the property.
        WithSudo = true;
    }

    public bool WithSudo { get; set; }
    public bool SkipValidateExitCode { get; set; }

    public async Task<OneOf<string, ErrorResponse>> Execute(string path, Func<string, string?>? analyser, params string[] arguments)
    {
        // check deploy
        var deployFileName = DeployConstants.GetDeployFileName(path);
        if (File.Exists(deployFileName) == false)
        {
            var error = "failed to get deployFileName from " + path;
            _logger.LogError("Execute {error}", error);
            return new ErrorResponse(error);
        }

        _logger.LogInformation("Deploy {arguments} {path}", string.Join(",", arguments), path);
        var execStrategy = new ExecuteStrategy(_logger);
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            _logger.LogDebug("chmod +x");
            // The chmod result is not checked, and this call runs through sudo regardless of
            // WithSudo.
            var config2 = new RunProcessConfig("chmod", ["+x", deployFileName]) { CancelAfter = TimeSpan.FromMinutes(5) }.WithSudo();
            await execStrategy.RunProcess(config2);
        }

        var argList = arguments.ToList();
        var tempLog = Path.GetTempFileName();
        // The flag and the path are appended as one argument string.
        argList.Add("--logfile " + tempLog);

        RunProcessConfig config;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            config = new RunProcessConfig(deployFileName, argList.ToArray());
        }
        else
        {
            config = new RunProcessConfig(deployFileName, argList.ToArray());
        }

        if (WithSudo)
        {
            config = config.WithSudo();
        }

        // Both limits are set after WithSudo so that they apply to the config that actually runs.
        config.SkipValidateExitCode = SkipValidateExitCode;
        config.CancelAfter = TimeSpan.FromMinutes(5);

        (bool success, string text, string error) results;
        try
        {
            results = await execStrategy.RunProcess(config);
        }
        catch (Exception e)
        {
            // A process run that throws ends here: the temp log is deleted and only the innermost
            // exception's message is returned.
            _logger.LogError(e, "deploy");
            File.Delete(tempLog);
            return new ErrorResponse(e.GetBaseException().Message);
        }

        // read log
        var logContent = await DeployActor.SafelyReadLogFile(tempLog, _logger);

        // An empty or unreadable log is returned as an error even when the process itself
        // finished.
        if (string.IsNullOrEmpty(logContent))
        {
            return new ErrorResponse("no logContent");
        }

        // Without an analyser the result is an empty string.
        return analyser?.Invoke(logContent) ?? string.Empty;
    }

    public async Task<OneOf<bool, ErrorResponse>> Execute(string path, params string[] arguments)
    {
        var result = await Execute(path, content =>
        {
            ProcessLogContent(content, _logger);
            return string.Empty;
        }, arguments);

        // Any non-empty log counts as success here, because ProcessLogContent only logs [ERR]
        // lines and the analyser output is discarded.
        return result.IsT1 ? result.AsT1 : true;
    }

    /// <summary>
    /// Matches ANSI escape sequences such as colour codes. For example, "\x1B[32m[INF] done"
    /// becomes "[INF] done".
    /// </summary>
    private static readonly Regex AnsiPattern = new(@"\x1B\[[0-9;?]*[A-Za-z]", RegexOptions.Compiled);

    /// <summary>
    /// Lines matching any of these are left out of the logged content and never count as errors.
    /// </summary>
    private static readonly Regex[] SkipPatterns =
    {
        new(@"\[DEB\] Registering task:"),
        new(@"\[VER\] Finished executing task:"),
        new(@"\[VER\] Completed in :"),
        new(@"\[DEB\] NuGet Config not specified\."),
        new(@"^=+\s*$"),
        new(@"^-+\s*$"),
        new(@"^Total:"),
        new(@"^Task ")
    };

    private static readonly Regex ErrorPattern = new(@"\[ERR\] (?<error>.+)");

    internal static void ProcessLogContent(string logContent, ILogger logger)
    {
        if (string.IsNullOrEmpty(logContent))
        {
            logger?.LogWarning("no logContent");
            return;
        }

        var noAnsi = AnsiPattern.Replace(logContent, string.Empty);
        // Splits on all three newline styles and drops empty lines.
        var lines = noAnsi.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

        var lineList = new List<string>();
        var errorBuilder = new StringBuilder();

        foreach (var raw in lines)
        {
            var line = raw.Trim();

            // Skip-Muster prüfen
            if (SkipPatterns.Any(x => x.IsMatch(line)))
            {
                continue;
            }

            lineList.Add(line);
            if (ErrorPattern.IsMatch(line))
            {
                errorBuilder.AppendLine(line);
            }
        }

        // With errors, the full filtered content is logged at Information and the [ERR] lines at
        // Error. Otherwise, every filtered line except the last ten goes to Debug.
        if (errorBuilder.Length > 0)
        {
            logger?.LogInformation("DeployContent: {content}", string.Join(Environment.NewLine, lineList));
            logger?.LogError("DeployError: {error}", errorBuilder.ToString());
        }
        else
        {
            logger?.LogDebug("DeployContent: {content}", string.Join(Environment.NewLine, lineList.SkipLast(10)));
        }
    }
}
