using System.Globalization;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Backup;

/// <summary>
/// The wire spellings a backup file carries. Pure value translation, one place,
/// because three section codecs and the bundle codec must agree on every one of
/// them and a drift would surface as a quietly-empty field on the other device.
///
/// <para>
/// Date-only fields are spelled <c>yyyy-MM-dd</c> in the user's LOCAL calendar,
/// never as an instant: a "2026-08-15" that crossed a midnight on the way
/// through an instant would land on the wrong day. Instants are the ISO 8601 UTC
/// form (mobile.txt "Backup/restore wire contract"). Every reader here is
/// culture-invariant.
/// </para>
/// </summary>
public static class BackupFormat
{
    private const string DayPattern = "yyyy-MM-dd";

    // ── dates ──────────────────────────────────────────────────────────────

    /// <summary>A calendar day in the user's local time — the read model stores
    /// solar dates as local midnight offsets, and this recovers the calendar day
    /// those denote.</summary>
    public static string DayString(DateTimeOffset value) =>
        value.ToLocalTime().ToString(DayPattern, CultureInfo.InvariantCulture);

    /// <summary>
    /// A calendar day as a local-midnight offset, or <c>null</c> on anything
    /// that is not exactly the spelled day. Strict and round-trip-checked:
    /// <c>2026-13-40</c> must read as malformed, not as January something.
    /// </summary>
    public static DateTimeOffset? Day(string? text)
        => text is not null && DateTime.TryParseExact(text, DayPattern, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var day) &&
                day.ToString(DayPattern, CultureInfo.InvariantCulture) == text
            ? new DateTimeOffset(day, TimeZoneInfo.Local.GetUtcOffset(day))
            : null;

    /// <summary>A local time-of-day (<c>HH:mm</c>).</summary>
    public static string TimeString(DateTimeOffset value) =>
        value.ToLocalTime().ToString(@"HH\:mm", CultureInfo.InvariantCulture);

    /// <summary>A valid local time-of-day, or <c>null</c>.</summary>
    public static (int Hour, int Minute)? HourMinute(string? text)
    {
        if (text is null) return null;
        var parts = text.Split(':');
        return parts.Length == 2
               && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var h)
               && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var m)
               && h is >= 0 and <= 23 && m is >= 0 and <= 59
            ? (h, m)
            : null;
    }

    /// <summary>A UTC instant, ISO 8601 <c>Z</c>-suffixed.</summary>
    public static string Instant(DateTimeOffset value) =>
        value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

    /// <summary>An instant, or <c>null</c> when the text is not one — a
    /// hand-edited or corrupted value is surfaced as per-row skipped data, it
    /// must never throw (mobile.txt: the sender writes it well-formed).</summary>
    public static DateTimeOffset? Instant(string? text)
        => text is not null && text.Contains('T', StringComparison.Ordinal)
           && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture,
                  DateTimeStyles.RoundtripKind, out var instant)
            ? instant
            : null;

    /// <summary>
    /// Structural lunar validity for one row: year inside the shared table
    /// range, month 1..12, day 1..30 — the same bounds the conversion gate uses,
    /// so a row that restores here is one this device can ASK the server about.
    /// The day-of-month is not checked against the lunar month length: that is
    /// the converter's job and it says so with a row-level notice (mobile.txt).
    /// </summary>
    public static bool ValidLunar(int? year, int? month, int? day) =>
        (year is not { } y || KoreanLunarTable.InRange(y))
        && (month is not { } m || (m is >= 1 and <= 12))
        && (day is not { } d || (d is >= 1 and <= 30));

    // ── plain strings ──────────────────────────────────────────────────────

    /// <summary>The shared <c>ExternalId</c> rule on import: absent, empty, or
    /// whitespace-only reads as no id at all — "whitespace is ignored" is the
    /// mobile.txt DDay contract, and one helper keeps every section agreeing.</summary>
    public static string? ExternalId(string? raw)
        => raw?.Trim() is { Length: > 0 } value ? value : null;
}
