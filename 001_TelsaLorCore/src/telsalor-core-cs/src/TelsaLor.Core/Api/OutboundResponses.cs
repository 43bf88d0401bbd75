using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>Response from POST /system/notify.</summary>
public sealed record SendResult(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("queued_deliveries")] int QueuedDeliveries);

/// <summary>Response from the scheduled POST.</summary>
public sealed record ScheduledResult(
    [property: JsonPropertyName("scheduled_id")] string ScheduledId,
    [property: JsonPropertyName("scheduled_at")] DateTimeOffset ScheduledAt);
