#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Telbezo.Deploy.Messages {

  /// <summary>
  ///  LogSeverity Verbose: Most detailed, often for debugging or tracing every execution step.
  /// Debug: For debug messages during development or detailed troubleshooting.
  /// Information: General operational information, important for tracking service flow.
  /// Warning: Indicates potential problems or unusual behavior that is not yet an error.
  /// Error: Signals an error that occurred but may not stop the failed uservice.
  /// Fatal: Critical error leading to service execution termination.
  /// </summary>
  public enum LogSeverity {
    /// <summary>
    /// Values are fixed wire numbers in the protobuf enum, ordered from least to most severe, so
    /// comparisons like "at least Warning" depend on this order. Renumbering breaks messages that
    /// are already serialized.
    /// </summary>
    [pbr::OriginalName("Verbose")] Verbose = 0,
    [pbr::OriginalName("Debug")] Debug = 1,
    [pbr::OriginalName("Information")] Information = 2,
    /// <summary>
    /// Предупреждение
    /// </summary>
    [pbr::OriginalName("Warning")] Warning = 3,
    /// <summary>
    /// Ошибка
    /// </summary>
    [pbr::OriginalName("Error")] Error = 4,
    /// <summary>
    /// Критическая ошибка
    /// </summary>
    [pbr::OriginalName("Fatal")] Fatal = 5,
  }

}

#endregion Designer generated code
