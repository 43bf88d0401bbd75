using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>멤버 행 텍스트. 가입일은 OS 현지 시간대의 월/일로 표시한다(<c>DateTimeOffset.LocalDateTime</c>).</summary>
public static class MemberRowText
{
    public const string NoExternalId = "아이디 미입력";
    public const string PushOn = "알림 켜짐";
    public const string PushOff = "알림 꺼짐";

    public static string Subtitle(ConsoleSubscriber sub)
    {
        var name = string.IsNullOrEmpty(sub.ExternalId) ? NoExternalId : sub.ExternalId;
        var d = sub.CreatedAt.LocalDateTime;
        var subtitle = $"{name} · {d.Month}월 {d.Day}일 가입";
        if (!string.IsNullOrEmpty(sub.OwnerNote))
            subtitle += $" · 📝 {sub.OwnerNote}";
        return subtitle;
    }

    public static bool IsAnonymous(ConsoleSubscriber sub) =>
        string.IsNullOrEmpty(sub.OwnerDisplayName) && string.IsNullOrEmpty(sub.ExternalId);

    public static string PushLabel(bool pushEnabled) => pushEnabled ? PushOn : PushOff;
}
