/*
 * Removes an installed product in three steps: the deploy tool runs the removal pipeline, the
 * folder is deleted, and then the sender is answered and the products actor is told to collect
 * again. A RemoveProduct message always uses the default pipeline. A RemoveProductCommand uses its
 * own pipeline, or the default one when it names none.
 */
using Proto;
using Telbezo.Deploy.Messages;
using Telbezo.Deploy.Worker.Messages;

namespace Telbezo.Deploy.Worker.Actors;

/// <summary>
/// Runs the product's deploy tool with the remove pipeline, deletes the product folder and has
/// the products actor collect again. Removing the worker's own folder stops this application
/// instead of deleting the folder.
/// </summary>
public class RemoveProductActor(
    PID productsPid,
    IHostApplicationLifetime lifetime,
    Func<DeployExecutionStrategy> deployExecutionStrategyFactory,
    ILogger<RemoveProductActor> logger) : IActor
{
    /// <summary>
    /// "--target remove" is what the deploy tool receives when no other pipeline is named.
    /// </summary>
    public const string DefaultRemovePipeline = "remove";

    private readonly PID _productsPid = productsPid;
    private readonly IHostApplicationLifetime _lifetime = lifetime;
    private readonly Func<DeployExecutionStrategy> _deployExecutionStrategyFactory = deployExecutionStrategyFactory;
    private readonly ILogger<RemoveProductActor> _logger = logger;

    public async Task ReceiveAsync(IContext context)
    {
        switch (context.Message)
        {
            case RemoveProduct rp:
                await Remove(context, rp.ProductPath, DefaultRemovePipeline);
                break;

            case RemoveProductCommand rpc:
                // A null or empty pipeline, which is what the server sends for a product its
                // configuration does not know, falls back to the default.
                await Remove(context, rpc.Path, string.IsNullOrEmpty(rpc.Pipeline) ? DefaultRemovePipeline : rpc.Pipeline);
                break;
        }
    }

    private async Task Remove(IContext context, string productPath, string pipeline)
    {
        _logger?.LogInformation("Remove {path} ({pipeline})", productPath, pipeline);
        // Each removal gets a new strategy from the factory.
        var result = await _deployExecutionStrategyFactory().Execute(productPath, "--target " + pipeline);
        // Only a first case whose value is true counts as success; a false first case fails
        // without an error being logged.
        var success = result.IsT0 && result.AsT0;
        if (result.IsT1)
        {
            _logger?.LogError("Remove {path} failed: {error}", productPath, result.AsT1.GetErrorMessage());
        }

        // Both paths are made full and lose a trailing separator, and case is ignored, so
        // "C:\app\" and "C:\app" count as the same folder.
        var isSelf = Path.GetFullPath(productPath).TrimEnd(Path.DirectorySeparatorChar)
            .Equals(Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        if (success && !isSelf)
        {
            try
            {
                Directory.Delete(productPath, true);
                _logger?.LogInformation("Deleted {path}", productPath);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Delete {path}", productPath);
                // Even when the deploy tool succeeded, the answer reports a failure if the folder
                // could not be deleted.
                success = false;
            }
        }

        context.Respond(new RemoveProductResponse(productPath, success));
        // The products actor's reply to this request is not one of the two cases in ReceiveAsync,
        // so it is ignored.
        context.Request(_productsPid, new CollectProductInfoEntries());
        if (success && isSelf)
        {
            _logger?.LogInformation("Removed own folder: stopping");
            // Stopping comes last, after the answer and the collect request have already been
            // sent.
            _lifetime.StopApplication();
        }
    }
}
