namespace TelsaLor.Core.Local;

/// <summary>채널 종료 구독 상태(스펙 `briraria-spec/subscriber-ended-channel.md`) —
/// <see cref="LocalSubscription"/>의 순수 파생.</summary>
public static class EndedChannel
{
    /// <summary>채널 카드·관리 행의 칩 라벨.</summary>
    public const string Chip = "채널 종료";
    /// <summary>채널 카드 본문 — 차단·만료·해지가 아니라 채널 소거된 상태.</summary>
    public const string Body = "더 이상 이 채널의 알림을 받을 수 없습니다. 지금까지 받은 알림은 그대로 볼 수 있습니다.";
    /// <summary>답장 화면 구독 상태 줄.</summary>
    public const string ReplyBlocked = "종료된 채널에는 답할 수 없습니다.";
    /// <summary>관리 화면 행 주 버튼 라벨.</summary>
    public const string Unsubscribe = "구독 취소";

    public static bool IsEnded(LocalSubscription s) => s.EndedReason is not null;

    /// <summary>개발자 계정이 해지되어 종료됐는가(스펙 §2-3).</summary>
    public static bool EndedByAccountClose(LocalSubscription s) => s.EndedReason == "account_closed";

    /// <summary>종료 사유 보조 라인(본문·상태 줄 하단, 스펙 §2-3) — 계정 해지면 해지 문구,
    /// 그 외는 삭제 문구.</summary>
    public static string ReasonText(LocalSubscription s)
        => EndedByAccountClose(s) ? "개발자 계정이 해지된 채널입니다"
            : "삭제된 채널입니다";

    /// <summary>목록 배치(스펙 §3) — 종료 행만 종료 시각 내림차순으로 마지막에 몰아 모은다.</summary>
    public static IReadOnlyList<LocalSubscription> EndedLast(IEnumerable<LocalSubscription> items)
    {
        var all = items.ToList();
        // 활성 그룹은 입력 순서를 그대로 유지한다(의도적으로 정렬하지 않는다).
        // 종료 그룹만 종료 시각 내림차순으로 모은다 — EndedAt null이면 맨 끝.
        return all.Where(s => !IsEnded(s))
            .Concat(all.Where(IsEnded)
                .OrderByDescending(s => s.EndedAt.HasValue)
                .ThenByDescending(s => s.EndedAt ?? DateTimeOffset.MinValue)
                .ThenBy(s => s.SubscriptionId, StringComparer.Ordinal)).ToList();
    }

    /// <summary>CSV 내보내기 행(스펙 §5) — 종료된 구독은 빼고 정상 행만 쓴다.</summary>
    public static IEnumerable<LocalSubscription> Exportable(IEnumerable<LocalSubscription> items)
        => items.Where(s => !IsEnded(s));
}
