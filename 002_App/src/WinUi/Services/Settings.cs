/*
 * Keeps calendar display preferences in LocalSettings under "calendar." keys. Each setter
 * normalises the value, writes it and raises Changed. Getters normalise too: unknown or missing
 * strings fall back to Sunday and month view, and missing flags default to shown.
 */
namespace TelsaLor.App.Services;

using System;

using TelsaLor.Core.Api;
using TelsaLor.Core.Local;

using Windows.Storage;

// ---- Local settings -----------------------------------------------------------

/// <summary>How the month grid and week strip are laid out. Week start is local only.</summary>
public static class CalendarSettings
{
    private const string WeekStartKey = "calendar.weekStart";
    private const string ViewKey = "calendar.view";
    private const string ShowDoneKey = "calendar.showDone";
    private const string ShowDDayKey = "calendar.showDDay";
    private const string ShowTodoKey = "calendar.showTodo";

    /// <summary>
    /// Raised on every assignment, even when the value did not change, and it does not say which
    /// setting changed.
    /// </summary>
    public static event EventHandler? Changed;

    public static CalendarWeekStart WeekStart
    {
        // Only the exact stored string "monday" gives Monday; anything else, including an unset
        // key, gives Sunday.
        get => LocalSettings.GetString(WeekStartKey) == "monday"
            ? CalendarWeekStart.Monday : CalendarWeekStart.Sunday;
        set { LocalSettings.Set(WeekStartKey, value == CalendarWeekStart.Monday ? "monday" : "sunday"); Changed?.Invoke(null, EventArgs.Empty); }
    }

    /// <summary>"month" or "week".</summary>
    public static string View
    {
        get => LocalSettings.GetString(ViewKey) == "week" ? "week" : "month";
        // Any value other than "week" is stored as "month", so only the two known strings are ever
        // written.
        set { LocalSettings.Set(ViewKey, value == "week" ? "week" : "month"); Changed?.Invoke(null, EventArgs.Empty); }
    }

    public static bool ShowDone
    {
        get => Bool(ShowDoneKey, true);
        // The flags are stored as the integers 1 and 0 that Bool reads back.
        set { LocalSettings.Set(ShowDoneKey, value ? 1 : 0); Changed?.Invoke(null, EventArgs.Empty); }
    }

    public static bool ShowDDay
    {
        get => Bool(ShowDDayKey, true);
        set { LocalSettings.Set(ShowDDayKey, value ? 1 : 0); Changed?.Invoke(null, EventArgs.Empty); }
    }

    public static bool ShowTodo
    {
        get => Bool(ShowTodoKey, true);
        set { LocalSettings.Set(ShowTodoKey, value ? 1 : 0); Changed?.Invoke(null, EventArgs.Empty); }
    }

    /// <summary>An unset key falls back; any stored value other than zero counts as on.</summary>
    private static bool Bool(string key, bool fallback) => LocalSettings.GetInt(key) is { } value ? value != 0 : fallback;
}
