using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Operator;

/// <summary>One emoji category — its key, display label and list of emoji.</summary>
public sealed record EmojiCategory(
    [property: JsonPropertyName("key")]   string Key,
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("emoji")] IReadOnlyList<string> Emoji);

public static class EmojiRecents
{
    public static IReadOnlyList<string> Push(string emoji, IReadOnlyList<string> recents, int max)
    {
        var next = new List<string>(recents.Count + 1) { emoji };
        next.AddRange(recents.Where(e => e != emoji));     // move-to-front, drop the old spot
        if (next.Count > max) next.RemoveRange(max, next.Count - max);
        return next;
    }
}
