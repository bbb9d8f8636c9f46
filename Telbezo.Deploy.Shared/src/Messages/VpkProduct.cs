/*
 * Protobuf enum of products; OriginalName attributes keep the schema names, which differ from the
 * C# member names and are what the JSON form and reflection use.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Telbezo.Deploy.Messages {

  /// <summary>
  /// Перечисление возможных VPK продуктов
  /// </summary>
  public enum VpkProduct {
    /// <summary>
    /// Неопределённый продукт — значение по умолчанию
    /// </summary>
    [pbr::OriginalName("VPK_PRODUCT_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// The numbers are the wire values, so renumbering breaks messages already serialized with
    /// them.
    /// </summary>
    [pbr::OriginalName("VPK_PRODUCT_CARE")] Care = 1,
    [pbr::OriginalName("VPK_PRODUCT_ID_MNG")] IdMng = 2,
    [pbr::OriginalName("VPK_PRODUCT_V")] V = 3,
    [pbr::OriginalName("VPK_PRODUCT_R")] R = 4,
  }

}

#endregion Designer generated code
