/*
 * Records that System.Text.Json fills from a history response. A page holds item summaries, an
 * optional total and an optional cursor, and each item summarizes one message with its delivery
 * and reply counts.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

public sealed record ConsoleHistoryPage(
    [property: JsonPropertyName("messages")] IReadOnlyList<ConsoleHistoryItem> Messages,
    [property: JsonPropertyName("total")] int? Total,
    [property: JsonPropertyName("next_cursor")] string? NextCursor
);

public sealed record ConsoleHistoryItem(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("target")] string Target,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("body_preview")] string BodyPreview,
    [property: JsonPropertyName("icon")] string? Icon,
    [property: JsonPropertyName("image")] string? Image,
    [property: JsonPropertyName("priority")] string Priority,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("status")] string Status,
    DeliveryCounts? Deliveries,
    [property: JsonPropertyName("reply_count")] int ReplyCount,
    [property: JsonPropertyName("parent_message_id")] string? ParentMessageId
)
{
    /// <summary>
    /// Replaces the positional Deliveries property so it is never null. When the "deliveries" field
    /// is missing or null, the constructor argument is null and the counts fall back to four zeros.
    /// </summary>
    [JsonPropertyName("deliveries")]
    public DeliveryCounts Deliveries { get; init; } = Deliveries ?? new DeliveryCounts(0, 0, 0, 0);
}
