using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TelsaLor.Core.Local;

public static class TodoCalc
{
    /// <summary>
    /// Upper limit on the reminders PlannedReminders returns when no budget is passed.
    /// </summary>
    public const int DefaultBudget = 60;

    public static Groups Partition(IReadOnlyList<LocalTodo> items, DateTimeOffset now)
    {
        // Anything due before local midnight tonight goes to Today, including past-due items;
        // later dates go to Upcoming.
        var tomorrowStart = StartOfDay(now).AddDays(1);
        var todayList = new List<LocalTodo>();
        var dueList = new List<LocalTodo>();
        var noneList = new List<LocalTodo>();
        var doneList = new List<LocalTodo>();

        foreach (var t in items)
        {
            if (t.Done)
            {
                doneList.Add(t);
                continue;
            }

            if (t.DueAt is not { } due)
            {
                noneList.Add(t);
                continue;
            }

            if (due < tomorrowStart)
            {
                todayList.Add(t);
            }
            else
            {
                dueList.Add(t);
            }
        }

        // Every item here has a DueAt, so the MinValue fallback is never used, and overdue items
        // sort ahead of today's.
        var today = todayList
            .OrderBy(t => t.DueAt ?? DateTimeOffset.MinValue)
            .ToList();

        // Dated items come first, earliest due first, followed by undated items, newest created
        // first.
        var upcoming = dueList
            .OrderBy(t => t.DueAt!.Value)
            .Concat(noneList.OrderByDescending(t => t.CreatedAt))
            .ToList();

        // Items without CompletedAt are ordered by CreatedAt instead.
        var done = doneList
            .OrderByDescending(t => t.CompletedAt ?? t.CreatedAt)
            .ToList();

        return new Groups(today, upcoming, done);
    }

    public static int OpenCount(IReadOnlyList<LocalTodo> items) =>
        items.Count(t => !t.Done);

    public static int TodayCount(IReadOnlyList<LocalTodo> items, DateTimeOffset now) =>
        Partition(items, now).Today.Count;

    public static bool IsOverdue(LocalTodo t, DateTimeOffset now)
    {
        if (t.Done || t.DueAt is not { } due)
        {
            return false;
        }

        // A date-only item becomes overdue only once its local day has passed: an item due today
        // at 00:00 is still not overdue at 23:59.
        if (!t.HasTime)
        {
            return StartOfDay(due) < StartOfDay(now);
        }

        return due < now;
    }

    public static string ReminderId(LocalTodo t) => $"todo-{t.Id}";

    public static string ReminderBody(LocalTodo t)
    {
        if (t.DueAt is not { } due)
        {
            return "할 일 알림";
        }

        var value = due.ToLocalTime();
        var culture = CultureInfo.GetCultureInfo("ko-KR");
        var label = t.HasTime
            ? value.ToString("M월 d일 tt h:mm", culture)
            : value.ToString("M월 d일", culture);
        return $"기한 {label}";
    }

    /// <summary>
    /// Only open items whose reminder is strictly after now qualify, and the earliest budget of
    /// them are kept; a negative budget gives an empty list.
    /// </summary>
    public static IReadOnlyList<TodoReminder> PlannedReminders(
        IReadOnlyList<LocalTodo> items,
        DateTimeOffset now,
        int budget = DefaultBudget) =>
        items
            .Where(t => !t.Done && t.ReminderAt is { } rem && rem > now)
            .OrderBy(t => t.ReminderAt!.Value)
            .Take(Math.Max(0, budget))
            .Select(t => new TodoReminder(ReminderId(t), t.Title, ReminderBody(t), t.ReminderAt!.Value, t.Id))
            .ToList();

    /// <summary>
    /// Midnight of the local calendar day, carrying the local offset at that instant.
    /// </summary>
    private static DateTimeOffset StartOfDay(DateTimeOffset v)
    {
        var local = v.ToLocalTime();
        return new DateTimeOffset(local.Year, local.Month, local.Day, 0, 0, 0, local.Offset);
    }

    public sealed record Groups(
        IReadOnlyList<LocalTodo> Today,
        IReadOnlyList<LocalTodo> Upcoming,
        IReadOnlyList<LocalTodo> Done);
}
