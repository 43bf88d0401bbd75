/*
 * Defines the JSON shapes for API responses: per-action response statistics, release requests, and
 * per-day usage and outcome totals. Each property maps to a snake_case key through
 * JsonPropertyName. ResponseStats replaces the usual record equality so that its Choices list is
 * compared item by item through ListEquality, not by list reference.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>Response GET /responses; per-action stats.</summary>
public sealed record ResponseStats(
    [property: JsonPropertyName("deliveries")] DeliveryCounts Deliveries,
    IReadOnlyList<ResponseChoice> Choices,
    [property: JsonPropertyName("free_text_count")] int FreeTextCount)
{
    /// <summary>
    /// A null Choices argument becomes an empty array, so Equals and GetHashCode can read Count
    /// without a null check.
    /// </summary>
    [JsonPropertyName("choices")]
    public IReadOnlyList<ResponseChoice> Choices { get; init; } = Choices ?? Array.Empty<ResponseChoice>();

    public bool Equals(ResponseStats? other) =>
        other is not null
        && Deliveries == other.Deliveries
        && FreeTextCount == other.FreeTextCount
        && ListEquality.Equal(Choices, other.Choices);

    /// <summary>
    /// Hashing only Choices.Count stays consistent with Equals, because equal lists always have
    /// equal counts.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Deliveries, FreeTextCount, Choices.Count);
}

/// <summary>POST/GET /release response.</summary>
public sealed record ReleaseRequest(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("external_id")] string ExternalId,
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt);

/// <summary>GET /release/list.</summary>
public sealed record ReleaseRequestList(
    [property: JsonPropertyName("requests")] IReadOnlyList<ReleaseRequest> Requests);

/// <summary>Usage day aggregate.</summary>
public sealed record UsageDay(
    [property: JsonPropertyName("day")] string Day,
    [property: JsonPropertyName("messages_count")] long MessagesCount,
    [property: JsonPropertyName("deliveries_count")] long DeliveriesCount);

public sealed record UsageDays(
    [property: JsonPropertyName("days")] IReadOnlyList<UsageDay> Days);

/// <summary>Outcome day aggregate.</summary>
public sealed record OutcomeDay(
    [property: JsonPropertyName("day")] string Day,
    [property: JsonPropertyName("sent")] int Sent,
    [property: JsonPropertyName("failed")] int Failed,
    [property: JsonPropertyName("read")] int Read);

public sealed record OutcomeDays(
    [property: JsonPropertyName("days")] IReadOnlyList<OutcomeDay> Days);

internal static class ListEquality
{
    public static bool Equal<T>(IReadOnlyList<T>? a, IReadOnlyList<T>? b)
    {
        // This also returns true when both lists are null.
        if (ReferenceEquals(a, b)) return true;
        if (a is null || b is null || a.Count != b.Count) return false;
        for (var i = 0; i < a.Count; i++)
            if (!Equals(a[i], b[i])) return false;
        return true;
    }
}
