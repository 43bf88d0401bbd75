namespace TelsaLor.Core.Local;

/// <summary>이오스 디데이 알림 스펙(briraria-dday docs/local-notification-spec.md) 구현.</summary>
public static class DDayCalc
{
    /// <summary>로컬 예약 예산·롤링 구간(스펙 §5-1).</summary>
    public const int DefaultBudget = 60;
    public const int DefaultRollingK = 3;

    /// <summary>싱크 타이틀. 디데이 알림의 식별선 — 이 봉투는 알림 뷰가 보지 않는다.</summary>
    public const string ReminderTitle = "이오스 디데이";

    /// <summary>기준일까지 남은 날수(플랫폼 로컬 달력일 차이): 양수 남음, 0 오늘, 음수 지남.</summary>
    public static int Days(DateTimeOffset target, DateTimeOffset now)
        => (int)(Day(target) - Day(now)).TotalDays;

    /// <summary>카운트 뱃지·카드 오른쪽 상단용: D-3·D-DAY·D+12.</summary>
    public static string Label(int days)
        => days > 0 ? $"D-{days}" : days == 0 ? "D-DAY" : $"D+{-days}";

    /// <summary>카드 날짜 줄: "오늘 · 6월 21일 (일)" / "내일 · ..." / "6월 21일 (일)".</summary>
    public static string DateLine(DateTimeOffset date, int days)
    {
        // The fixed ko-KR culture keeps (ddd) in Korean weekday names whatever the device culture
        // is.
        var formatted = Day(date).ToString("M월 d일 (ddd)", Ko);
        return days switch
        {
            0 => "오늘 · " + formatted,
            1 => "내일 · " + formatted,
            _ => formatted,
        };
    }

    /// <summary>양력일의 음력 표기(스펙 §5-3): "음력 4월 9일" / "음력 윤2월 1일".</summary>
    public static string LunarLabel(DateTimeOffset solarDate)
    {
        var d = Day(solarDate);
        // A date outside the lunar table gives an empty label.
        if (KoreanLunarTable.SolarToLunar(d.Year, d.Month, d.Day) is not var (_, month, day, leap))
            return "";
        return leap ? $"음력 윤{month}월 {day}일" : $"음력 {month}월 {day}일";
    }

    /// <summary>음력 (연, 월, 일)의 양력일. 표에 없는 날짜면 <c>null</c>(스펙 §5-3).</summary>
    public static DateTimeOffset? SolarDate(int lunarYear, int month, int day, bool leap)
        => KoreanLunarTable.LunarToSolar(lunarYear, month, day, leap) is var (y, m, d)
            ? Wrap(new DateTime(y, m, d))
            : null;

    /// <summary>음력 피커 스코프: 해당 음력 해에 이 달의 윤달이 존재하는지(표 데이터 기준).</summary>
    public static bool HasLeapMonth(int lunarYear, int month)
        => KoreanLunarTable.IntercalationMonth(lunarYear) == month;

    /// <summary>음력 피커 스코프: 해당 음력 해·월의 일수(대소).</summary>
    public static int LunarDaysInMonth(int lunarYear, int month, bool leap)
        => KoreanLunarTable.LunarDays(lunarYear, month, leap);

    /// <summary>다가오는 발생일(스펙 §4-1 — 아직 오지 않았으면 그 발생일, 지났으면 반복 규칙으로
    /// 다음 발생일). 없으면 기준일.</summary>
    public static DateTimeOffset NextOccurrence(LocalDDay d, DateTimeOffset now)
    {
        var date = d.IsLunar && d.LunarYear is { } ly && d.LunarMonth is { } lm && d.LunarDay is { } ld
            ? Day(SolarDate(ly, lm, ld, d.IsLeapMonth ?? false) ?? d.Date)
            : Day(d.Date);
        // Without a repeat rule the base date is returned even if it has passed, and Partition
        // then places the item under past.
        if (d.RepeatRule is not { } rule)
            return Wrap(date);

        var today = Day(now);
        var anchor = Day(d.Date);
        return rule switch
        {
            DDayRepeatRule.Weekly => Wrap(today.AddDays(((int)anchor.DayOfWeek - (int)today.DayOfWeek + 7) % 7)),
            DDayRepeatRule.Monthly => Wrap(d.IsMonthlyLastDay ? NextMonthEnd(today) : NextMonthlyDay(anchor.Day, today) ?? date),
            DDayRepeatRule.Yearly when !d.IsLunar => Wrap(NextYearlyClamped(anchor.Month, anchor.Day, today) ?? date),
            DDayRepeatRule.Yearly when d.LunarMonth is { } lunarMonth && d.LunarDay is { } lunarDay => NextLunarYearly(lunarMonth, lunarDay, today, d.IsLeapMonth ?? false) is { } slunar ? Wrap(slunar) : Wrap(date),
            _ => Wrap(date),
        };
    }

    public static DateTimeOffset WeeklyAnchor(DayOfWeek weekday, DateTimeOffset now)
    {
        var today = Day(now);
        return Wrap(today.AddDays(((int)weekday - (int)today.DayOfWeek + 7) % 7));
    }

    /// <summary>매월 N일 앵커(오늘 이후 N일이 있는 가장 가까운 달). 말일은 월마다 달라지므로 말일 규칙이 따로 처리한다.</summary>
    public static DateTimeOffset MonthlyAnchor(int day, DateTimeOffset now)
        => Wrap(NextMonthlyDay(day, Day(now)) ?? Day(now));

    /// <summary>발생 회차(1주년=1, 2주년=2 …). 양력 기념일은 발생일 연도 차이, 음력 생일은 그 시점의
    /// 음력 연도 차이 — 같은 양력일이라도 음력으로는 다른 회차가 될 수 있다. 매년 반복이 아니거나
    /// 기준일 이전이면 <c>null</c>.</summary>
    public static int? Ordinal(LocalDDay d, DateTimeOffset occurrence)
    {
        if (d.RepeatRule is not DDayRepeatRule.Yearly)
            return null;
        var start = d.IsLunar
            ? d.LunarYear
                ?? Day(d.Date).Year // 음력 원본이 없는 스냅샷은 양력으로 근사한다
            : Day(d.Date).Year;
        // A solar date early in the year can still belong to the previous lunar year. The lunar
        // year is therefore read from the table, with the solar year as a fallback when the date
        // is outside it.
        var occurrenceYear = d.IsLunar
            ? KoreanLunarTable.SolarToLunar(Day(occurrence).Year, Day(occurrence).Month, Day(occurrence).Day) is var (ly, _, _, _)
                ? ly
                : Day(occurrence).Year
            : Day(occurrence).Year;
        // An occurrence in the starting year gives 1. An occurrence in an earlier year gives a
        // value below 1 and returns null.
        var ordinal = occurrenceYear - start + 1;
        return ordinal >= 1 ? ordinal : null;
    }

    /// <summary>오늘 발생 개수(스펙 §6-3).</summary>
    public static int TodayCount(IReadOnlyList<LocalDDay> items, DateTimeOffset now)
    {
        var today = Day(now);
        return items.Count(d => Day(NextOccurrence(d, now)) == today);
    }

    /// <summary>목록 분리(스펙 UX-6 — 다가오는 날짜 순, 지난 날짜는 반복 없는 것만 최근 순으로 묶는다).</summary>
    public sealed record Groups
    {
        public Groups(IReadOnlyList<LocalDDay> Upcoming, IReadOnlyList<LocalDDay> Past)
        {
            this.Upcoming = Upcoming;
            this.Past = Past;
        }

        public IReadOnlyList<LocalDDay> Upcoming { get; init; }

        public IReadOnlyList<LocalDDay> Past { get; init; }

        public void Deconstruct(out IReadOnlyList<LocalDDay> Upcoming, out IReadOnlyList<LocalDDay> Past)
        {
            Upcoming = this.Upcoming;
            Past = this.Past;
        }
    }

    public static Groups Partition(IReadOnlyList<LocalDDay> items, DateTimeOffset now)
    {
        var today = Day(now);
        var rows = new List<(LocalDDay D, DateTime NextDay)>();
        foreach (var d in items)
        {
            var next = Day(NextOccurrence(d, now));
            rows.Add((d, next));
        }
        // A repeating item is always listed as upcoming, because its next occurrence is recomputed
        // from today.
        var upcoming = rows.Where(r => r.D.IsRepeating || r.NextDay >= today)
            .OrderBy(x => x.NextDay).Select(x => x.D).ToList();
        var past = rows.Where(r => !r.D.IsRepeating && r.NextDay < today)
            .OrderByDescending(x => x.NextDay).Select(x => x.D).ToList();
        return new Groups(upcoming, past);
    }

    /// <summary>시계 카드에 표시할 대표 항목(스펙 UX-6 — 다가오는 우선).</summary>
    public static LocalDDay? Nearest(IReadOnlyList<LocalDDay> items, DateTimeOffset now)
        => Partition(items, now).Upcoming.FirstOrDefault();

    // --- 로컬 예약 계산(스펙 §5-1) ---

    /// <summary>lead 슬라이더 옵션(스펙 §6-2).</summary>
    public static readonly int[] LeadOptions = { 0, 1, 2, 3, 7 };

    public static string ReminderId(LocalDDay d, int lead) => $"dday-{d.Id}-L{lead}";

    /// <summary>싱크 본문(스펙 §5-2).</summary>
    public static string ReminderBody(string title, int daysUntil)
        => (daysUntil switch
        {
            0 => "오늘입니다",
            1 => "내일입니다",
            _ => $"{daysUntil}일 남았습니다",
        }) + " · '" + title + "'";

    /// <summary>예약 목록(스펙 §5-1 BGTask 경로): 반복은 다음 발생일부터 롤링 구간만큼, 비반복은 단발만,
    /// 알림 시각이 없는 항목·이미 지난 발화 시각은 제외, 총 예산으로 제한.</summary>
    public static IReadOnlyList<DDayReminder> PlannedReminders(IReadOnlyList<LocalDDay> items, DateTimeOffset now, int budget = DefaultBudget, int rollingK = DefaultRollingK)
    {
        var list = new List<DDayReminder>();
        foreach (var t in items)
        {
            if (t.ReminderAt is not { } time)
                continue;
            foreach (var lead in t.EffectiveLeadDays)
            {
                // The lead is part of the ID, so each lead day gets its own reminder. Repeating
                // items also get a -i suffix for each rolled occurrence.
                var id = ReminderId(t, lead);
                var body = ReminderBody(t.Title, lead);
                if (!t.IsRepeating)
                {
                    var fire = At(time, Day(NextOccurrence(t, now)).AddDays(-lead));
                    // Fire times at or before now are dropped.
                    if (fire > now)
                        list.Add(new DDayReminder(id, ReminderTitle, body, fire, t.Id));
                    continue;
                }
                var cursor = now;
                for (var i = 0; i < rollingK; i++)
                {
                    // i번째 발생일은 (i-1)번째 이후의 다음 발생일
                    var occurrence = Day(NextOccurrence(t, cursor));
                    // Step the cursor one day past this occurrence. NextOccurrence never returns a
                    // day before its input day, so without this step every pass would return the
                    // same occurrence and schedule it rollingK times.
                    cursor = Wrap(occurrence.AddDays(1));
                    var fire = At(time, occurrence.AddDays(-lead));
                    if (fire > now)
                        list.Add(new DDayReminder($"{id}-{i}", ReminderTitle, body, fire, t.Id));
                }
            }
        }
        // Sort before Take so the budget keeps the earliest fire times across all items. A
        // negative budget is treated as zero.
        return list.OrderBy(r => r.FireAt).Take(Math.Max(0, budget)).ToList();
    }

    // --- 날짜 유틸(플랫폼 로컬 달력일) ---

    private static DateTime Day(DateTimeOffset v) => v.ToLocalTime().Date;

    // 이 날짜의 로컬 자정을 그날의 로컬 오프셋으로 감싼다
    private static DateTimeOffset Wrap(DateTime day)
        => new(day, TimeZoneInfo.Local.GetUtcOffset(day));

    private static DateTimeOffset At(DateTimeOffset time, DateTime day)
    {
        var t = time.ToLocalTime();
        // Only the hour and minute of ReminderAt are used. Seconds are dropped.
        return Wrap(day).AddHours(t.Hour).AddMinutes(t.Minute);
    }

    /// <summary>오늘 이후 가장 가까운 day일. 그 날짜가 없는 달은 건너뛴다(최대 48개월).</summary>
    private static DateTime? NextMonthlyDay(int day, DateTime today)
    {
        var year = today.Year;
        var month = today.Month;
        for (var k = 0; k < 48; k++)
        {
            // Skip months too short for the day. For example, day 31 skips April. A day above 31
            // never fits, so the loop ends with null after 48 months.
            if (day <= DateTime.DaysInMonth(year, month))
            {
                var date = new DateTime(year, month, day);
                if (date >= today)
                    return date;
            }
            month++;
            if (month > 12)
            {
                month = 1;
                year++;
            }
        }
        return null;
    }

    private static DateTime NextMonthEnd(DateTime today)
    {
        var year = today.Year;
        var month = today.Month;
        for (var k = 0; k < 48; k++)
        {
            var date = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            if (date >= today)
                return date;
            month++;
            if (month > 12)
            {
                month = 1;
                year++;
            }
        }
        return today;
    }

    /// <summary>음력 반복(스펙 §4-1 음력 재계산): 음력일을 매년 다시 양력으로 환산해 다가오는 발생일.
    /// 표에 없는 날짜는 건너뛴다.</summary>
    private static DateTime? NextLunarYearly(int lunarMonth, int lunarDay, DateTime today, bool leap)
    {
        // The search starts at the previous lunar year because late lunar months of year y-1 can
        // fall in January or February of solar year y. A year whose table has no such date, such
        // as a missing leap month, is skipped. If nothing is found, the result is null and the
        // caller falls back to the base date.
        for (var y = today.Year - 1; y <= today.Year + 2; y++)
        {
            if (SolarDate(y, lunarMonth, lunarDay, leap) is { } s && Day(s) >= today)
                return Day(s);
        }
        return null;
    }

    private static DateTime? NextYearlyClamped(int month, int day, DateTime today)
    {
        for (var y = today.Year; y <= today.Year + 8; y++)
        {
            // Clamp to the month's length, so a Feb 29 anniversary falls on Feb 28 in non-leap
            // years.
            var date = new DateTime(y, month, Math.Min(day, DateTime.DaysInMonth(y, month)));
            if (date >= today)
                return date;
        }
        return null;
    }

    private static readonly System.Globalization.CultureInfo Ko = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");
}
