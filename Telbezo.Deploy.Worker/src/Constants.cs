/*
 * Shared constants for the worker: the log-context key that ClientDeploySystemLoggingAdaptorSink
 * reads for client names, and timeouts for server calls, HTTP, processes and thread-pool
 * statistics.
 */
using OneOf;

namespace Telbezo.Deploy.Worker;

public static class Constants
{
    public const string LogContextClientName = "clientname";

    public static TimeSpan ActorTimeServer_30Sec = TimeSpan.FromSeconds(30);

    public static TimeSpan ActorTimeServer_5Mins = TimeSpan.FromMinutes(5);

    public static TimeSpan ActorTimeServer_10Mins = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Maximum runtime for Execute
    /// </summary>
    public static TimeSpan RunProcessTimeout = TimeSpan.FromSeconds(60);

    public static TimeSpan HttpClientTimeout = TimeSpan.FromSeconds(15);
    public static TimeSpan HttpClientDownloadTimeout = TimeSpan.FromMinutes(10);

    public static TimeSpan ThreadPoolStatsTimeout = TimeSpan.FromSeconds(2);

    /// <summary>
    /// One ErrorResponse instance shared by every reference to this field.
    /// </summary>
    public static ErrorResponse NeedToLodctrError = new ErrorResponse("Need to rebuild performance counter setting");
}
