using System.Collections.Generic;
using System.Linq;
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>User-facing composer copy.</summary>
public static class ComposerText
{
    public const string QuotaExceeded = "오늘 보낼 수 있는 알림을 다 썼습니다. 내일 다시 시도해 주세요.";

    /// <summary>ImageTooLarge on a file upload = upload not unlocked (Free).</summary>
    public const string UploadLocked =
        "파일 업로드는 Standard 요금제부터 사용할 수 있습니다. 이미지 링크는 그대로 붙이실 수 있습니다.";

    public const string LoginRequired = "로그인이 필요합니다.";
    public const string ResendLoadFailed = "메시지를 불러오지 못했습니다.";

    /// <summary>SubscriptionInactive — the trial has lapsed and sending is gated.</summary>
    public const string PlanExpired =
        "무료 체험이 끝나 발송이 막혀 있습니다. 콘솔에서 플랜을 선택해 주세요.";

    /// <summary>The recipient pill's label. prefill == null is the channel-wide send.</summary>
    public static string RecipientLabel(
        IReadOnlyList<ConsoleSubscriber>? prefill,
        int total)
    {
        if (prefill == null) return $"전체 {total}명";
        var first = prefill.Count > 0 ? MyChannelLogic.DisplayName(prefill[0]) : "";
        return prefill.Count == 1 ? first : $"{first} 외 {prefill.Count - 1}명";
    }

    /// <summary>The default deadline = tomorrow 18:00 at the offset of <paramref name="now"/>.</summary>
    public static DateTimeOffset DefaultDeadline(DateTimeOffset now) => TomorrowAt(now, 18);

    /// <summary>The default schedule = tomorrow 08:00: a full sleep away from now.</summary>
    public static DateTimeOffset DefaultSchedule(DateTimeOffset now) => TomorrowAt(now, 8);

    private static DateTimeOffset TomorrowAt(DateTimeOffset now, int hour)
    {
        var local = now.Date.AddDays(1);
        return new DateTimeOffset(local.Year, local.Month, local.Day, hour, 0, 0, now.Offset);
    }

    /// <summary>Empty answer set = free text.</summary>
    public static IReadOnlyList<string>? AskChoices(
        string kind,
        bool wantsChoices,
        IReadOnlyList<string> raw) =>
        kind != "ask" || !wantsChoices ? null : raw.Select(c => c.Trim()).ToList();

    /// <summary>The toast's one line: the same instant Compact.ScheduleAt implies.</summary>
    public static string ScheduleToastLine(DateTimeOffset at) =>
        at.ToString("M월 d일 HH:mm", System.Globalization.CultureInfo.InvariantCulture) + "에 보냅니다";
}
