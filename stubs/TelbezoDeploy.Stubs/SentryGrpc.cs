// Stand-in for the Sentry.AspNetCore.Grpc package: AddGrpc() adds a gRPC server interceptor reporting calls to Sentry.
using Grpc.AspNetCore.Server;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.DependencyInjection;

namespace Sentry.AspNetCore.Grpc;

public static class SentryGrpcBuilderExtensions
{
    public static ISentryBuilder AddGrpc(this ISentryBuilder builder)
    {
        builder.Services.Configure<GrpcServiceOptions>(o => o.Interceptors.Add<SentryGrpcInterceptor>());
        return builder;
    }
}

public class SentryGrpcInterceptor : Interceptor
{
    private static void Report(ServerCallContext context)
    {
        SentrySdk.ConfigureScope(s => s.TransactionName = context.Method);
        SentrySdk.AddBreadcrumb(context.Method, "grpc.server", data: new Dictionary<string, string> { ["peer"] = context.Peer });
    }

    private static async Task<T> Run<T>(ServerCallContext context, Func<Task<T>> call)
    {
        Report(context);
        try { return await call(); }
        catch (Exception ex) when (ex is not OperationCanceledException) { SentrySdk.CaptureException(ex); throw; }
    }

    public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation) =>
        Run(context, () => continuation(request, context));

    public override Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation) =>
        Run(context, () => continuation(requestStream, context));

    public override Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation) =>
        Run(context, async () => { await continuation(request, responseStream, context); return true; });

    public override Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation) =>
        Run(context, async () => { await continuation(requestStream, responseStream, context); return true; });
}
