using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// 6.12 콘솔 구독자 list item — `/api/subscribers?app_id=…&limit=…&cursor=…` 응답.
/// `external_id_duplicate`는 명세상 optional.
/// </summary>
public sealed record ConsoleSubscriber(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("external_id")] string? ExternalId,
    [property: JsonPropertyName("push_enabled")] bool PushEnabled,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("external_id_duplicate")] bool? ExternalIdDuplicate,
    [property: JsonPropertyName("owner_display_name")] string? OwnerDisplayName,
    [property: JsonPropertyName("owner_note")] string? OwnerNote);
