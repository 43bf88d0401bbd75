using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>Response from POST /system/notify (F-910 / F-912).</summary>
public sealed record SendResult(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("queued_deliveries")] int QueuedDeliveries);

/// <summary>Response planned POST (v3.2 F-919-list-collection).</summary>
public sealed record ScheduledResult(
    [property: JsonPropertyName("scheduled_id")] string ScheduledId,
    [property: JsonPropertyName("scheduled_at")] DateTimeOffset ScheduledAt);
