namespace TelsaLor.Core.Api;
using System.Text.Json;using System.Text.Json.Serialization;

/// <summary>One message's per-recipient stream — what the console's Recipients tab
/// renders. Every resolved recipient appears, delivered or not, so a message's reach
/// (and its read/choice status) is on one screen.</summary>
public sealed record ConsoleRecipient(
    [property: JsonPropertyName("external_id")] string? ExternalId,
    [property: JsonPropertyName("subscription_id")] string? SubscriptionId,
    [property: JsonPropertyName("owner_display_name")] string? OwnerDisplayName,
    [property: JsonPropertyName("device")] string Device,
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("read_at")] DateTimeOffset? ReadAt,
    [property: JsonPropertyName("choice")] string? Choice,
    [property: JsonPropertyName("body")] string? Body,
    [property: JsonPropertyName("replied_at")] DateTimeOffset? RepliedAt,
    [property: JsonPropertyName("ack_at")] DateTimeOffset? AckAt,
    [property: JsonPropertyName("fail_reason")] string? FailReason)
{
    /// <summary>The stable identity for this recipient's selection: subscription when
    /// known, else the device id, matching the snapshot rows the SPA diffs.</summary>
    [JsonIgnore] public string Id => SubscriptionId ?? Device;
}

/// <summary>A cursor page of recipients. Absent <c>next_cursor</c> ⇒ no more rows yet;
/// a present one is a cheap probe — the client may request it again to check for a late
/// delivery, and concludes only after an empty page.</summary>
public sealed record ConsoleRecipientPage(
    [property: JsonPropertyName("recipients")] IReadOnlyList<ConsoleRecipient> Recipients,
    [property: JsonPropertyName("next_cursor")] string? NextCursor);

/// <summary>One recipient's answer within a <see cref="ConsoleThreadTurn"/>.</summary>
public sealed record ConsoleThreadReply(
    [property: JsonPropertyName("choice")] string? Choice,
    [property: JsonPropertyName("body")] string? Body,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("seen_at")] DateTimeOffset? SeenAt);

/// <summary>One outbound turn within a conversation thread, with the recipient's reply
/// to it when one exists — replies are turn-bound and change nothing else.</summary>
public sealed record ConsoleThreadTurn(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("kind")] string? Kind,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("image")] string? Image,
    [property: JsonPropertyName("choices")] IReadOnlyList<string> Choices,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("expires_at")] DateTimeOffset? ExpiresAt,
    [property: JsonPropertyName("read_at")] DateTimeOffset? ReadAt,
    [property: JsonPropertyName("reply")] ConsoleThreadReply? Reply)
{
    /// <summary>Value equality that compares <see cref="Choices"/> by content.</summary>
    public bool Equals(ConsoleThreadTurn? other) =>
        other is not null
        && MessageId == other.MessageId && Kind == other.Kind && Title == other.Title
        && Body == other.Body && Image == other.Image
        && ListEquality.Equal<string>(Choices, other.Choices)
        && CreatedAt == other.CreatedAt && ExpiresAt == other.ExpiresAt
        && ReadAt == other.ReadAt && Reply == other.Reply;

    public override int GetHashCode() =>
        HashCode.Combine(MessageId, Kind, Body, CreatedAt, ReadAt, Reply);
}
