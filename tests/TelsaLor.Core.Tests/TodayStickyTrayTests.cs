using TelsaLor.Core.Local;
using TelsaLor.Core.Tray;

namespace TelsaLor.Core.Tests;

/// <summary>오늘 스티커와 트레이 플라이아웃이 부르는 Core 계산.</summary>
public class TodayStickyTrayTests
{
    /// <summary>현지 시각(그날의 현지 오프셋).</summary>
    private static DateTimeOffset L(int y, int m, int d, int h = 0, int min = 0)
    {
        var t = new DateTime(y, m, d, h, min, 0);
        return new DateTimeOffset(t, TimeZoneInfo.Local.GetUtcOffset(t));
    }

    private static readonly DateTimeOffset Now = L(2026, 6, 10, 15);

    private static LocalTodo Todo(string id, DateTimeOffset? due = null, bool hasTime = false,
        bool done = false, DateTimeOffset? completed = null, string? notes = null) => new()
    {
        Id = id, Title = id, DueAt = due, HasTime = hasTime, Done = done, CompletedAt = completed,
        Notes = notes, CreatedAt = L(2026, 6, 1),
    };

    [Fact]
    public void Sticky_lists_open_today_then_done_today_and_counts_them()
    {
        var todos = new[]
        {
            Todo("오늘 저녁", L(2026, 6, 10, 18), hasTime: true),
            Todo("어제 것", L(2026, 6, 9)),
            Todo("내일 것", L(2026, 6, 11)),
            Todo("기한 없음"),
            Todo("오늘 끝낸 둘째", L(2026, 6, 10), done: true, completed: L(2026, 6, 10, 11)),
            Todo("오늘 끝낸 첫째", done: true, completed: L(2026, 6, 10, 9)),
            Todo("어제 끝낸 것", done: true, completed: L(2026, 6, 9, 20)),
        };

        var items = TodaySticky.Items(todos, Now);

        Assert.Equal(["어제 것", "오늘 저녁", "오늘 끝낸 첫째", "오늘 끝낸 둘째"], items.Select(t => t.Title));
        Assert.Equal(new TodayStickySummary(Left: 2, Done: 2, Total: 4), TodaySticky.Summarize(items));
    }

    [Fact]
    public void Due_labels_tell_overdue_today_and_done_apart()
    {
        // 시각 없는 어제 마감: 지났다.
        Assert.Equal(new TodayStickyDue("어제까지", true), TodaySticky.DueLabel(Todo("a", L(2026, 6, 9)), Now));
        // 오늘 마감, 시각이 아직 안 왔다 / 이미 지났다.
        Assert.Equal(new TodayStickyDue("오후 6:00", false), TodaySticky.DueLabel(Todo("b", L(2026, 6, 10, 18), hasTime: true), Now));
        Assert.Equal(new TodayStickyDue("오전 9:30", true), TodaySticky.DueLabel(Todo("c", L(2026, 6, 10, 9, 30), hasTime: true), Now));
        // 시각 없는 오늘 마감은 하루가 끝날 때까지 지나지 않았다.
        Assert.Equal(new TodayStickyDue("오늘", false), TodaySticky.DueLabel(Todo("d", L(2026, 6, 10)), Now));
        Assert.Equal(new TodayStickyDue("6월 7일까지", true), TodaySticky.DueLabel(Todo("e", L(2026, 6, 7)), Now));
        // 끝낸 일은 기한이 지났어도 경고하지 않는다.
        Assert.Equal(new TodayStickyDue("어제까지", false),
            TodaySticky.DueLabel(Todo("f", L(2026, 6, 9), done: true, completed: Now), Now));
        Assert.Equal(new TodayStickyDue("", false), TodaySticky.DueLabel(Todo("g"), Now));

        Assert.Equal(new TodayStickyNote("우유", true), TodaySticky.NotePreview("\n  우유 \r\n\r\n두부"));
        Assert.Equal(new TodayStickyNote("", false), TodaySticky.NotePreview(null));
    }

    [Fact]
    public void Sticky_shows_itself_once_a_day_while_something_is_left()
    {
        var todos = new[] { Todo("오늘", L(2026, 6, 10)) };
        bool AutoShow(bool enabled, string lastShownDay, bool openAtExit, DateTimeOffset now) =>
            TodaySticky.ShouldAutoShow(enabled, TodaySticky.Summarize(TodaySticky.Items(todos, now)).Left,
                lastShownDay, openAtExit, now);

        Assert.True(AutoShow(true, "", false, Now));
        var shown = TodaySticky.DayKey(Now);
        Assert.Equal("2026-06-10", shown);
        Assert.False(AutoShow(true, shown, false, L(2026, 6, 10, 20)));
        Assert.True(AutoShow(true, shown, false, L(2026, 6, 11, 8)));   // 마감이 지나 여전히 오늘 목록에 있다
        Assert.False(AutoShow(false, "", false, Now));
        // 열어 둔 채로 끝났으면 설정·날짜와 무관하게 되살린다.
        Assert.True(AutoShow(false, shown, true, Now));

        var nothingLeft = new[] { Todo("끝", done: true, completed: Now) };
        Assert.False(TodaySticky.ShouldAutoShow(true,
            TodaySticky.Summarize(TodaySticky.Items(nothingLeft, Now)).Left, "", false, Now));
    }

    [Fact]
    public void Tray_glance_takes_the_newest_unread_messages_from_the_feed()
    {
        using var store = LocalStore.InMemory();
        LocalMessage Message(int n, string? title, bool read) => new()
        {
            MessageId = $"m{n}", AppId = n % 2 == 0 ? "app.even" : "app.odd", AppName = n % 2 == 0 ? "짝수" : "홀수",
            Kind = "notify", Title = title, Body = $"본문 {n}", Priority = "normal",
            CreatedAt = L(2026, 6, 10, 8).AddMinutes(n), ReadAt = read ? Now : null,
        };
        store.UpsertMessages(Enumerable.Range(1, 8).Select(n => Message(n, n == 7 ? "" : $"제목 {n}", read: n == 6)));

        var rows = TrayGlance.Unread(store.Feed(null));

        Assert.Equal(["m8", "m7", "m5", "m4", "m3"], rows.Select(r => r.MessageId));
        Assert.Equal("본문 7", rows[1].Title);            // 제목이 없으면 본문
        Assert.Equal(new TrayGlanceItem("m8", "app.even", "짝수", "제목 8", "짝", Avatar.ColorFor("app.even")), rows[0]);
    }

    public static TheoryData<string, int, int, int, int> TaskbarEdges => new()
    {
        // 작업 영역 1920x1080에서 작업 표시줄을 뺀 나머지. 커서는 아이콘 위치.
        { "bottom", 1900, 1070, 1920 - 360 - 12, 1040 - 480 - 12 },
        { "top",    1900, 10,   1920 - 360 - 12, 40 + 12 },
        { "left",   10,   1060, 60 + 12,         1080 - 480 - 12 },
        { "right",  1910, 1060, 1860 - 360 - 12, 1080 - 480 - 12 },
    };

    [Theory]
    [MemberData(nameof(TaskbarEdges))]
    public void Flyout_opens_beside_the_taskbar_on_every_edge(string edge, int cursorX, int cursorY, int x, int y)
    {
        var work = edge switch
        {
            "bottom" => new TrayRect(0, 0, 1920, 1040),
            "top" => new TrayRect(0, 40, 1920, 1040),
            "left" => new TrayRect(60, 0, 1860, 1080),
            _ => new TrayRect(0, 0, 1860, 1080),
        };

        var at = TrayFlyoutPlacement.For(work, new TrayPoint(cursorX, cursorY), new TraySize(360, 480));

        Assert.Equal(new TrayPoint(x, y), at);
    }

    [Fact]
    public void Flyout_larger_than_the_work_area_pins_to_its_origin()
    {
        var at = TrayFlyoutPlacement.For(new TrayRect(100, 50, 300, 400), new TrayPoint(350, 420), new TraySize(360, 480));
        Assert.Equal(new TrayPoint(100, 50), at);
    }
}
