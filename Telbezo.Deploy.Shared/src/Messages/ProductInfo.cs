/*
 * Holds the two shared key names "cpu" and "memory" as string constants.
 */
using System.Security.Cryptography;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace Telbezo.Deploy.Messages;

public sealed partial class ProductInfo
{
    public const string InfoKeyCpu = "cpu";
    public const string InfoKeyMemory = "memory";
}
