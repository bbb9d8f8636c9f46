/*
 * Adds chainable helpers to RunProcessConfig. One turns on sudo, and one turns a config into the
 * file name, arguments and working directory to start. Three more read a tool's console lines to
 * decide success or failure, because the exit code can't be relied on. Each handler setter
 * overwrites OutputHandler, so only the last one set stays. The NSSM and Topshelf handlers keep
 * flags in their closure, so their state lasts across all lines passed to that handler.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Telbezo.Deploy;

public static class RunProcessConfigExtensions
{
    /// <summary>
    /// Changes the given instance and returns it, so calls can be chained.
    /// </summary>
    public static RunProcessConfig WithSudo(this RunProcessConfig config)
    {
        config.AsSudo = true;
        return config;
    }

    /// <summary>
    /// On Linux with AsSudo, FileName "systemctl" and Parameters ["restart","x"] give
    /// ("/usr/bin/sudo", ["systemctl","restart","x"], WorkingDirectory). Elsewhere AsSudo is
    /// ignored and FileName runs directly; a null WorkingDirectory becomes empty.
    /// </summary>
    public static (string FileName, string[] Parameters, string WorkingDirectory) GetProcessInfo(this RunProcessConfig config)
    {
        var plist = new List<string>();

        if (config.AsSudo && RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            plist.Add(config.FileName);
        }

        foreach (var p in config.Parameters) plist.Add(p);

        return (
            (config.AsSudo && RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "/usr/bin/sudo" : config.FileName),
            plist.ToArray(),
            config.WorkingDirectory ?? string.Empty);
    }

    /// <summary>
    /// Sadly, the exit has does not match the return code of the process. Use this extension to generate a method
    /// which evalutes all system messages
    /// </summary>
    public static RunProcessConfig Add_SC_Outputhandler(this RunProcessConfig config, Action<bool> onSuccessOrFailure, Action<string> onErrorMessage)
    {
        // Matches lines such as "[SC] StartService FAILED 1056:", capturing the command and the
        // word after it as the token, here FAILED.
        var regex = new Regex("\\[SC\\] (?<command>\\w+) (?<token>\\w+)");
        
        string[] successToken = ["ERFOLG", "SUCCESS"];
        string[] errorToken   = ["FEHLER", "ERROR", "FAILURE", "FAILED"];

        config.OutputHandler = msg =>
        {
            bool foundError = false;

            if (!string.IsNullOrEmpty(msg))
            {
                if (foundError)
                {
                    onErrorMessage?.Invoke(msg);
                }
                else
                {
                    var match = regex.Match(msg);

                    if (match.Success)
                    {
                        // Tokens are compared case-insensitively against both word lists. A
                        // success token reports true. An error token reports the line and then
                        // false. Any other token only reports the line as unknown, and lines
                        // without the [SC] prefix are ignored.
                        var token = match.Groups["token"].Value;

                        if (successToken.Contains(token, StringComparer.OrdinalIgnoreCase))
                        {
                            onSuccessOrFailure?.Invoke(true);
                        }
                        else if (errorToken.Contains(token, StringComparer.OrdinalIgnoreCase))
                        {
                            onErrorMessage?.Invoke($"Failed with error: {msg}");
                            onSuccessOrFailure?.Invoke(false); // message can't be better than 'false'
                        }
                        else
                        {
                            // Unkown!
                            onErrorMessage?.Invoke($"unknown Message: {msg}");
                        }
                    }
                    else
                    {
                        // simply ignore
                    }
                }
            }

        };

        return config;
    }

    /// <summary>
    /// Nssm does not provide a valid exitcode
    /// </summary>
    public static RunProcessConfig Add_NSSM_Outputhandler(this RunProcessConfig config, Action<bool> onSuccessOrFailure, Action<string> onErrorMessage)
    {
        // After a success line, every later line is ignored. After an error line, every later
        // non-empty line goes to onErrorMessage.
        bool foundError = false;
        bool foundSuccess = false;

        Regex[] successPattern =
        [
            new(@"\bsuccessfully\b", RegexOptions.IgnoreCase),
        ];

        Regex[] errorPattern =
        [
            new(@"\bError\b", RegexOptions.IgnoreCase),
            new(@"\bInvalid\b", RegexOptions.IgnoreCase),
        ];

        config.OutputHandler = msg =>
        {
            // Success is tested before error, so a line containing both "successfully" and "error"
            // counts as success.
            if (!foundSuccess && !string.IsNullOrEmpty(msg))
            {
                if (foundError)
                {
                    onErrorMessage?.Invoke(msg);
                }
                else if (successPattern.Where(x => x.IsMatch(msg)).Any())
                {
                    onSuccessOrFailure?.Invoke(true);
                    foundSuccess = true;
                }
                else if (errorPattern.Where(x => x.IsMatch(msg)).Any())
                {
                    // false is reported before the line that caused it.
                    onSuccessOrFailure?.Invoke(false);
                    onErrorMessage?.Invoke(msg);
                    foundError = true;
                }
            }
        };

        return config;
    }

    public static RunProcessConfig Add_Topshelf_Outputhandler(this RunProcessConfig config, Action onError, Action<string> onErrorMessage)
    {
        bool foundError = false;

        // The word boundaries make ERR a whole word: "[ERR] failed" matches, "ERROR" does not.
        Regex[] errorPattern =
        [
            new(@"\bERR\b", RegexOptions.IgnoreCase),
        ];

        // onError fires once, on the first matching line; that line and every later non-empty line
        // go to onErrorMessage.
        config.OutputHandler = msg =>
        {
            if (!string.IsNullOrEmpty(msg))
            {
                if (foundError)
                {
                    onErrorMessage?.Invoke(msg);
                }
                else if (errorPattern.Where(x => x.IsMatch(msg)).Any())
                {
                    onError?.Invoke();
                    onErrorMessage?.Invoke(msg);
                    foundError = true;
                }
            }
        };

        return config;
    }
}
