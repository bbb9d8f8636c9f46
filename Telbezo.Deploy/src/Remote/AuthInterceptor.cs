/*
 * Guards Proto.Remote gRPC duplex streams so a connection carries only messages stamped with the
 * caller's authenticated name. The interceptor reads the Name claim from the HTTP user and wraps
 * both the request and response streams in pass-through types. These check every MessageBatch:
 * each envelope header must carry that name under the ClientName metadata key. When a check fails,
 * the wrapper raises Stopped, and the interceptor answers by writing a DisconnectRequest straight
 * to the unwrapped response stream. Read and write errors are logged and swallowed rather than
 * rethrown.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.Logging;
using Proto;
using Proto.Remote;
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Telbezo.Deploy.Remote;

public class AuthenticationInterceptor : Interceptor
{
    private readonly ILogger _logger;
    private readonly Serialization _serialization;

    public AuthenticationInterceptor(ActorSystem system, ILogger<AuthenticationInterceptor> logger)
    {
        _logger = logger;
        _serialization = system.Serialization();
    }

    public override async Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation)
    {
        var claims = context.GetHttpContext().User;
        // First throws InvalidOperationException when the user has no Name claim, so such a call
        // fails here before any stream is wrapped.
        var clientName = claims.Claims.Where(x => x.Type == ClaimTypes.Name).Select(x => x.Value).First();

        // The handler is invoked only when both streams carry RemoteMessage; for any other message
        // types the method returns without calling it.
        if (requestStream is IAsyncStreamReader<RemoteMessage> reqStream
            && responseStream is IServerStreamWriter<RemoteMessage> respStream)
        {
            // Both wrappers share this handler. It writes to the raw stream, so the
            // DisconnectRequest itself isn't subject to the name check, and its write task is
            // discarded.
            EventHandler disconnectionRequestSender = (sender, args) => respStream.WriteAsync(new RemoteMessage
            {
                DisconnectRequest = new DisconnectRequest(),
            });

            var guardedReq = new EnsureClientNamePassthroughStreamReader(reqStream, clientName, _serialization, _logger);
            guardedReq.Stopped += disconnectionRequestSender;

            var guardedResp = new EnsureClientNamePassthroughStreamWriter(respStream, clientName, _serialization, _logger);
            guardedResp.Stopped += disconnectionRequestSender;

            // The casts to dynamic let the concrete RemoteMessage wrappers be passed where
            // TRequest and TResponse streams are expected, with binding done at run time.
            await continuation((dynamic)guardedReq, (dynamic)guardedResp, context);
            return;
        }
    }
}

public class EnsureClientNamePassthroughStreamReader(IAsyncStreamReader<RemoteMessage> baseStream, string clientName, Serialization serialization, ILogger? logger) : IAsyncStreamReader<RemoteMessage>
{
    private IAsyncStreamReader<RemoteMessage> _baseStream = baseStream;
    private string _clientName = clientName;
    private Serialization _serialization = serialization;
    private ILogger? _logger = logger;
    /// <summary>
    /// Latches once a bad batch is seen; after that MoveNext always returns false and Current
    /// yields an empty message.
    /// </summary>
    private bool _stopped;

    public event EventHandler? Stopped;

    public RemoteMessage Current
    {
        get
        {
            if (_stopped)
            {
                return new RemoteMessage();
            }

            return _baseStream.Current;
        }
    }

    public async Task<bool> MoveNext(CancellationToken cancellationToken)
    {
        if (_stopped)
        {
            return false;
        }

        var result = false;

        try
        {
            // https://github.com/dotnet/aspnetcore/issues/19957
            using (Serilog.Context.LogContext.PushProperty("clientname", _clientName))
            {
                // Any exception leaves result false, so a broken or reset connection looks to the
                // handler like a normal end of stream; the two IOException filters only lower the
                // log level to Information.
                result = await _baseStream.MoveNext(cancellationToken);
            }
        }
        catch (IOException ioe) when (ioe.InnerException is Microsoft.AspNetCore.Connections.ConnectionAbortedException)
        {
            _logger?.LogInformation("ConnectionAbortedException: {msg}", ioe.Message);
        }
        catch (IOException ioe) when (ioe.Message == "The client reset the request stream.")
        {
            _logger?.LogInformation("IOException: {msg}", ioe.Message);
        }
        catch (IOException ioe)
        {
            _logger?.LogError(ioe, "Error reading next message! Unhandled IOException");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error reading next message!");
        }

        // Only MessageBatch messages are checked; other message types pass through unchanged.
        if (result)
        {
            var current = _baseStream.Current;
            if (current.MessageTypeCase == RemoteMessage.MessageTypeOneofCase.MessageBatch && !IsValidClientName(current.MessageBatch, _clientName, _serialization, _logger))
            {
                _logger?.LogWarning("Connection is stopped due to invalid ClientName: {name}", _clientName);
                _stopped = true;
                // Raised at most once per reader, since _stopped makes later MoveNext calls return
                // before reaching here.
                this.Stopped?.Invoke(this, new EventArgs());
                return false;
            }
        }

        return result;
    }

    /// <summary>
    /// Envelopes without a header are accepted, as is an empty batch. A single header lacking the
    /// ClientName key, or holding a different value, rejects the whole batch. With the name "a",
    /// headers "a" then "b" return false at the second envelope. The comparison is ordinal and
    /// case-sensitive.
    /// </summary>
    internal static bool IsValidClientName(MessageBatch batch, string clientName, Serialization serialization, ILogger? logger)
    {
        foreach (var envelope in batch.Envelopes)
        {
            if (envelope.MessageHeader != null)
            {
                var match = envelope.MessageHeader.HeaderData.TryGetValue(RemoteMessageMetadataNames.ClientName, out var eClientName)
                    && string.Equals(eClientName, clientName);

                if (!match)
                {
                    return false;
                }
            }
        }
        return true;
    }
}

public class EnsureClientNamePassthroughStreamWriter(IAsyncStreamWriter<RemoteMessage> baseStream, string clientName, Serialization serialization, ILogger? logger) : IServerStreamWriter<RemoteMessage>
{
    private IAsyncStreamWriter<RemoteMessage> _baseStream = baseStream;
    private string _clientName = clientName;
    private Serialization _serialization = serialization;
    private ILogger? _logger = logger;

    public event EventHandler? Stopped;

    public WriteOptions? WriteOptions
    {
        get => _baseStream.WriteOptions;
        set { _baseStream.WriteOptions = value; }
    }

    public async Task WriteAsync(RemoteMessage? message)
    {
        // A null message is silently dropped.
        if (message is null) return;

        // Unlike the reader, nothing latches here: a rejected batch is dropped and Stopped is
        // raised, but each later write is checked again on its own.
        if (message.MessageTypeCase == RemoteMessage.MessageTypeOneofCase.MessageBatch
            && !EnsureClientNamePassthroughStreamReader.IsValidClientName(message.MessageBatch, _clientName, _serialization, _logger))
        {
            _logger?.LogWarning("Connection is stopped due to invalid ClientName: {0}", _clientName);
            this.Stopped?.Invoke(this, new EventArgs());
            return;
        }

        try
        {
            using (Serilog.Context.LogContext.PushProperty("clientname", _clientName))
            {
                await _baseStream.WriteAsync(message);
            }
        }
        catch (System.Exception ex)
        {
            // Write failures are logged and swallowed, so the caller's write completes without
            // error.
            _logger?.LogError(ex, nameof(EnsureClientNamePassthroughStreamWriter));
        }
    }
}
