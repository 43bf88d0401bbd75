/*
 * Record for one answer choice as the JSON gives it: its index, label and count.
 */
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

public sealed record ResponseChoice(
    [property: JsonPropertyName("index")] int Index,
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("count")] int Count
);
