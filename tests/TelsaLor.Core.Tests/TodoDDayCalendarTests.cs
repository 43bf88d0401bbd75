using TelsaLor.Core.Local;

namespace TelsaLor.Core.Tests;

/// <summary>할 일·디데이·캘린더 화면이 부르는 Core 계산과 저장.</summary>
public class TodoDDayCalendarTests
{
    /// <summary>현지 시각(그날의 현지 오프셋).</summary>
    private static DateTimeOffset L(int y, int m, int d, int h = 0)
    {
        var t = new DateTime(y, m, d, h, 0, 0);
        return new DateTimeOffset(t, TimeZoneInfo.Local.GetUtcOffset(t));
    }

    private static readonly DateTimeOffset Created = L(2026, 1, 1);

    private static LocalTodo Todo(string id, DateTimeOffset? due = null, bool hasTime = false,
        DateTimeOffset? reminder = null, bool done = false, DateTimeOffset? completed = null,
        DateTimeOffset? created = null, bool important = false) => new()
    {
        Id = id, Title = id, DueAt = due, HasTime = hasTime, ReminderAt = reminder,
        Done = done, CompletedAt = completed, Important = important, CreatedAt = created ?? Created,
    };

    private static LocalDDay DDay(string id, DateTimeOffset date, DDayRepeatRule? repeat = null,
        DateTimeOffset? reminder = null, IReadOnlyList<int>? leads = null) => new()
    {
        Id = id, Title = id, Date = date, RepeatRule = repeat, ReminderAt = reminder,
        ReminderLeadDays = leads, CreatedAt = Created,
    };

    private static IEnumerable<string> Ids(IEnumerable<LocalTodo> items) => items.Select(t => t.Id);

    // ── 할 일 ──

    [Fact]
    public void Todos_split_into_today_upcoming_and_done_with_overdue_marked()
    {
        var now = L(2026, 3, 10, 12);
        var items = new[]
        {
            Todo("none-old", created: L(2026, 2, 1)),
            Todo("tomorrow", L(2026, 3, 11)),
            Todo("evening", L(2026, 3, 10, 18), hasTime: true),
            Todo("done-early", L(2026, 3, 9), done: true, completed: L(2026, 3, 9)),
            Todo("morning", L(2026, 3, 10, 9), hasTime: true),
            Todo("none-new", created: L(2026, 3, 1)),
            Todo("today", L(2026, 3, 10)),
            Todo("late", L(2026, 3, 8)),
            Todo("done-late", L(2026, 3, 1), done: true, completed: L(2026, 3, 10)),
        };

        var parts = TodoCalc.Partition(items, now);

        Assert.Equal(["late", "today", "morning", "evening"], Ids(parts.Today));
        Assert.Equal(["tomorrow", "none-new", "none-old"], Ids(parts.Upcoming));
        Assert.Equal(["done-late", "done-early"], Ids(parts.Done));
        Assert.Equal(7, TodoCalc.OpenCount(items));

        // 날짜만 있는 기한은 그날이 지나야, 시각이 있는 기한은 그 시각이 지나야 밀린다. 끝낸 일은 밀리지 않는다.
        var overdue = items.Where(t => TodoCalc.IsOverdue(t, now)).Select(t => t.Id);
        Assert.Equal(["morning", "late"], overdue);
    }

    [Fact]
    public void Todo_reminders_are_the_open_future_ones_in_time_order_within_budget()
    {
        var now = L(2026, 3, 10, 12);
        var items = new[]
        {
            Todo("later", L(2026, 3, 12, 15), hasTime: true, reminder: now.AddHours(2)),
            Todo("gone", reminder: now.AddHours(-1)),
            Todo("done", reminder: now.AddHours(1), done: true),
            Todo("soon", reminder: now.AddHours(1)),
            Todo("silent", L(2026, 3, 12)),
        };

        var planned = TodoCalc.PlannedReminders(items, now);

        Assert.Equal(["todo-soon", "todo-later"], planned.Select(r => r.Id));
        Assert.Equal(["soon", "later"], planned.Select(r => r.TodoId));
        Assert.Equal(now.AddHours(1), planned[0].FireAt);
        Assert.Equal("할 일 알림", planned[0].Body);
        Assert.StartsWith("기한 3월 12일", planned[1].Body);
        Assert.Equal(["soon"], TodoCalc.PlannedReminders(items, now, budget: 1).Select(r => r.TodoId));
    }

    // ── 디데이 ──

    [Fact]
    public void Next_occurrence_follows_each_repeat_rule()
    {
        DateTimeOffset Next(LocalDDay d, DateTimeOffset now) => DDayCalc.NextOccurrence(d, now);

        // 매주: 기준일의 요일, 오늘이 그 요일이면 오늘.
        var weekly = DDay("w", L(2026, 3, 4), DDayRepeatRule.Weekly); // 수요일
        Assert.Equal(L(2026, 3, 11), Next(weekly, L(2026, 3, 9, 15)));
        Assert.Equal(L(2026, 3, 11), Next(weekly, L(2026, 3, 11, 23)));

        // 매월 말일: 달마다 마지막 날(윤년 2월 포함).
        var monthEnd = DDay("m", L(2026, 1, 31), DDayRepeatRule.Monthly) with { MonthlyLastDay = true };
        Assert.Equal(L(2027, 2, 28), Next(monthEnd, L(2027, 2, 10)));
        Assert.Equal(L(2028, 2, 29), Next(monthEnd, L(2028, 2, 10)));
        Assert.Equal(L(2026, 4, 30), Next(monthEnd, L(2026, 4, 30, 20)));

        // 매월 31일: 그 일자가 없는 달은 건너뛴다.
        var monthly31 = DDay("m31", L(2026, 1, 31), DDayRepeatRule.Monthly);
        Assert.Equal(L(2026, 5, 31), Next(monthly31, L(2026, 4, 5)));

        // 매년 2월 29일: 평년엔 2월 28일.
        var leapDay = DDay("y", L(2024, 2, 29), DDayRepeatRule.Yearly);
        Assert.Equal(L(2027, 2, 28), Next(leapDay, L(2026, 3, 1)));
        Assert.Equal(L(2028, 2, 29), Next(leapDay, L(2027, 6, 1)));

        // 음력 매년(추석 8/15): 해마다 양력으로 다시 환산하고, 회차는 음력 해로 센다.
        var chuseok = DDay("l", L(2000, 9, 12), DDayRepeatRule.Yearly) with
        {
            CalendarKind = DDayCalendarKind.Lunar, LunarYear = 2000, LunarMonth = 8, LunarDay = 15,
        };
        Assert.Equal(L(2024, 9, 17), Next(chuseok, L(2024, 9, 17, 8)));
        var next = Next(chuseok, L(2025, 10, 7));
        Assert.Equal(L(2026, 9, 25), next);
        Assert.Equal(27, DDayCalc.Ordinal(chuseok, next));

        // 반복 없는 지난 디데이는 기준일 그대로.
        Assert.Equal(L(2026, 1, 2), Next(DDay("once", L(2026, 1, 2)), L(2026, 3, 1)));
    }

    [Fact]
    public void DDay_reminders_fire_at_each_lead_day_and_roll_repeating_ones()
    {
        var now = L(2026, 3, 15, 12);
        var exam = DDay("exam", L(2026, 3, 20), reminder: L(2026, 3, 20, 9), leads: [0, 3, 7]);

        var once = DDayCalc.PlannedReminders([exam], now);

        // 7일 전(3/13 9시)은 이미 지났다.
        Assert.Equal(["dday-exam-L3", "dday-exam-L0"], once.Select(r => r.Id));
        Assert.Equal([L(2026, 3, 17, 9), L(2026, 3, 20, 9)], once.Select(r => r.FireAt));
        Assert.Equal(["3일 남았습니다 · 'exam'", "오늘입니다 · 'exam'"], once.Select(r => r.Body));
        Assert.All(once, r => Assert.Equal("exam", r.DDayId));

        // 매주 반복(수요일), 하루 전: 다음 세 번의 발생마다 하나씩.
        var weekly = DDay("w", L(2026, 3, 4), DDayRepeatRule.Weekly, reminder: L(2026, 3, 4, 9), leads: [1]);
        var rolling = DDayCalc.PlannedReminders([weekly], L(2026, 3, 9, 12));
        Assert.Equal(["dday-w-L1-0", "dday-w-L1-1", "dday-w-L1-2"], rolling.Select(r => r.Id));
        Assert.Equal([L(2026, 3, 10, 9), L(2026, 3, 17, 9), L(2026, 3, 24, 9)], rolling.Select(r => r.FireAt));

        // 며칠 전을 고르지 않았으면 당일 하나, 알림 시각이 없으면 없음, 예산을 넘지 않는다.
        var plain = DDay("p", L(2026, 3, 20), reminder: L(2026, 3, 20, 8));
        Assert.Equal(["dday-p-L0"], DDayCalc.PlannedReminders([plain], now).Select(r => r.Id));
        Assert.Empty(DDayCalc.PlannedReminders([DDay("q", L(2026, 3, 20))], now));
        Assert.Equal(2, DDayCalc.PlannedReminders([exam, weekly, plain], now, budget: 2).Count);
    }

    // ── 저장 ──

    [Fact]
    public void Todo_and_DDay_are_saved_changed_and_deleted_with_tombstones_kept()
    {
        var path = Path.Combine(Path.GetTempPath(), $"todo-dday-{Guid.NewGuid():N}.db");
        try
        {
            using var store = new LocalStore(path);
            var changes = 0;
            store.Changed += (_, _) => changes++;

            var todo = Todo("t1", L(2026, 3, 11, 9), hasTime: true, reminder: L(2026, 3, 11, 8), important: true)
                with { Notes = "메모", SourceAppId = "app", SourceAppName = "앱" };
            store.UpsertTodo(todo, L(2026, 3, 1));
            var changed = todo with { Title = "바뀜", Done = true, CompletedAt = L(2026, 3, 2) };
            store.UpsertTodo(changed, L(2026, 3, 2));
            Assert.Equal([changed with { UpdatedAt = L(2026, 3, 2) }], store.Todos());

            var dday = DDay("d1", L(2026, 9, 25), DDayRepeatRule.Yearly, reminder: L(2026, 9, 25, 9), leads: [0, 3]) with
            {
                CalendarKind = DDayCalendarKind.Lunar, LunarYear = 2026, LunarMonth = 8, LunarDay = 15,
                IsLeapMonth = false, Symbol = "gift.fill",
            };
            store.UpsertDDay(dday, L(2026, 3, 1));
            store.UpsertDDay(dday with { Title = "추석" }, L(2026, 3, 2));
            var saved = Assert.Single(store.DDays());
            Assert.Equal("추석", saved.Title);
            Assert.Equal([0, 3], saved.ReminderLeadDays!);
            Assert.Equal((8, 15, true, "gift.fill"), (saved.LunarMonth, saved.LunarDay, saved.IsLunar, saved.Symbol));

            store.DeleteTodo("t1", L(2026, 3, 3));
            store.DeleteDDay("d1", L(2026, 3, 4));
            Assert.Empty(store.Todos());
            Assert.Empty(store.DDays());
            Assert.Equal(L(2026, 3, 3), store.TodoTombstones()["t1"]);
            Assert.Equal(L(2026, 3, 4), store.DDayTombstones()["d1"]);
            Assert.Equal(6, changes);

            // 다시 저장하면 되살아나고 묘비는 걷힌다.
            store.UpsertTodo(todo, L(2026, 3, 5));
            Assert.Equal(["t1"], Ids(store.Todos()));
            Assert.Empty(store.TodoTombstones());
        }
        finally
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(path);
        }
    }

    // ── 캘린더 ──

    [Fact]
    public void Month_grid_places_ddays_and_todos_for_either_week_start()
    {
        // 2026년 3월 1일은 일요일, 3월 31일은 화요일.
        var sunday = CalendarCalc.MonthGrid(2026, 3, CalendarWeekStart.Sunday);
        Assert.Equal(35, sunday.Count);
        Assert.Equal((L(2026, 3, 1), true), (sunday[0].Date, sunday[0].InMonth));
        Assert.Equal((L(2026, 4, 4), false), (sunday[^1].Date, sunday[^1].InMonth));

        var monday = CalendarCalc.MonthGrid(2026, 3, CalendarWeekStart.Monday);
        Assert.Equal(42, monday.Count);
        Assert.Equal((L(2026, 2, 23), false), (monday[0].Date, monday[0].InMonth));
        Assert.Equal(L(2026, 3, 1), monday[6].Date);
        Assert.All(monday, c => Assert.Equal(c.Date.Month == 3, c.InMonth));

        var ddays = new[]
        {
            DDay("weekly", L(2026, 3, 4), DDayRepeatRule.Weekly),   // 수요일, 기준일 전 주는 없다
            DDay("birthday", L(2020, 3, 20), DDayRepeatRule.Yearly),
            DDay("once", L(2026, 3, 15)),
            DDay("elsewhere", L(2026, 5, 1)),
        };
        var todos = new[]
        {
            Todo("plain", L(2026, 3, 15)),
            Todo("important", L(2026, 3, 15), important: true),
            Todo("timed", L(2026, 3, 15, 14), hasTime: true),
            Todo("finished", L(2026, 3, 15), done: true),
            Todo("april", L(2026, 4, 10)),
            Todo("undated"),
        };

        foreach (var grid in new[] { sunday, monday })
        {
            var (start, end) = (grid[0].Date, grid[^1].Date.AddDays(1));
            var occ = CalendarCalc.DDayOccurrences(ddays, start, end);
            Assert.Equal(
                ["weekly 3/4", "weekly 3/11", "once 3/15", "weekly 3/18", "birthday 3/20", "weekly 3/25", "weekly 4/1"],
                occ.Select(o => $"{o.Item.Id} {o.Date.Month}/{o.Date.Day}"));
            Assert.Equal(7, occ.Single(o => o.Item.Id == "birthday").Ordinal);
            Assert.Null(occ.Single(o => o.Item.Id == "once").Ordinal);

            var entries = CalendarCalc.TodoEntries(todos, start, end, includeDone: false);
            Assert.DoesNotContain(entries, e => e.Item.Id is "finished" or "april" or "undated");
            Assert.Contains(CalendarCalc.TodoEntries(todos, start, end, includeDone: true), e => e.Item.Id == "finished");

            // 한 날: 디데이 먼저, 시각 있는 할 일, 그다음 중요한 것부터 시각 없는 할 일.
            var day = CalendarCalc.DayItems(occ, entries, L(2026, 3, 15, 10));
            Assert.Equal(["once", "timed", "important", "plain"], day.Select(i => i.DDay?.Item.Id ?? i.Todo!.Item.Id));
        }
    }
}
