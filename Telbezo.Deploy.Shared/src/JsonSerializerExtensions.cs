using System.Text.Json;

namespace Telbezo.Deploy;

public static class JsonSerializerExtensions
{
    /// <summary>
    /// Reads JSON into the shape of the template (usually an anonymous type); property names are
    /// matched verbatim.
    /// </summary>
    public static T? DeserializeAnonymousType<T>(this string json, T template) => JsonSerializer.Deserialize<T>(json);
}
