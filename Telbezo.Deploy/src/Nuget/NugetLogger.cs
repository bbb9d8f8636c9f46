/*
 * Adapts NuGet client logging to a Microsoft.Extensions.Logging logger, so NuGet operations given
 * this class write into the host's log. Messages are forwarded synchronously, and NuGet's levels
 * are mapped onto the host's levels, with the lower-detail NuGet levels all landing on Debug.
 */
using Microsoft.Extensions.Logging;
using NuGet.Common;
using System.Threading.Tasks;

namespace Telbezo.Deploy.Nuget
{
    public class NugetLogger : LoggerBase
    {
        /// <summary>
        /// May be null, in which case every message is dropped.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger? _logger;

        public NugetLogger(Microsoft.Extensions.Logging.ILogger? logger)
        {
            this._logger = logger;
        }

        public override void Log(ILogMessage message)
        {
            if (message is not null)
            {
                _logger?.Log(GetLogLevel(message.Level), message.Message);
            }
        }

        /// <summary>
        /// Completes synchronously: the message is written before the already finished task is
        /// returned.
        /// </summary>
        public override Task LogAsync(ILogMessage message)
        {
            if (message is not null)
            {
                Log(message);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Verbose, Debug and Minimal all map to Debug, and any unlisted value also falls back to
        /// Debug; for example a NuGet Minimal message is logged at Debug, not Information.
        /// </summary>
        private static Microsoft.Extensions.Logging.LogLevel GetLogLevel(NuGet.Common.LogLevel logLevel)
        {
            return logLevel switch
            {
                NuGet.Common.LogLevel.Verbose => Microsoft.Extensions.Logging.LogLevel.Debug,
                NuGet.Common.LogLevel.Debug => Microsoft.Extensions.Logging.LogLevel.Debug,
                NuGet.Common.LogLevel.Minimal => Microsoft.Extensions.Logging.LogLevel.Debug,
                NuGet.Common.LogLevel.Information => Microsoft.Extensions.Logging.LogLevel.Information,
                NuGet.Common.LogLevel.Warning => Microsoft.Extensions.Logging.LogLevel.Warning,
                NuGet.Common.LogLevel.Error => Microsoft.Extensions.Logging.LogLevel.Error,
                _ => Microsoft.Extensions.Logging.LogLevel.Debug,
            };
        }
    }
}
