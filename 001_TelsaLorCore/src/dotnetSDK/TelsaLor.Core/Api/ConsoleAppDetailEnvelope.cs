using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>6.11 명세 — `GET /api/apps/{id}` 의 envelope:
/// `{ "application": ConsoleAppDetail }`.</summary>
public sealed record ConsoleAppDetailEnvelope(
    [property: JsonPropertyName("application")] ConsoleAppDetail Application);
