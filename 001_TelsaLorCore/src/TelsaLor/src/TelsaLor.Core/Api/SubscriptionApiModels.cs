/*
 * Immutable records map the snake_case JSON field names of subscription and inbox payloads onto C#
 * properties through JsonPropertyName, and SubscriptionListResponse wraps a list of
 * SubscriptionSummary entries.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// EndedReason and EndedAt are optional constructor parameters defaulting to null, so a summary
/// whose JSON omits those fields still deserializes, leaving both null.
/// </summary>
public sealed record SubscriptionSummary(
    [property: JsonPropertyName("subscription_id")]
    string SubscriptionId,
    [property: JsonPropertyName("application_id")]
    string ApplicationId,
    [property: JsonPropertyName("application_name")]
    string ApplicationName,
    [property: JsonPropertyName("application_icon")]
    string ApplicationIcon,
    [property: JsonPropertyName("application_description")]
    string ApplicationDescription,
    [property: JsonPropertyName("subscribe_code")]
    string SubscribeCode,
    [property: JsonPropertyName("external_bound")]
    bool ExternalBound,
    [property: JsonPropertyName("external_id")]
    string ExternalId,
    [property: JsonPropertyName("external_id_mode")]
    string ExternalIdMode,
    [property: JsonPropertyName("created_at")]
    DateTimeOffset CreatedAt,
    [property: JsonPropertyName("ended_reason")]
    string? EndedReason = null,
    [property: JsonPropertyName("ended_at")]
    DateTimeOffset? EndedAt = null);

/// <summary>
/// The list is exposed read-only, so callers cannot add or remove entries through this type.
/// </summary>
public sealed record SubscriptionListResponse(
    [property: JsonPropertyName("subscriptions")]
    IReadOnlyList<SubscriptionSummary> Subscriptions);

/// <summary>
/// Only Icon is declared nullable here; Id and Name are not.
/// </summary>
public sealed record InboxApplication(
    [property: JsonPropertyName("id")]
    string Id,
    [property: JsonPropertyName("name")]
    string Name,
    [property: JsonPropertyName("icon")]
    string? Icon);
