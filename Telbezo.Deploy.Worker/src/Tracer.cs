/*
 * Wraps a Sentry transaction. Disposing it before Stop marks the transaction UnknownError and
 * finishes it, so an exception inside a using block records failure.
 */
using Sentry;

namespace Telbezo.Deploy.Worker;

public class Tracer : IDisposable
{
    private readonly ITransactionTracer _transaction;

    public Tracer(string name, string? operation = null)
    {
        // The operation defaults to the name plus "-operation".
        _transaction = SentrySdk.StartTransaction(name, string.IsNullOrEmpty(operation) ? name + "-operation" : operation);
    }

    public void Stop()
    {
        _transaction.Finish();
    }

    void IDisposable.Dispose()
    {
        if (!_transaction.IsFinished) {
            _transaction.Status = SpanStatus.UnknownError;
            _transaction.Finish();
        }
    }
}
