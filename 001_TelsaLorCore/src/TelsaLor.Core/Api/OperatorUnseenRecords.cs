using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// 운영자 미확인 요약 (spec/문서 7). 채널별 건수와 메시지 목록, 전체 건수를 돌려준다.
/// 상세 본문은 받은 메시지 패널과 같은 경로로만 받는다 (원칙 2).
/// </summary>
public sealed record OperatorUnseen(
    [property: JsonPropertyName("channels")] IReadOnlyList<OperatorUnseenChannel> Channels,
    [property: JsonPropertyName("total")] int Total);

public sealed record OperatorUnseenChannel(
    [property: JsonPropertyName("application_id")] string ApplicationId,
    [property: JsonPropertyName("count")] int Count,
    [property: JsonPropertyName("latest_message_id")] string LatestMessageId,
    [property: JsonPropertyName("latest_at")] DateTimeOffset LatestAt,
    [property: JsonPropertyName("messages")] IReadOnlyList<OperatorUnseenMessage> Messages)
{
    public bool Equals(OperatorUnseenChannel? other) =>
        other is not null
        && ApplicationId == other.ApplicationId
        && Count == other.Count
        && LatestMessageId == other.LatestMessageId
        && LatestAt == other.LatestAt
        && ListEquality.Equal(Messages, other.Messages);

    public override int GetHashCode() =>
        HashCode.Combine(ApplicationId, Count, LatestMessageId, LatestAt);
}

public sealed record OperatorUnseenMessage(
    [property: JsonPropertyName("message_id")] string MessageId,
    [property: JsonPropertyName("count")] int Count);

/// <summary>
/// POST /api/threads/{subscription_id}/seen 본문. 서버는 이 구독의 스레드
/// 이벤트만 미읽음표에서 지워 돌려준다 (spec/문서 7 "항목 3 스레드 본문 읽음").
/// </summary>
public sealed record ThreadSeenRequest(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId);
