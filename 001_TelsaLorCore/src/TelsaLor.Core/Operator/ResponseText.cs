/*
 * Turns console data into operator display text and button states: recipient status with a tone,
 * thread previews, progress counts, remind and share eligibility, and day separators. Totals and
 * responded counts come from MyChannelLogic, and pending is derived from them.
 */
using System.Globalization;
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

public static class ResponseText
{
    public const string FollowUpLocked =
        "답을 받는 후속 질문은 Standard 플랜 기능입니다. 답장 없는 안내는 보낼 수 있습니다.";
    private const string Choice = "의견";
    private const string Notice = "공지";

    /// <summary>
    /// Order decides the result: a choice beats a body, and a read mark beats failure, so a
    /// recipient who read the message but failed and never answered shows as unanswered and read.
    /// </summary>
    public static (string Text, StatusTone Tone) RecipientStatus(ConsoleRecipient r) => r.Choice switch
    {
        { } c => (c + (r.RepliedAt is { } at ? " · " + at.ToLocalTime().ToString("M월 d일 HH:mm", CultureInfo.InvariantCulture) : ""), StatusTone.Good),
        _ when !string.IsNullOrEmpty(r.Body) => (r.Body!, StatusTone.Good),
        _ when r.ReadAt is not null => ("미응답 · 읽음", StatusTone.Warn),
        _ when r.Status == "failed" => ("전송 실패", StatusTone.Bad),
        _ => ("미응답", StatusTone.Warn),
    };

    public static (string Text, bool HasReply) ThreadPreview(ConsoleThreadSummary t)
    {
        var mine = t.LastBy == "operator";
        var reply = mine ? "↩ " : "";
        // The turn count is appended only from three turns up.
        var count = t.Turns >= 3 ? " (대화 " + t.Turns + ")" : "";
        return (reply + "\"" + t.LastPreview + "\"" + count, mine);
    }

    public static string TurnBadge(string state) => state == "mine" ? "내 차례" : "응답 대기 중";

    public static string KindPill(string kind) => kind == "ask" ? Choice : Notice;

    public static int Total(ResponseStats st) => MyChannelLogic.Total(st.Deliveries);
    public static int Responded(ResponseStats st) => MyChannelLogic.Responded(st);
    /// <summary>
    /// Clamped so that a responded count above the total never gives a negative pending count.
    /// </summary>
    public static int Pending(ResponseStats st) => Math.Max(0, Total(st) - Responded(st));

    /// <summary>
    /// Asks count responses; notices count reads.
    /// </summary>
    public static int Done(string kind, ResponseStats st) => kind == "ask" ? Responded(st) : st.Deliveries.Read;

    /// <summary>
    /// Expiry is inclusive: an ExpiresAt equal to now counts as expired.
    /// </summary>
    public static bool IsExpired(ConsoleMessageDetail d, DateTimeOffset now) => d.ExpiresAt is { } e && e <= now;

    public static string ProgressLine(string kind, ResponseStats st) => Done(kind, st) + " / " + Total(st);

    public static bool CanRemind(ConsoleMessageDetail d, ResponseStats st, DateTimeOffset now) =>
        d.Kind == "ask" && Pending(st) > 0 && !IsExpired(d, now);

    /// <summary>
    /// Sharing needs at least one response plus either expiry or every recipient having answered.
    /// </summary>
    public static bool CanShareResult(ConsoleMessageDetail d, ResponseStats st, DateTimeOffset now) =>
        d.Kind == "ask" && Responded(st) > 0 && (IsExpired(d, now) || Pending(st) == 0);

    public static string ShareResultTip(ConsoleMessageDetail d, ResponseStats st, DateTimeOffset now) =>
        Responded(st) == 0 ? "아직 응답이 없습니다"
        : CanShareResult(d, st, now) ? "집계 결과를 구성원 전체에게 공지로 보냅니다"
        : "마감되거나 전원이 답하면 보낼 수 있습니다";

    /// <summary>
    /// Marks each entry that starts a new local day, and the first entry is always marked; times on
    /// the 1st, 1st and 2nd give true, false, true.
    /// </summary>
    public static IReadOnlyList<bool> DaySeparatorFlags(IReadOnlyList<DateTimeOffset> times)
    {
        var flags = new bool[times.Count];
        DateTime? last = null;
        for (int i = 0; i < times.Count; i++)
        {
            var day = times[i].ToLocalTime().Date;
            flags[i] = last is null || last.Value != day;
            last = day;
        }
        return flags;
    }

    public static string DayLabel(DateTimeOffset at, DateTimeOffset? now = null)
    {
        var day = at.ToLocalTime().Date;
        // Without now, the current time is used; days older than yesterday fall through to the
        // month-day format.
        var today = (now ?? DateTimeOffset.Now).ToLocalTime().Date;
        if (day == today) return "오늘";
        if (day == today.AddDays(-1)) return "어제";
        return day.ToString("M월 d일", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Falls back from display name to external id to a placeholder, skipping empty strings.
    /// </summary>
    public static string DisplayName(ConsoleRecipient r) =>
        !string.IsNullOrEmpty(r.OwnerDisplayName) ? r.OwnerDisplayName!
        : !string.IsNullOrEmpty(r.ExternalId) ? r.ExternalId!
        : "이름 없는 구성원";
}
