/*
 * Immutable message records for the deploy workflow: a run trigger, a product download request and
 * a response holding either a stream or an error, deploy requests and results, generic
 * request/response wrappers, and product-info lookups.
 */
using OneOf;

using Proto;

namespace Telbezo.Deploy.Worker.Messages;

internal record RunDeploy;

internal record DownloadProduct(string DownloadUrl);

internal record DownloadProductResponse(string DownloadUrl, string FileName, OneOf<Stream, ErrorResponse> StreamResponse);

internal record DeployArtifact(string ClientName, string ArtifactName, string Pipeline, string DownloadUrl);

internal record DeployDone(string ClientName, string ArtifactName, bool Success);

internal record ServerRequest<T>(T Request);

internal record ServerResponse<T>(T Response);

internal record CollectProductInfoEntries;

internal record GetProductInfoByPath(string Path);
