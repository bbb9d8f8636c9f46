/*
 * Converts a feed of assets to and from JSON, accepting comments, trailing commas and any
 * property-name casing on input, and writing indented JSON without null properties.
 */
using System;
using System.Collections.Frozen;
using System.Text.Json;
using System.Text.Json.Serialization;
#pragma warning disable CS8618

namespace Telbezo.Deploy.Vpk
{
    public record VelopackAssetFeed
    {
        private static readonly JsonSerializerOptions Options = new()
        {
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        public VelopackAssetFeed()
        {
            // Keeps Assets non-null when the JSON has no assets property, because the deserializer
            // only sets properties it finds.
            Assets = Array.Empty<VelopackAsset>();
        }

        public VelopackAsset[] Assets { get; set; }


        /// <summary>
        /// The JSON literal null deserializes to null, so it becomes an empty feed here; malformed
        /// JSON still throws.
        /// </summary>
        public static VelopackAssetFeed FromJson(string json) => DeserializeVelopackAssetFeed(json) ?? new VelopackAssetFeed();
        
        public static VelopackAssetFeed? DeserializeVelopackAssetFeed(string json) => JsonSerializer.Deserialize<VelopackAssetFeed>(json, Options);
        
        public string ToJson() => JsonSerializer.Serialize(this, Options);
    }
}
