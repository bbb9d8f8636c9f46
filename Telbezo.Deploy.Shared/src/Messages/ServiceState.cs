/*
 * Protobuf enum of a service's run state; each OriginalName attribute keeps the schema's name for
 * that value.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Telbezo.Deploy.Messages {

  public enum ServiceState {
    /// <summary>
    /// Zero, so a state field that was never set reads as Unspecified.
    /// </summary>
    [pbr::OriginalName("SERVICESTATE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("Running")] Running = 1,
    [pbr::OriginalName("Stopped")] Stopped = 2,
    [pbr::OriginalName("Failed")] Failed = 3,
  }

}

#endregion Designer generated code
