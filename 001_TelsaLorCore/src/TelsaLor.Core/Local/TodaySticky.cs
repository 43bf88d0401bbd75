using System.Globalization;
namespace TelsaLor.Core.Local;
/// <summary>헤더 카운트(남은 N / 완료 M / 전체 K).</summary>
public sealed record TodayStickySummary(int Left, int Done, int Total);
/// <summary>마감 라벨.</summary>
public sealed record TodayStickyDue(string Text, bool Overdue);
/// <summary>메모 첫줄.</summary>
public sealed record TodayStickyNote(string FirstLine, bool HasMore);
/// <summary>오늘 포스트잇 표시 로직(순수 함수) — 목록·정렬·요약·자동 표시 조건·라벨·배치·앵커.</summary>
public static class TodaySticky
{
    /// <summary>오늘 할 목록: 미완료(오늘 분류) + 오늘 완료(완료 시각 순).</summary>
    public static IReadOnlyList<LocalTodo> Items(IReadOnlyList<LocalTodo> todos, DateTimeOffset now)
    {
        var active = TodoCalc.Partition(todos, now).Today;
        var today = DayKey(now);
        var done = todos.Where(t => t.Done && t.CompletedAt is { } c && DayKey(c) == today)
                        .OrderBy(t => t.CompletedAt).ToList();
        return active.Concat(done).ToList();
    }
    /// <summary>헤더 카운트.</summary>
    public static TodayStickySummary Summarize(IReadOnlyList<LocalTodo> items)
    {
        var done = items.Count(t => t.Done);
        return new(items.Count - done, done, items.Count);
    }
    /// <summary>시작 시 자동 표시 판정.</summary>
    public static bool ShouldAutoShow(bool enabled, int todayOpenCount, string lastShownDay, bool openAtExit, DateTimeOffset now)
        => openAtExit || (enabled && todayOpenCount > 0 && lastShownDay != DayKey(now));
    /// <summary>
    /// The key uses the machine's local zone, so the day changes at local midnight. Invariant
    /// culture keeps the text stable for comparing with the stored lastShownDay.
    /// </summary>
    public static string DayKey(DateTimeOffset v) => v.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>메모의 첫 줄 + 남은 줄 여부.</summary>
    public static TodayStickyNote NotePreview(string? notes)
    {
        // Blank and whitespace-only lines are dropped, so "\n a \n b" gives FirstLine "a" with
        // HasMore true.
        var lines = (notes ?? "").Split(["\r\n", "\r", "\n"], StringSplitOptions.None)
                        .Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        return lines.Count > 0 ? new(lines[0], lines.Count > 1) : new("", false);
    }
    /// <summary>마감 라벨: 오늘(시각) / 어제까지 / 날짜까지.</summary>
    public static TodayStickyDue DueLabel(LocalTodo t, DateTimeOffset now)
    {
        if (t.DueAt is not { } d) return new("", false);
        var ko = CultureInfo.GetCultureInfo("ko-KR");
        var local = d.ToLocalTime();
        var today = now.ToLocalTime();
        // This counts local calendar days, not elapsed hours. A due date yesterday gives 1, and
        // two days ago gives 2, which takes the date form.
        var days = (int)(today.Date - local.Date).TotalDays;
        var overdue = TodoCalc.IsOverdue(t, now);
        var text = days <= 1 ? (days == 1 ? "어제까지" : (t.HasTime ? local.ToString("tt h:mm", ko) : "오늘"))
                             : local.ToString("M월 d일", ko) + "까지";
        return new(text, overdue);
    }
    /// <summary>화면 안으로 클램프. 반환: (left, top).</summary>
    public static (int left, int top) Place(int right, int top, int width, int height, WindowBounds work, int margin = 8)
    {
        // Math.Max keeps the upper bound at least the lower one, so Math.Clamp does not throw when
        // the window is wider than the work area. Example: work X 0, right 200, width 300 gives
        // -100, which is clamped to 8.
        var left = Math.Clamp(right - width, work.X + margin, Math.Max(work.X + margin, work.X + work.Width - width - margin));
        var t = Math.Clamp(top, work.Y + margin, Math.Max(work.Y + margin, work.Y + work.Height - height - margin));
        return (left, t);
    }
    public static string FormatAnchor(int right, int top) => $"{right},{top}";
    public static (int right, int top)? ParseAnchor(string? text)
    {
        var p = (text ?? "").Split(',');
        // Input must have exactly two comma-separated integers; anything else returns null.
        return p.Length == 2 && int.TryParse(p[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r)
            && int.TryParse(p[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var t) ? (r, t) : null;
    }
}
