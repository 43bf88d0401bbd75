namespace TelsaLor.Core.Local;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 로컬 D-day 항목. 캘린더/반복 규칙 필드는 없을 수 있으므로 nullable로 둔다.
/// </summary>
public sealed record LocalDDay
{
    public required string Id { get; init; }
    public required string Title { get; init; }
    public required DateTimeOffset Date { get; init; }
    public DateTimeOffset? ReminderAt { get; init; }
    public IReadOnlyList<int>? ReminderLeadDays { get; init; }
    public string? Symbol { get; init; }

    /// <summary>null은 양력(Solar)과 동치.</summary>
    public DDayCalendarKind? CalendarKind { get; init; }

    /// <summary>null은 1회성(OneTime)과 동치.</summary>
    public DDayRepeatRule? RepeatRule { get; init; }
    public int? LunarYear { get; init; }
    public int? LunarMonth { get; init; }
    public int? LunarDay { get; init; }
    public bool? IsLeapMonth { get; init; }
    public bool? MonthlyLastDay { get; init; }
    public string? SourceAppId { get; init; }
    public string? SourceAppName { get; init; }
    public string? SourceAppIcon { get; init; }
    public required DateTimeOffset CreatedAt { get; init; }

    /// <summary>null이면 CreatedAt으로 폴백.</summary>
    public DateTimeOffset? UpdatedAt { get; init; }

    public bool IsLunar => CalendarKind == DDayCalendarKind.Lunar;

    /// <summary>반복 규칙이 있고 1회성(OneTime)이 아니면 true.</summary>
    public bool IsRepeating => RepeatRule is not null and not DDayRepeatRule.OneTime;

    public bool IsMonthlyLastDay => MonthlyLastDay == true;

    /// <summary>저장된 Symbol, 없으면 기본 "calendar" (DDaySymbols.Default).</summary>
    public string DisplaySymbol => Symbol ?? DDaySymbols.Default;

    public DateTimeOffset EffectiveUpdatedAt => UpdatedAt ?? CreatedAt;

    /// <summary>알림을 보낼 며칠 전 목록. 비어 있으면 당일(0) 하나.</summary>
    public IReadOnlyList<int> EffectiveLeadDays => ReminderLeadDays is { Count: > 0 } leads ? leads : [0];
}

/// <summary>
/// D-day 심볼명 표(SF Symbol 이름 ↔ 백업용 키 매핑).
/// 백업 키와 표시 심볼(SF Symbol 이름) 사이의 양방향 정규화에 쓴다.
/// </summary>
public static class DDaySymbols
{
    /// <summary>기본(null Symbol) 심볼.</summary>
    public const string Default = "calendar";

    /// <summary>SF Symbol 이름 → 백업용 키.</summary>
    public static string? BackupKey(string symbol) =>
        KeyBySf.TryGetValue(symbol, out var key) ? key
            : SfByKey.ContainsKey(symbol) ? symbol // 이미 키 형태
            : null;

    /// <summary>백업용 키 또는 SF Symbol 이름 → 표시 심볼(SF Symbol). 미지원 키면 null.</summary>
    public static string? SymbolForBackupKey(string key) =>
        SfByKey.TryGetValue(key, out var sf) ? sf
            : KeyBySf.ContainsKey(key) ? key // 이미 SF Symbol 이름
            : null;

    /// <summary>(SF Symbol, 백업 키) — 표시 순서 그대로.</summary>
    public static readonly IReadOnlyList<(string Sf, string Key)> Table =
    [
        ("calendar", "calendar"),
        ("star.fill", "star"),
        ("flag.fill", "flag"),
        ("heart.fill", "heart"),
        ("gift.fill", "gift"),
        ("birthday.cake.fill", "cake"),
        ("graduationcap.fill", "graduation"),
        ("airplane", "airplane"),
        ("briefcase.fill", "work"),
        ("creditcard.fill", "card"),
        ("cart.fill", "cart"),
        ("house.fill", "home"),
        ("pawprint.fill", "pet"),
        ("book.fill", "book"),
        ("cross.case.fill", "medical"),
        ("party.popper.fill", "party"),
    ];

    /// <summary>지원 심볼 총 16개 — Table 순서.</summary>
    public static readonly string[] All = Table.Select(t => t.Sf).ToArray();

    private static readonly Dictionary<string, string> KeyBySf =
        Table.ToDictionary(t => t.Sf, t => t.Key, StringComparer.Ordinal);

    private static readonly Dictionary<string, string> SfByKey =
        Table.ToDictionary(t => t.Key, t => t.Sf, StringComparer.Ordinal);
}
