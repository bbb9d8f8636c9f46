/*
 * Calls the remote's AuthenticationInterceptor directly, as gRPC would for the duplex Receive
 * stream. The HTTP user is authenticated as client1, and a single message batch carries an
 * envelope header naming a client. Call feeds that batch through an in-memory reader and records
 * both what the continuation reads and what the interceptor writes back. It then shuts its actor
 * system down. A batch naming another client must never reach the continuation and must be
 * answered by exactly one disconnect request, while a batch naming client1 must pass through with
 * no reply written.
 */
using System.Security.Claims;
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using ActorSystem = Proto.ActorSystem;
using Proto.Remote;
using Telbezo.Deploy.Remote;

namespace Telbezo.Deploy.Tests.Server;

/// <summary>
/// The interceptor called as gRPC calls it for the remote's duplex stream of client1.
/// </summary>
public class AuthenticationInterceptorTests
{
    [Fact]
    public async Task Batch_NamingAnotherClient_IsRefused_OwnName_PassesThrough()
    {
        // Each call builds its own actor system, so nothing from the refused call carries over
        // into the accepted one.
        var (refusedRead, refusedWritten) = await Call("client2");
        var (acceptedRead, acceptedWritten) = await Call("client1");

        Assert.Empty(refusedRead);
        Assert.Equal(RemoteMessage.MessageTypeOneofCase.DisconnectRequest, Assert.Single(refusedWritten).MessageTypeCase);
        Assert.Equal("client1", Assert.Single(acceptedRead).MessageBatch.Envelopes[0].MessageHeader.HeaderData["clientname"]);
        Assert.Empty(acceptedWritten);
    }

    private static async Task<(List<RemoteMessage> Read, List<RemoteMessage> Written)> Call(string headerClientName)
    {
        var system = new ActorSystem();
        system.Extensions.Register(new Serialization());
        // The authenticated name is always client1; only the name in the envelope header changes
        // between the two calls.
        var http = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, "client1")], "VaultBearer")) };
        var batch = new MessageBatch();
        // The client name is set under RemoteMessageMetadataNames.ClientName, and the assertion
        // reads the same entry back as clientname.
        batch.Envelopes.Add(new MessageEnvelope { MessageHeader = new MessageHeader { HeaderData = { [RemoteMessageMetadataNames.ClientName] = headerClientName } } });
        var writer = new Writer();
        var read = new List<RemoteMessage>();

        // The continuation drains whatever stream the interceptor passes on, so a message the
        // interceptor holds back never lands in read.
        await new AuthenticationInterceptor(system, NullLogger<AuthenticationInterceptor>.Instance).DuplexStreamingServerHandler<RemoteMessage, RemoteMessage>(
            new Reader(new RemoteMessage { MessageBatch = batch }), writer, new CallContext(http), async (requests, _, context) =>
            {
                while (await requests.MoveNext(context.CancellationToken)) read.Add(requests.Current);
            });
        await system.ShutdownAsync();
        return (read, writer.Written);
    }

    /// <summary>
    /// Yields the given messages in order and then reports the end of the stream; Current is valid
    /// only after a MoveNext that returned true.
    /// </summary>
    private sealed class Reader(params RemoteMessage[] messages) : IAsyncStreamReader<RemoteMessage>
    {
        private int _index = -1;
        public RemoteMessage Current => messages[_index];
        /// <summary>
        /// _index starts at -1, so the first MoveNext moves to element 0, and a call past the last
        /// message returns false.
        /// </summary>
        public Task<bool> MoveNext(CancellationToken cancellationToken) => Task.FromResult(++_index < messages.Length);
    }

    private sealed class Writer : IServerStreamWriter<RemoteMessage>
    {
        /// <summary>
        /// Collects every message written back to the caller, so the test can count the replies
        /// instead of sending them.
        /// </summary>
        public List<RemoteMessage> Written { get; } = [];
        public WriteOptions? WriteOptions { get; set; }
        public Task WriteAsync(RemoteMessage message)
        {
            Written.Add(message);
            return Task.CompletedTask;
        }
    }

    /// <summary>The HttpContext rides in UserState, where GetHttpContext looks outside ASP.NET Core's own call context.</summary>
    private sealed class CallContext(HttpContext http) : ServerCallContext
    {
        protected override string MethodCore => "/remote.Remoting/Receive";
        protected override string HostCore => "localhost";
        protected override string PeerCore => "ipv4:127.0.0.1:0";
        /// <summary>
        /// A MaxValue deadline and a CancellationToken of None mean the call is never timed out or
        /// cancelled while the test runs.
        /// </summary>
        protected override DateTime DeadlineCore => DateTime.MaxValue;
        protected override Metadata RequestHeadersCore => [];
        protected override CancellationToken CancellationTokenCore => CancellationToken.None;
        protected override Metadata ResponseTrailersCore => [];
        protected override Status StatusCore { get; set; }
        protected override WriteOptions? WriteOptionsCore { get; set; }
        protected override AuthContext AuthContextCore => new(null, []);
        protected override IDictionary<object, object> UserStateCore { get; } = new Dictionary<object, object> { ["__HttpContext"] = http };
        protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions? options) => throw new NotSupportedException();
        protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
    }
}
