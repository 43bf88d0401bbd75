using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>GET v1/inbox의 메시지 한 건.</summary>
public sealed record InboxItem(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("url")] string? Url,
    [property: JsonPropertyName("image")] string? Image,
    [property: JsonPropertyName("icon")] string? Icon,
    [property: JsonPropertyName("priority")] string Priority,
    [property: JsonPropertyName("expires_at")] DateTimeOffset? ExpiresAt,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("read_at")] DateTimeOffset? ReadAt,
    [property: JsonPropertyName("reply_state")] string? ReplyState,
    [property: JsonPropertyName("choices")] IReadOnlyList<string>? Choices,
    [property: JsonPropertyName("thread_id")] string ThreadId,
    [property: JsonPropertyName("reply_seen_at")] DateTimeOffset? ReplySeenAt,
    [property: JsonPropertyName("my_reply")] string? MyReply,
    [property: JsonPropertyName("application")] InboxApplication Application,
    [property: JsonPropertyName("image_expires_at")] DateTimeOffset? ImageExpiresAt = null);

/// <summary>GET v1/inbox 한 페이지. <c>sync_cursor</c>는 다음 델타 동기화의 기준.</summary>
public sealed record InboxResponse(
    [property: JsonPropertyName("messages")] IReadOnlyList<InboxItem> Messages,
    [property: JsonPropertyName("retention_days")] int RetentionDays,
    [property: JsonPropertyName("next_cursor")] string? NextCursor,
    [property: JsonPropertyName("sync_cursor")] string? SyncCursor);

/// <summary>POST v1/messages/{id}/reply: 선택지 또는 자유 답장 중 하나.</summary>
public sealed record ReplyRequest(
    [property: JsonPropertyName("choice")] string? Choice,
    [property: JsonPropertyName("body")] string? Body);
