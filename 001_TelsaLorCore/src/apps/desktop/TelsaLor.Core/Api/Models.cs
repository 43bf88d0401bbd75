/*
 * Request and response records for device registration and subscription. Each property is mapped
 * to a snake_case JSON name through System.Text.Json attributes, so the C# property names can
 * change without changing the wire format.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

public sealed record RegisterDeviceRequest(
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("push_token")] string PushToken,
    [property: JsonPropertyName("name")] string Name);

public sealed record RegisterDeviceResponse(
    [property: JsonPropertyName("device_id")] string DeviceId,
    [property: JsonPropertyName("device_token")] string DeviceToken);

/// <summary>
/// Both confirm flags are non-nullable bools, so they are always written out, with false when
/// unset.
/// </summary>
public sealed record SubscribeRequest(
    [property: JsonPropertyName("subscribe_code")] string SubscribeCode,
    [property: JsonPropertyName("external_id")] string ExternalId,
    [property: JsonPropertyName("confirm_duplicate")] bool ConfirmDuplicate,
    [property: JsonPropertyName("confirm_rebind")] bool ConfirmRebind);

/// <summary>
/// ExternalIdPrompt is the only nullable member here, so a null or absent prompt in the response
/// deserializes to null.
/// </summary>
public sealed record SubscribeResponse(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("external_bound")] bool ExternalBound,
    [property: JsonPropertyName("external_id_mode")] string ExternalIdMode,
    [property: JsonPropertyName("external_id_prompt")] string? ExternalIdPrompt);
