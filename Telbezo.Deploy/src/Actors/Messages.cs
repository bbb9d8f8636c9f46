/*
 * Immutable record messages for the deployment actors; the first three default to internal access,
 * the rest are public.
 */
using Proto;
using Telbezo.Deploy.Messages;

namespace Telbezo.Deploy.Actors;

record PrepareArtifactContentRequest(string ClientName, string ContentName, byte[] Content);

/// <summary>
/// Repeats the request's client and content names, adding a download URL.
/// </summary>
record PrepareArtifactContentResponse(string ClientName, string ContentName, string DownloadUrl);

record CheckServerPing;

public record RefreshCert(string ClientName);

public record Redeploy(string ClientName);

public record RemoveProduct(string ClientName, ProductInfo ProductInfo);

/// <summary>
/// Removed is false unless given.
/// </summary>
public record UpdateClient(ClientInfo ClientInfo, bool Removed = false);

public record RebuildConfiguration(string Source);
