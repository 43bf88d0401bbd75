/*
 * JSON shape for one console message in full, with its body, choices, expiry and delivery counts.
 * Its value equality compares the Choices list through ListEquality rather than by reference.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

public sealed record ConsoleMessageDetail(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("target")] string Target,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("url")] string? Url,
    [property: JsonPropertyName("image")] string? Image,
    [property: JsonPropertyName("icon")] string? Icon,
    [property: JsonPropertyName("priority")] string Priority,
    [property: JsonPropertyName("choices")] IReadOnlyList<string> Choices,
    [property: JsonPropertyName("expires_at")] DateTimeOffset? ExpiresAt,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("deliveries")] DeliveryCounts Deliveries
)
{
    /// <summary>
    /// Replaces the record's generated equality, which compares the Choices list by reference, so
    /// details deserialized from identical JSON can compare equal.
    /// </summary>
    public bool Equals(ConsoleMessageDetail? other)
    {
        return other is not null
            && Id == other.Id
            && Target == other.Target
            && Kind == other.Kind
            && Title == other.Title
            && Body == other.Body
            && Url == other.Url
            && Image == other.Image
            && Icon == other.Icon
            && Priority == other.Priority
            && ListEquality.Equal<string>(Choices, other.Choices)
            && ExpiresAt == other.ExpiresAt
            && CreatedAt == other.CreatedAt
            && Deliveries == other.Deliveries;
    }

    /// <summary>
    /// Hashes only five of the fields that Equals compares. Details that differ only in title, URL,
    /// choices or another omitted field therefore share a hash.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Id, Kind, Body, CreatedAt, Deliveries);
    }
}
