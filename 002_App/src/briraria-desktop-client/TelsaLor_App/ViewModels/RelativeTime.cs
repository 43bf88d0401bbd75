namespace TelsaLor.App.ViewModels;

// 상대 표기: 방금 · n분 전 · n시간 전 · 어제 · n일 전 · n주 전 · 날짜.
public static class RelativeTime
{
    public static string Format(DateTimeOffset at, DateTimeOffset now)
    {
        var gap = now - at;
        if (gap < TimeSpan.FromMinutes(1)) return "방금";
        if (gap < TimeSpan.FromHours(1)) return $"{(int)gap.TotalMinutes}분 전";
        if (gap < TimeSpan.FromDays(1)) return $"{(int)gap.TotalHours}시간 전";
        if (gap < TimeSpan.FromDays(2)) return "어제";
        if (gap < TimeSpan.FromDays(7)) return $"{(int)gap.TotalDays}일 전";
        if (gap < TimeSpan.FromDays(30)) return $"{(int)(gap.TotalDays / 7)}주 전";
        return at.LocalDateTime.ToString("M월 d일");
    }
}
