using System;
using System.Collections.Generic;

namespace TelsaLor.Core.Local;

public sealed record TodoGlance(TodoGlanceKind Kind, LocalTodo Item, int TodayCount)
{
    public static TodoGlance? For(IReadOnlyList<LocalTodo> items, DateTimeOffset now)
    {
        var today = TodoCalc.Partition(items, now).Today;
        if (today.Count == 0)
        {
            // An empty Today list gives null, not a glance.
            return null;
        }

        var first = today[0];
        // Only the first item sets the kind.
        var kind = TodoCalc.IsOverdue(first, now)
            ? TodoGlanceKind.Overdue
            : TodoGlanceKind.DueToday;
        return new TodoGlance(kind, first, today.Count);
    }
}
