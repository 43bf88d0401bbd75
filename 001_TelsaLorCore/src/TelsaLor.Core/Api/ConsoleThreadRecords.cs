using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>요약 (스펙 2.6 GET /api/console/threads).</summary>
public sealed record ConsoleThreadSummaries(
    [property: JsonPropertyName("threads")] IReadOnlyList<ConsoleThreadSummary> Threads,
    [property: JsonPropertyName("can_continue")] bool? CanContinue);

/// <summary>
/// 요약 1건 — 대화 시작 표식(cwd) 없이 바인드된 스레드만 나열된다 (스펙 2.5).
/// </summary>
public sealed record ConsoleThreadSummary(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("turns")] int Turns,
    [property: JsonPropertyName("last_turn_at")] DateTimeOffset LastTurnAt,
    [property: JsonPropertyName("last_by")] string LastBy,
    [property: JsonPropertyName("last_preview")] string LastPreview,
    [property: JsonPropertyName("state")] string State);

/// <summary>스레드 한 번에 보기 응답 — 이어 쓸 수 있는지 여부와 턴 목록 (스펙 2.7).</summary>
public sealed record ConsoleThreadPage(
    [property: JsonPropertyName("can_continue")] bool CanContinue,
    [property: JsonPropertyName("turns")] IReadOnlyList<ConsoleThreadTurn> Turns);
