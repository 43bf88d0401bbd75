using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>6.12 명세 — 구독자 페이지: `{ "subscribers": [...], "next_cursor": … }`.</summary>
public sealed record ConsoleSubscriberPage(
    [property: JsonPropertyName("subscribers")] IReadOnlyList<ConsoleSubscriber> Subscribers,
    [property: JsonPropertyName("next_cursor")] string? NextCursor);
