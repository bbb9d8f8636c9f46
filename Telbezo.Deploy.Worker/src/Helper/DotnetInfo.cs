using OneOf;

namespace Telbezo.Deploy.Worker;

public static class DotnetInfo
{
    /// <summary>
    /// Runs `dotnet --info` and returns its output, or the error when it fails.
    /// </summary>
    public static async Task<OneOf<string, ErrorResponse>> GetDotnetInfoResponse(ILogger logger)
    {
        var (success, info, error) = await new ExecuteStrategy(logger).RunProcess(new RunProcessConfig("dotnet", "--info") { ReturnMessages = true });
        if (!success)
        {
            logger?.LogWarning("dotnet --info: {error}", error);
            return new ErrorResponse(string.IsNullOrEmpty(error) ? "dotnet --info failed" : error);
        }
        return info;
    }
}
