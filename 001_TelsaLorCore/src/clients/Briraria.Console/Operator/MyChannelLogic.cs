using System.Globalization;
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>
/// "개인 구독 채널" 화면의 순수 로직(UI 없음).
/// 모두 static으로 두어 화면 상태와 무관하게 호출한다.
/// </summary>
public static class MyChannelLogic
{
    /// <summary>구독자 표시값 폴백.</summary>
    public const string NoNameMember = "이름 없는 구성원";

    /// <summary>응답 결론이 아직 없을 때.</summary>
    public const string NoResponseYet = "아직 응답이 없습니다";

    /// <summary>응답 누적 동점일 때의 결론 문장.</summary>
    public const string TiedVerdict = "지금까지의 결론: 의견이 팽팽합니다";

    /// <summary>
    /// 요약 카드의 '이번 주 발송': 오늘 로컬 날짜를 포함한 최근 7일의 발송 건수 합.
    /// </summary>
    public static int WeeklySent(IReadOnlyList<UsageDay> days, DateTimeOffset now)
    {
        var start = now.LocalDateTime.AddDays(-6).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        long sent = 0;
        foreach (var d in days)
        {
            if (string.CompareOrdinal(d.Day, start) >= 0) { sent += d.MessagesCount; }
        }
        return (int)Math.Min(sent, int.MaxValue);
    }

    /// <summary>
    /// 평균 열람률(%) = round(Σread/Σsent × 100), 분모 0이면 null —
    /// 일자별 율을 평균하지 않고 원시값을 모아 계산한다.
    /// </summary>
    public static int? AvgReadRate(IReadOnlyList<OutcomeDay> days)
    {
        var sent = days.Sum(d => d.Sent);
        return sent <= 0 ? null : (int)Math.Round((double)days.Sum(d => d.Read) / sent * 100, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// 문항을 보여줄 메시지: 최신 순 ask 중 상위 메시지가 없고 상세가 있으며
    /// 만료되지 않은 첫 번째 id, 없으면 null.
    /// </summary>
    public static string? ActiveAsk(IReadOnlyList<ConsoleHistoryItem> items,
        IReadOnlyDictionary<string, ConsoleMessageDetail> details, DateTimeOffset now)
    {
        foreach (var it in items.OrderByDescending(i => i.CreatedAt))
        {
            if (it.Kind != "ask" || it.ParentMessageId != null) { continue; }
            if (!details.TryGetValue(it.MessageId, out var d)) { continue; }
            if (d.ExpiresAt is { } ex && ex <= now) { continue; }
            return it.MessageId;
        }
        return null;
    }

    /// <summary>
    /// since 이후에 생성된 구독자 수, since가 없으면 0.
    /// </summary>
    public static int NewMemberCount(IReadOnlyList<ConsoleSubscriber> subs, DateTimeOffset? since)
        => since is not { } s ? 0 : subs.Count(x => x.CreatedAt > s);

    public static string DisplayName(ConsoleSubscriber sub)
        => !string.IsNullOrEmpty(sub.OwnerDisplayName) ? sub.OwnerDisplayName!
            : !string.IsNullOrEmpty(sub.ExternalId) ? sub.ExternalId!
            : NoNameMember;

    /// <summary>
    /// 상세 한 줄 요약: "{제목 or 본문} — {kind별 집계} ({total}명 중)".
    /// ask면 중간점으로 이은 선지별+미응답, 아니면 읽음 건수를 쓴다.
    /// </summary>
    public static string SummaryLine(string title, string body, string kind, ResponseStats stats, int total)
    {
        var head = string.IsNullOrEmpty(title) ? body : title;
        if (kind == "ask")
        {
            var responded = Responded(stats);
            var unanswered = Math.Max(0, total - responded);
            var parts = stats.Choices.Select(c => c.Label + " " + c.Count).Append("미응답 " + unanswered);
            return head + " — " + string.Join(" · ", parts) + " (" + total + "명 중)";
        }
        return head + " — " + total + "명 중 " + stats.Deliveries.Read + "명 읽음";
    }

    /// <summary>
    /// 결과 판정 줄: ask는 누적 응답의 다수·동점 판정, 그 외는 읽음 건수.
    /// </summary>
    public static string VerdictLine(string kind, ResponseStats stats, int total)
    {
        if (kind != "ask") { return total + "명 중 " + stats.Deliveries.Read + "명이 읽었습니다"; }
        var responded = Responded(stats);
        if (responded <= 0) { return NoResponseYet; }
        // 최다 득표를 뽑는다(동점이면 먼저 나온 선지).
        ResponseChoice? top = null;
        foreach (var c in stats.Choices)
        {
            if (top is null || c.Count > top.Count) { top = c; }
        }
        if (top is null || top.Count <= 0) { return NoResponseYet; }
        if (stats.Choices.Count(c => c.Count == top.Count) > 1) { return TiedVerdict; }
        var pct = (int)Math.Round((double)top.Count / responded * 100, MidpointRounding.AwayFromZero);
        return "지금까지의 결론: " + top.Label + "이(가) 다수 (" + pct + "%)";
    }

    /// <summary>
    /// '다시 알림' 재확인 초안: 원본 제목(없으면 본문 앞 20자)을 넣은 재확인 문구와,
    /// 마감 문구가 있으면 그 마감.
    /// </summary>
    public static (string Title, string Body) ReminderDraft(string originalTitle, string originalBody, string? deadlineText)
    {
        // "앞 20자"는 UTF-16 문자 수가 아닌 텍스트 요소 단위(서로게이트 쌍 보호)
        string subject;
        if (!string.IsNullOrEmpty(originalTitle)) { subject = originalTitle; }
        else
        {
            var info = new StringInfo(originalBody);
            subject = info.LengthInTextElements <= 20 ? originalBody : info.SubstringByTextElements(0, 20);
        }
        var body = "'" + subject + "' — 아직 응답하지 않으셨습니다. 확인 후 답해 주세요.";
        if (deadlineText != null) { body = body + " (마감: " + deadlineText + "까지)"; }
        return ("다시 알려드립니다", body);
    }

    /// <summary>
    /// 수신자 목록에서 고유 구독 id를 첫 등장 순으로 모은다.
    /// </summary>
    public static IReadOnlyList<string> PendingSubIds(IReadOnlyList<ConsoleRecipient> recipients)
    {
        var seen = new HashSet<string>(StringComparer.Ordinal);
        var ids = new List<string>();
        foreach (var r in recipients)
        {
            if (r.SubscriptionId is { } id && seen.Add(id)) { ids.Add(id); }
        }
        return ids;
    }

    /// <summary>
    /// 복사할 구독 링크: 서버에서 발급한 코드를 그대로 붙인다.
    /// </summary>
    public static string SubscribeUrl(string code) => "https://www.telsalor.com/s/" + code;

    /// <summary>예약 발송 실패 사유의 표시 문구.</summary>
    public static string ScheduleFailLabel(string reason) => reason switch
    {
        "quota_exceeded" => "발송 한도 초과",
        "no_recipients" => "받을 구성원 없음",
        _ => "발송 실패",
    };

    /// <summary>
    /// '다시 보내기'로 채울 초안: 원본의 종류·제목·본문·선지·이미지를 그대로 쓰고,
    /// ExpiresAt이 현재 시각 기준 이미 지났으면 마감은 비운다.
    /// </summary>
    public static ComposerDraft ResendDraft(ConsoleMessageDetail d, DateTimeOffset now)
    {
        var remaining = d.ExpiresAt is { } ex && ex > now ? ex : (DateTimeOffset?)null;
        return new ComposerDraft(d.Kind, d.Title, d.Body, d.Choices ?? Array.Empty<string>(), remaining, d.Image);
    }

    /// <summary>
    /// '결과 안내' 초안: "'{제목 or 본문}' 결과입니다." 뒤에 선지별 집계와 응답 수를 본문에 넣는다.
    /// </summary>
    public static ComposerDraft ResultShareDraft(ConsoleMessageDetail d, ResponseStats stats, int total)
    {
        var head = string.IsNullOrEmpty(d.Title) ? d.Body : d.Title;
        var respondedPart = total + "명 중 " + Responded(stats) + "명 응답";
        var counts = stats.Choices.Count == 0
            ? respondedPart
            : string.Join(" · ", stats.Choices.Select(c => c.Label + " " + c.Count)) + " (" + respondedPart + ")";
        return new ComposerDraft(
            "notify",
            "결과 안내",
            "'" + head + "' 결과입니다. " + counts,
            Array.Empty<string>(),
            null,
            null);
    }

    // 합계 규칙: 총계는 대기·발송·실패의 합, 응답 수는 선지별 응답과 자유 응답의 합.
    public static int Total(DeliveryCounts d) => unchecked(d.Queued + d.Sent + d.Failed);

    public static int Responded(ResponseStats s) => unchecked(s.Choices.Sum(c => c.Count) + s.FreeTextCount);
}
