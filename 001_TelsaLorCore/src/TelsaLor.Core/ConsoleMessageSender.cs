using System.Collections.Generic;
using System.Linq;

namespace TelsaLor.Core.Api;

/// <summary>
/// 유니캐스트(읽은 구독 하나) 또는 브로드캐스트(null).
/// 등록 개수 > 1 인 브로드캐스트는 HTTP로 409 application_recipient_ambiguous일 수
/// 있으므로 콘솔은 구독별 유니캐스트 경로를 쓴다 (Core.md §ConsoleMessageSender 경계).
/// </summary>
public sealed record SendTarget(IReadOnlyList<string>? SubscriptionIds)
{
    public static SendTarget Broadcast { get; } = new((IReadOnlyList<string>?)null);

    public static SendTarget Subs(IEnumerable<string> ids) => new(ids.ToList());

    public bool IsBroadcast => SubscriptionIds is null;

    public bool Equals(SendTarget? other) =>
        other is not null && ListEquality.Equal(SubscriptionIds, other.SubscriptionIds);

    public override int GetHashCode() => SubscriptionIds is null ? 0 : SubscriptionIds.Count + 1;
}
