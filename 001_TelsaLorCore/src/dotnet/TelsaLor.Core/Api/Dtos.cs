using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

// ----- Subscription / device registration -----

public sealed record RegisterDeviceRequest(
    [property: JsonPropertyName("device_token")] string DeviceToken,
    [property: JsonPropertyName("platform")] string? Platform);

public sealed record RegisterDeviceResponse([property: JsonPropertyName("external_id")] string? ExternalId);

public sealed record SubscribeRequest(
    [property: JsonPropertyName("app_name")] string? AppName,
    [property: JsonPropertyName("operator_id")] string? OperatorId,
    [property: JsonPropertyName("platform_hint")] string? PlatformHint,
    [property: JsonPropertyName("external_id")] string? ExternalId);

public sealed record SubscribeResponse(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("external_bound")] bool ExternalBound,
    [property: JsonPropertyName("external_id_mode")] string? ExternalIdMode,
    [property: JsonPropertyName("external_id_prompt")] string? ExternalIdPrompt);

public sealed record SubscriptionSummary(
    string Id,
    string AppId,
    string AppName,
    string Platform,
    string Status,
    string? OperatorId,
    bool ExternalBound,
    string? ExternalIdMode,
    string? ExternalIdPrompt,
    DateTimeOffset CreatedAt,
    string AuthKind,
    DateTimeOffset? LastLoginAt);

public sealed record SubscriptionListResponse(
    [property: JsonPropertyName("subscriptions")] IReadOnlyList<SubscriptionSummary> Subscriptions);

// ----- Inbox -----

public sealed record InboxApplication([property: JsonPropertyName("name")] string Name);

public sealed record InboxItem(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("text")] string Text,
    [property: JsonPropertyName("attachments")] IReadOnlyList<string> Attachments,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("read_at")] DateTimeOffset? ReadAt,
    [property: JsonPropertyName("application")] InboxApplication Application,
    [property: JsonPropertyName("callback_available")] bool CallbackAvailable);

public sealed record InboxResponse(
    [property: JsonPropertyName("items")] IReadOnlyList<InboxItem> Items,
    [property: JsonPropertyName("next_cursor")] string? NextCursor);

public sealed record UnreadCount(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("unread")] long Unread);

public sealed record UnreadCountsResponse([property: JsonPropertyName("counts")] IReadOnlyList<UnreadCount> Counts);

// ----- Reply / callbacks -----

public sealed record ReplyRequest(
    [property: JsonPropertyName("choice_priority")] int? ChoicePriority,
    [property: JsonPropertyName("text")] string? Text,
    [property: JsonPropertyName("subscription_id")] string? SubscriptionId);

public sealed record InquiryRequest(
    [property: JsonPropertyName("choice_id")] string ChoiceId,
    [property: JsonPropertyName("message_id")] string? MessageId);

public sealed record ReplyResponse(
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("detail")] string? Detail);

public sealed record MarkAppReadRequest([property: JsonPropertyName("app_name")] string AppName);

// ----- Errors -----

public sealed record ApiErrorBody(
    [property: JsonPropertyName("type")] string? Type,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("status")] int? Status,
    [property: JsonPropertyName("detail")] string? Detail,
    [property: JsonPropertyName("error_code")] string? ErrorCode);

public sealed record ApiErrorEnvelope([property: JsonPropertyName("error")] ApiErrorBody? Error);
