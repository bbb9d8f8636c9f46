/*
 * Declares an empty message record and a record carrying an array of string pairs.
 */
using System.Runtime.CompilerServices;

namespace Telbezo.Deploy.Worker.Messages;

internal record CollectHostEntries();
internal record CollectHostEntriesResponse((string, string)[] Entries);
