/*
 * Defines internal message records; the two with no fields carry no data, so only their type
 * conveys meaning.
 */
#pragma warning disable CS0649

using Telbezo.Deploy.Messages;
using System.Text.RegularExpressions;

namespace Telbezo.Deploy.Worker.Messages;

internal record GetProductInfoByPattern(Regex Pattern);

internal record CollectProductInfoEntriesResponse(ProductInfo[] Products, string Traefik);

internal record RemoveProduct(string ProductPath);

/// <summary>
/// Returns the requested path together with the success flag.
/// </summary>
internal record RemoveProductResponse(string ProductPath, bool Success);

internal record SetCertificatesInfo;

internal record RestartCommand;
