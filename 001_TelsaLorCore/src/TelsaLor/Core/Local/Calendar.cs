namespace TelsaLor.Core.Local;


/// <summary>
/// 달력 셀 하나 — <see cref="Date"/>와 그 날이 달력의 해당 월에 속하는지(<see cref="InMonth"/>)를 함께 전달한다.
/// </summary>
public sealed record CalendarDayCell(DateTimeOffset Date, bool InMonth);

/// <summary>달력에 뿌릴 D-Day 발생 인스턴스 — 반복 항목은 회차 순번(<see cref="CalendarDDayOccurrence.Ordinal"/>)이 붙는다.</summary>
public sealed record CalendarDDayOccurrence(LocalDDay Item, DateTimeOffset Date, int? Ordinal);

/// <summary>달력에 뿌릴 할 일 엔트리 — 날짜에 시각까지 있는지(<see cref="CalendarTodoEntry.HasTime"/>)를 함께 전달한다.</summary>
public sealed record CalendarTodoEntry(LocalTodo Item, DateTimeOffset Date, bool HasTime);

/// <summary>특정 날짜의 달력 항목 — D-Day와 할 일 중 정확히 하나만 값이 들어온다.</summary>
public sealed record CalendarDayItem(CalendarDDayOccurrence? DDay, CalendarTodoEntry? Todo);

/// <summary>선택 주간 요약 — 주간 전체 항목 수와 전체 할 일 중 밀린 수.</summary>
public sealed record CalendarWeekSummary(int Count, int Overdue);

/// <summary>달력 화면 로컬 계산 — 월 그리드, 주간 범위, 날짜별 항목, 주간 요약, 시각 배치. 전부 기기 현지 날짜 기준.</summary>
public static class CalendarCalc
{
    /// <summary>year/month를 <paramref name="weekStart"/> 기준으로 채운 달력 그리드 — 첫 주부터 마지막 주까지 항상 7칸 단위.</summary>
    public static IReadOnlyList<CalendarDayCell> MonthGrid(int year, int month, CalendarWeekStart weekStart)
    {
        DateTime first = new(year, month, 1);
        DateTime gridStart = WeekStartDay(first, weekStart);
        int weeks = ((first.AddDays(DateTime.DaysInMonth(year, month) - 1) - gridStart).Days / 7) + 1;
        int total = weeks * 7;
        List<CalendarDayCell> cells = new(total);
        for (int i = 0; i < total; i++)
        {
            DateTime d = gridStart.AddDays(i);
            cells.Add(new CalendarDayCell(Wrap(d), d.Month == month && d.Year == year));
        }

        return cells;
    }

    /// <summary><paramref name="day"/>가 속한 주간의 시작·끝(끝은 배타적) 반환.</summary>
    public static (DateTimeOffset Start, DateTimeOffset End) WeekRange(DateTimeOffset day, CalendarWeekStart weekStart)
    {
        DateTime start = WeekStartDay(Day(day), weekStart);
        return (Wrap(start), Wrap(start.AddDays(7)));
    }

    /// <summary><see cref="CalendarWeekStart.Sunday"/>면 weekday 0(일)부터, 그 외에는 weekday 1(월)부터 시작하는 주의 첫날 0시.</summary>
    private static DateTime WeekStartDay(DateTime day, CalendarWeekStart weekStart)
    {
        int startIndex = weekStart is CalendarWeekStart.Sunday ? 0 : 1;
        int diff = (((int)day.DayOfWeek - startIndex) + 7) % 7;
        return day.Date.AddDays(-diff);
    }

    /// <summary><paramref name="start"/>~<paramref name="end"/> 구간의 D-Day 발생 인스턴스(반복 항목은 구간 안 발생마다 따로) — 날짜 순.</summary>
    public static IReadOnlyList<CalendarDDayOccurrence> DDayOccurrences(IReadOnlyList<LocalDDay> items, DateTimeOffset start, DateTimeOffset end)
    {
        DateTime s = Day(start);
        DateTime e = Day(end);
        List<CalendarDDayOccurrence> list = [];
        foreach (LocalDDay item in items)
        {
            DateTime startDay = Day(item.Date);
            if (!item.IsRepeating)
            {
                DateTime next = Day(DDayCalc.NextOccurrence(item, Wrap(s)));
                if (next >= s && next < e)
                {
                    list.Add(new CalendarDDayOccurrence(item, Wrap(next), null));
                }

                continue;
            }

            DateTime cursor = s;
            for (int guard = 0; guard < 400; guard++)
            {
                DateTime occ = Day(DDayCalc.NextOccurrence(item, Wrap(cursor)));
                if (occ >= e)
                {
                    break;
                }

                if (occ >= startDay && occ >= s)
                {
                    list.Add(new CalendarDDayOccurrence(item, Wrap(occ), DDayCalc.Ordinal(item, Wrap(occ))));
                }

                DateTime next = occ.AddDays(1);
                if (next <= cursor)
                {
                    break;
                }

                cursor = next;
            }
        }

        return list.OrderBy(o => o.Date).ToList();
    }

    /// <summary>마감일이 <paramref name="start"/>~<paramref name="end"/> 구간인 할 일 — <paramref name="includeDone"/>이 false면 완료 항목은 제외.</summary>
    public static IReadOnlyList<CalendarTodoEntry> TodoEntries(IReadOnlyList<LocalTodo> items, DateTimeOffset start, DateTimeOffset end, bool includeDone)
    {
        DateTime s = Day(start);
        DateTime e = Day(end);
        List<CalendarTodoEntry> list = [];
        foreach (LocalTodo item in items)
        {
            if (item.DueAt is not { } due || (item.Done && !includeDone))
            {
                continue;
            }

            DateTime day = Day(due);
            if (day < s || day >= e)
            {
                continue;
            }

            list.Add(new CalendarTodoEntry(item, Wrap(day), item.HasTime));
        }

        return list.OrderBy(x => x.Date).ToList();
    }

    /// <summary>특정 날짜 <paramref name="day"/>에 겹치는 달력 항목 — D-Day 먼저, 그다음 시각이 있는 할 일(미완료 → 시각순), 마지막으로 시각이 없는 할 일(미완료 → 중요 → 이름순).</summary>
    public static IReadOnlyList<CalendarDayItem> DayItems(IReadOnlyList<CalendarDDayOccurrence> ddays, IReadOnlyList<CalendarTodoEntry> todos, DateTimeOffset day)
    {
        DateTime d = Day(day);
        IEnumerable<CalendarDayItem> dDays = ddays.Where(o => Day(o.Date) == d).Select(o => new CalendarDayItem(o, null));
        List<CalendarTodoEntry> todosOfDay = todos.Where(t => Day(t.Date) == d).ToList();
        IEnumerable<CalendarDayItem> timed = todosOfDay.Where(t => t.HasTime)
            .OrderBy(t => t.Item.Done ? 1 : 0)
            .ThenBy(t => t.Item.DueAt ?? t.Date)
            .Select(t => new CalendarDayItem(null, t));
        IEnumerable<CalendarDayItem> untimed = todosOfDay.Where(t => !t.HasTime)
            .OrderBy(t => t.Item.Done ? 1 : 0)
            .ThenBy(t => t.Item.Important ? 0 : 1)
            .ThenBy(t => t.Item.Title, StringComparer.CurrentCulture)
            .Select(t => new CalendarDayItem(null, t));
        return dDays.Concat(timed).Concat(untimed).ToList();
    }

    /// <summary><paramref name="now"/>가 속한 주간의 항목 수(D-Day 발생 + 미완료 할 일)와 전체 할 일 중 밀린 수.</summary>
    public static CalendarWeekSummary WeekSummary(IReadOnlyList<LocalDDay> ddays, IReadOnlyList<LocalTodo> todos, DateTimeOffset now, CalendarWeekStart weekStart)
    {
        (DateTimeOffset start, DateTimeOffset end) = WeekRange(now, weekStart);
        int count = DDayOccurrences(ddays, start, end).Count + TodoEntries(todos, start, end, false).Count;
        int overdue = todos.Count(t => TodoCalc.IsOverdue(t, now));
        return new CalendarWeekSummary(count, overdue);
    }

    /// <summary>날짜의 현지 시각을 시간 단위로 환산해 한 시간 높이(<paramref name="hourHeight"/>)를 곱한 세로 오프셋.</summary>
    public static double TimeSlot(DateTimeOffset date, double hourHeight)
    {
        TimeSpan local = date.ToLocalTime().TimeOfDay;
        return (local.Hours + (local.Minutes / 60d)) * hourHeight;
    }

    /// <summary>시각이 있는 항목끼리 묶은 겹침 그룹 — 마감 시각 순에서 그룹 첫 항목과의 간격이 <paramref name="blockMinutes"/>분보다 작으면 같은 그룹.</summary>
    public static IReadOnlyList<IReadOnlyList<CalendarTodoEntry>> OverlapGroups(IReadOnlyList<CalendarTodoEntry> entries, int blockMinutes = 55)
    {
        List<List<CalendarTodoEntry>> groups = [];
        foreach (CalendarTodoEntry e in entries.Where(x => x.HasTime).OrderBy(x => x.Item.DueAt ?? x.Date))
        {
            DateTimeOffset date = e.Item.DueAt ?? e.Date;
            if (groups.Count > 0)
            {
                CalendarTodoEntry first = groups[^1][0];
                if (date - (first.Item.DueAt ?? first.Date) < TimeSpan.FromMinutes(blockMinutes))
                {
                    groups[^1].Add(e);
                    continue;
                }
            }

            groups.Add([e]);
        }

        return groups.Select(g => (IReadOnlyList<CalendarTodoEntry>)g).ToList();
    }

    private static DateTime Day(DateTimeOffset v) => v.ToLocalTime().Date;

    private static DateTimeOffset Wrap(DateTime day) => new(day, TimeZoneInfo.Local.GetUtcOffset(day));
}
