using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// Wire contract for the operator console endpoint <c>GET /v1/me</c>.
/// </summary>
public sealed record ConsoleMe(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("is_admin")] bool IsAdmin,
    [property: JsonPropertyName("created_at")] DateTimeOffset? CreatedAt,
    [property: JsonPropertyName("plan")] string Plan,
    [property: JsonPropertyName("features")] ConsoleFeatures Features,
    [property: JsonPropertyName("trial_ends_at")] DateTimeOffset? TrialEndsAt = null);

public sealed record ConsoleFeatures(
    [property: JsonPropertyName("ask_follow_up")] bool? AskFollowUp,
    [property: JsonPropertyName("scheduled_send")] bool? ScheduledSend,
    [property: JsonPropertyName("image_upload")] ConsoleImageQuota ImageUpload);

/// <summary>
/// Operator console application row. Distinct from <see cref="NotificationApp"/>
/// — that one is the end-user notification channel as surfaced by
/// <c>GET /v1/apps</c>. This one is a developer-owned Application record
/// as surfaced by <c>GET /v1/console/apps</c>.
/// </summary>
public sealed record ConsoleApp(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("default_icon")] string? DefaultIcon,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("subscribe_code")] string? SubscribeCode,
    [property: JsonPropertyName("api_key_masked")] string? ApiKeyMasked,
    [property: JsonPropertyName("welcome_message")] string? WelcomeMessage,
    [property: JsonPropertyName("welcome_title")] string? WelcomeTitle,
    [property: JsonPropertyName("external_id_mode")] string? ExternalIdMode,
    [property: JsonPropertyName("external_id_prompt")] string? ExternalIdPrompt);

/// <summary>
/// Response body for <c>GET /v1/console/apps</c>: the list call wraps
/// <c>ConsoleApp</c> in an <c>applications</c> array.
/// </summary>
public sealed record ConsoleAppListResponse(
    [property: JsonPropertyName("applications")] IReadOnlyList<ConsoleApp> Applications);

/// <summary>
/// Envelope carrying an application row together with its API key.
/// </summary>
public sealed record ConsoleAppEnvelope(
    [property: JsonPropertyName("application")] ConsoleApp Application,
    [property: JsonPropertyName("api_key")] string ApiKey);

/// <summary>
/// Request body for <c>POST /v1/console/apps</c>. Description is omitted
/// from the JSON when it is null.
/// </summary>
public sealed record ConsoleCreateAppRequest(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("description")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Description);
