/*
 * Builds a command from a client name and key/value entries, adding the entries sorted by key, and
 * hashes the serialized message with MD5.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Google.Protobuf;

namespace Telbezo.Deploy.Messages;

public sealed partial class SetEnvsCommand
{
    public SetEnvsCommand(
        string clientName,
        IEnumerable<KeyValuePair<string, string>> entries)
    {
        ClientName = clientName;
        // Sorting by key gives the same insertion order whatever order the caller passes.
        foreach (var entry in entries.OrderBy(x => x.Key))
        {
            Entries.Add(entry.Key, entry.Value);
        }
    }

    public byte[] GetHash() => MD5.HashData(this.ToByteArray());
}
