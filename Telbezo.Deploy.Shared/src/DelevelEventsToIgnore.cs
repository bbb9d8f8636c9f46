/*
 * Filters outgoing Sentry events, dropping warning-or-higher events whose formatted message
 * matches known cancellation, reset or reader-error texts. Returning null from Process discards an
 * event, while any other event is returned unchanged for sending.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Sentry.Extensibility;

namespace Telbezo.Deploy;

public partial class DelevelEventsToIgnore : ISentryEventProcessor
{
    [SuppressMessage("Minor Code Smell", "S1075:URIs should not be hardcoded",
        Justification = "This is not a real URI, it's a regex pattern.")]
    [GeneratedRegex(@"\[ServerConnector\].*Reader cancelled for")]
    private static partial Regex ReaderCancelledPattern();

    [GeneratedRegex(@"\[ServerConnector\].*Error in reader for")]
    private static partial Regex ErrorInReaderPattern();

    [GeneratedRegex(@"\[EndpointReader\].*Writing error to")]
    private static partial Regex WritingErrorPattern();

    public SentryEvent? Process(SentryEvent e)
    {
        // Some errors are just informational, and we don't want to report them.
        var msg = e.Message?.Formatted;
        // Events below Warning, or with a null or empty formatted message, skip all checks and are
        // kept.
        if (!string.IsNullOrEmpty(msg) && e.Level >= SentryLevel.Warning)
        {
            // String.Contains here is ordinal and case-sensitive, so the casing must match
            // exactly.
            if (msg.Contains("The client reset the request stream.")) return null;
            if (msg.Contains("Call canceled by the client.")) return null;
            if (msg.Contains("after retries expired because of")) return null;

            Regex[] ignorePatterns =
            [
                ReaderCancelledPattern(),
                ErrorInReaderPattern(),
                WritingErrorPattern()
            ];

            // The tag and phrase may appear anywhere, but on one line only, since the patterns use
            // no Singleline option.
            foreach (var ignorePattern in ignorePatterns)
            {
                if (ignorePattern.IsMatch(msg)) return null;
            }
        }

        // Events that match nothing are returned unchanged.
        return e;
    }
}
