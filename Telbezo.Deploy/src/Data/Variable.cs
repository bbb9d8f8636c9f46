/*
 * Immutable record of one named value together with its client, product, target, group and canary
 * fields.
 */
namespace Telbezo.Deploy.Data;

public record Variable(string Name, string Value, string Client, string Product, string Target, string Group, string Canary);
