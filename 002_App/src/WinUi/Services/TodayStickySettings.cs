namespace TelsaLor.App.Services;

/// <summary>
/// 오늘 스티커의 기기 선호(자동 표시·항상 위·스킨)와 스티커가 기억하는 상태
/// (마지막으로 띄운 날, 열어 둔 채였는지, 화면 위 위치)를 로컬 설정에 둔다.
/// </summary>
public static class TodayStickySettings
{
    private const string AutoShowKey = "todaySticky.autoShow";
    private const string AlwaysOnTopKey = "todaySticky.alwaysOnTop";
    private const string SkinKey = "todaySticky.skin";
    private const string LastShownDayKey = "todaySticky.lastShownDay";
    private const string OpenAtExitKey = "todaySticky.openAtExit";
    private const string AnchorKey = "todaySticky.anchor";

    /// <summary>시작할 때 오늘 할 일이 남아 있으면 하루 한 번 띄운다. 기본 켜짐.</summary>
    public static bool AutoShow
    {
        get => Bool(AutoShowKey, true);
        set => LocalSettings.Set(AutoShowKey, value ? 1 : 0);
    }

    /// <summary>다른 창 위에 띄워 둔다. 기본 꺼짐.</summary>
    public static bool AlwaysOnTop
    {
        get => Bool(AlwaysOnTopKey, false);
        set => LocalSettings.Set(AlwaysOnTopKey, value ? 1 : 0);
    }

    public static TodayStickySkin Skin
    {
        get => LocalSettings.GetString(SkinKey) switch
        {
            "paper" => TodayStickySkin.Paper,
            "accent" => TodayStickySkin.Accent,
            _ => TodayStickySkin.Glass,
        };
        set => LocalSettings.Set(SkinKey, value switch
        {
            TodayStickySkin.Paper => "paper",
            TodayStickySkin.Accent => "accent",
            _ => "glass",
        });
    }

    /// <summary>마지막으로 띄운 날(<c>TodaySticky.DayKey</c>, "yyyy-MM-dd"). 없으면 빈 문자열.</summary>
    public static string LastShownDay
    {
        get => LocalSettings.GetString(LastShownDayKey) ?? "";
        set => LocalSettings.Set(LastShownDayKey, value);
    }

    /// <summary>스티커를 연 채로 앱이 끝났는지 — 열 때 켜고 사용자가 닫을 때 끈다.</summary>
    public static bool OpenAtExit
    {
        get => Bool(OpenAtExitKey, false);
        set => LocalSettings.Set(OpenAtExitKey, value ? 1 : 0);
    }

    /// <summary>창 오른쪽 위 모서리(DIP, <c>TodaySticky.FormatAnchor</c>). 없으면 null.</summary>
    public static string? Anchor
    {
        get => LocalSettings.GetString(AnchorKey);
        set => LocalSettings.Set(AnchorKey, value ?? "");
    }

    /// <summary>키가 없으면 기본값, 0이 아닌 값은 켜짐.</summary>
    private static bool Bool(string key, bool fallback) => LocalSettings.GetInt(key) is { } value ? value != 0 : fallback;
}
