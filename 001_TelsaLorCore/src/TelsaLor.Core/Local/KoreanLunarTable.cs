using System.Globalization;

namespace TelsaLor.Core.Local;

/// <summary>
/// 한국 음력 ↔ 양력 변환표. BCL의 <see cref="KoreanLunisolarCalendar"/>(한국천문연구원 기준)를 쓴다.
/// 중국 음력표와는 몇몇 해의 설날이 하루 어긋나므로 중국 달력을 쓰면 안 된다.
/// 달력의 월 번호는 윤달을 포함한 1..13 순번이다: 윤달 순번 L이면 L-1월의 윤달, 그 뒤는 한 칸씩 밀린다.
/// </summary>
public static class KoreanLunarTable
{
    private static readonly KoreanLunisolarCalendar Calendar = new();
    private static readonly int MinYear = Calendar.GetYear(Calendar.MinSupportedDateTime);
    private static readonly int MaxYear = Calendar.GetYear(Calendar.MaxSupportedDateTime);

    /// <summary>표에 있는 음력 해인지.</summary>
    public static bool InRange(int lunarYear) => lunarYear >= MinYear && lunarYear <= MaxYear;

    /// <summary>양력일의 음력 (연, 월, 일, 윤달). 표 밖이면 <c>null</c>.</summary>
    public static (int Year, int Month, int Day, bool IsLeap)? SolarToLunar(int year, int month, int day)
    {
        var date = new DateTime(year, month, day);
        if (date < Calendar.MinSupportedDateTime || date > Calendar.MaxSupportedDateTime) return null;
        var lunarYear = Calendar.GetYear(date);
        var index = Calendar.GetMonth(date);
        var leapIndex = Calendar.GetLeapMonth(lunarYear);
        var dayOfMonth = Calendar.GetDayOfMonth(date);
        if (leapIndex > 0 && index == leapIndex) return (lunarYear, index - 1, dayOfMonth, true);
        return (lunarYear, leapIndex > 0 && index > leapIndex ? index - 1 : index, dayOfMonth, false);
    }

    /// <summary>음력 (연, 월, 일, 윤달)의 양력일. 표에 없는 날짜(없는 윤달, 달 길이를 넘는 날)면 <c>null</c>.</summary>
    public static (int Year, int Month, int Day)? LunarToSolar(int lunarYear, int month, int day, bool leap)
    {
        if (!InRange(lunarYear) || month is < 1 or > 12) return null;
        if (leap && IntercalationMonth(lunarYear) != month) return null;
        var index = Index(lunarYear, month, leap);
        if (day < 1 || day > Calendar.GetDaysInMonth(lunarYear, index)) return null;
        try
        {
            var date = Calendar.ToDateTime(lunarYear, index, day, 0, 0, 0, 0);
            return (date.Year, date.Month, date.Day);
        }
        catch (ArgumentOutOfRangeException)
        {
            return null;
        }
    }

    /// <summary>윤달이 붙는 달(1..12). 윤달이 없는 해나 표 밖이면 0.</summary>
    public static int IntercalationMonth(int lunarYear)
        => InRange(lunarYear) && Calendar.GetLeapMonth(lunarYear) is > 0 and var leapIndex ? leapIndex - 1 : 0;

    /// <summary>음력 해·월의 일수(29 또는 30). 표 밖이면 30.</summary>
    public static int LunarDays(int lunarYear, int month, bool leap)
    {
        if (!InRange(lunarYear) || month is < 1 or > 12) return 30;
        var isLeap = leap && IntercalationMonth(lunarYear) == month;
        return Calendar.GetDaysInMonth(lunarYear, Index(lunarYear, month, isLeap));
    }

    private static int Index(int lunarYear, int month, bool leap)
    {
        var leapIndex = Calendar.GetLeapMonth(lunarYear);
        if (leap) return leapIndex;
        return leapIndex > 0 && month >= leapIndex ? month + 1 : month;
    }
}
