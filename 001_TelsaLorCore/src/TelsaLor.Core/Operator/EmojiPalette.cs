using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Operator;

/// <summary>The composer's emoji catalogue, embedded from
/// <c>emoji-palette.json</c>: hand-picked chat emojis, 국기는
/// 복불복 40선.</summary>
public sealed record EmojiPalette(
    [property: JsonPropertyName("version")] int Version,
    [property: JsonPropertyName("recentsMax")] int RecentsMax,
    [property: JsonPropertyName("categories")] IReadOnlyList<EmojiCategory> Categories)
{
    /// <summary>
    /// This must match the embedded resource's manifest name exactly, or Load returns Empty.
    /// </summary>
    public const string ResourceName = "emoji-palette.json";

    /// <summary>Fallback when the resource cannot be read (host tests own
    /// their own sample — this only keeps a packaging slip from crashing).</summary>
    public static EmojiPalette Empty { get; } =
        new(0, 10, System.Array.Empty<EmojiCategory>());

    public static EmojiPalette Load()
    {
        try
        {
            using var stream = typeof(EmojiPalette).Assembly.GetManifestResourceStream(ResourceName);
            if (stream == null) return Empty;
            // A JSON literal null deserializes to null, which also falls back to Empty.
            return JsonSerializer.Deserialize(stream, EmojiPaletteJsonContext.Default.EmojiPalette) ?? Empty;
        }
        catch (JsonException)
        {
            // Only malformed JSON is caught. Other exceptions propagate.
            return Empty;
        }
    }
}
