using System.Collections.Generic;
using System.Text.Json;

namespace TelsaLor.Core.Operator;

/// <summary>A serializable snapshot of the composer state.</summary>
public sealed record ComposerDraft(
    string Kind,
    string Title,
    string Body,
    IReadOnlyList<string> Choices,
    DateTimeOffset? ExpiresAt,
    string? Image);
