/*
 * Console API records bound to snake_case JSON names; CreatedAt is nullable, so an account without
 * created_at comes through as null.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

public sealed record ConsoleAccount(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("is_admin")] bool IsAdmin,
    [property: JsonPropertyName("created_at")] DateTimeOffset? CreatedAt);

public sealed record ConsoleImageQuota(
    [property: JsonPropertyName("quota")] int Quota,
    [property: JsonPropertyName("used")] int Used);
