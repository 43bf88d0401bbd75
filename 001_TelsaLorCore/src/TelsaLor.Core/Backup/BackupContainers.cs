using TelsaLor.Core.Local;

namespace TelsaLor.Core.Backup;

/// <summary>백업의 DDay 항목 — 파일 계약의 camelCase 필드. 모양이 안 맞으면 역직렬화에서 실패한다.</summary>
public sealed record BackupDDay
{
    public required string Id { get; init; }
    public required string Title { get; init; }

    /// <summary>LocalDate(날짜 전용) — "yyyy-MM-dd". Instant·타임존 없이 그대로 실어 왕복 안정.</summary>
    public required string Date { get; init; }

    /// <summary>"solar" | "lunar" | null(null = 양력 고정일).</summary>
    public string? CalendarKind { get; init; }

    public int? LunarYear { get; init; }
    public int? LunarMonth { get; init; }
    public int? LunarDay { get; init; }
    public bool? IsLeapMonth { get; init; }

    /// <summary>null = 단일, "weekly" | "monthly" | "yearly".</summary>
    public string? RepeatRule { get; init; }

    public bool? MonthlyLastDay { get; init; }
    public string? Symbol { get; init; }
    public string? ReminderTime { get; init; }
    public IReadOnlyList<int>? ReminderLeadDays { get; init; }
    public string? SourceAppId { get; init; }
    public string? SourceAppName { get; init; }
    public string? SourceAppIcon { get; init; }

    /// <summary>RFC 3339(UTC) — 오프셋 없는 값. 다른 기기 로컬에서 역직렬화와 무관하게 시점이 보존된다.</summary>
    public required string CreatedAt { get; init; }
    public string? UpdatedAt { get; init; }

    public static BackupDDay From(LocalDDay d) => new()
    {
        Id = d.Id.ToLowerInvariant(),
        Title = d.Title,
        Date = BackupFormat.DayString(d.Date),
        CalendarKind = d.CalendarKind switch
        {
            DDayCalendarKind.Solar => "solar",
            DDayCalendarKind.Lunar => "lunar",
            _ => null,
        },
        LunarYear = d.LunarYear,
        LunarMonth = d.LunarMonth,
        LunarDay = d.LunarDay,
        IsLeapMonth = d.IsLeapMonth,
        RepeatRule = d.RepeatRule switch
        {
            DDayRepeatRule.Weekly => "weekly",
            DDayRepeatRule.Monthly => "monthly",
            DDayRepeatRule.Yearly => "yearly",
            _ => null,
        },
        MonthlyLastDay = d.MonthlyLastDay,
        Symbol = d.Symbol is { } s ? DDaySymbols.BackupKey(s) : null,
        ReminderTime = d.ReminderAt is { } rem ? BackupFormat.TimeString(rem) : null,
        ReminderLeadDays = d.ReminderLeadDays,
        SourceAppId = d.SourceAppId,
        SourceAppName = d.SourceAppName,
        SourceAppIcon = d.SourceAppIcon,
        // Instant 계약 — writer는 ms 정밀 RFC 3339Z로 쓰고 parser는 둘 다 받는다.
        CreatedAt = BackupFormat.Instant(d.CreatedAt),
        UpdatedAt = d.UpdatedAt is { } u ? BackupFormat.Instant(u) : null,
    };

    /// <summary>백업 항목을 로컬 D-day로 되살린다. 잘못된 id/날짜/시각/길이/음력/규칙이면 null(복원에서 건너뜀).</summary>
    public LocalDDay? ToDDay()
    {
        // Ids are compared case-insensitively by parsing, then lowercased on both write and
        // restore, so an id keeps one spelling whatever case the file used.
        if (!Guid.TryParse(Id, out _)) return null;
        // An over-long title drops the whole entry instead of truncating it.
        if (Title.Length > BackupLimits.MaxTitle) return null;
        if (BackupFormat.Day(Date) is not { } date) return null;
        var createdAt = BackupFormat.Instant(CreatedAt);
        if (createdAt is null) return null;
        // Lunar fields are checked even when CalendarKind is solar or null, so bad lunar numbers
        // drop the entry either way.
        if (!BackupFormat.ValidLunar(LunarYear, LunarMonth, LunarDay)) return null;
        // Unknown strings are rejected here, so the switches below map to null only for an actual
        // null.
        if (CalendarKind is not (null or "solar" or "lunar")) return null;
        if (RepeatRule is not (null or "weekly" or "monthly" or "yearly")) return null;
        // The backup keeps only the time of day, which is re-applied to the restored date: for
        // example, "09:30" gives Date plus 9 hours plus 30 minutes. A missing or unreadable time
        // means no reminder.
        DateTimeOffset? reminderAt = BackupFormat.HourMinute(ReminderTime) is var (h, m)
            ? date.AddHours(h).AddMinutes(m)
            : null;
        return new LocalDDay
        {
            Id = Id.ToLowerInvariant(),
            Title = Title,
            Date = date,
            ReminderAt = reminderAt,
            ReminderLeadDays = ReminderLeadDays,
            Symbol = Symbol is { } sym ? DDaySymbols.SymbolForBackupKey(sym) : null,
            CalendarKind = CalendarKind switch
            {
                "solar" => DDayCalendarKind.Solar,
                "lunar" => DDayCalendarKind.Lunar,
                _ => null,
            },
            RepeatRule = RepeatRule switch
            {
                "weekly" => DDayRepeatRule.Weekly,
                "monthly" => DDayRepeatRule.Monthly,
                "yearly" => DDayRepeatRule.Yearly,
                _ => null,
            },
            LunarYear = LunarYear,
            LunarMonth = LunarMonth,
            LunarDay = LunarDay,
            IsLeapMonth = IsLeapMonth,
            MonthlyLastDay = MonthlyLastDay,
            SourceAppId = SourceAppId,
            SourceAppName = SourceAppName,
            SourceAppIcon = SourceAppIcon,
            CreatedAt = createdAt.Value,
            UpdatedAt = BackupFormat.Instant(UpdatedAt),
        };
    }
}

/// <summary>백업의 TODO 항목 — 파일 계약의 camelCase 필드.</summary>
public sealed record BackupTodo
{
    public required string Id { get; init; }
    public required string Title { get; init; }
    public string? Notes { get; init; }
    public string? DueAt { get; init; }
    /// <summary>시각 없는 항목의 LocalDate(날짜 전용, "yyyy-MM-dd").</summary>
    public string? DueDate { get; init; }
    public bool? HasTime { get; init; }
    public string? ReminderAt { get; init; }
    public required bool Done { get; init; }
    public string? CompletedAt { get; init; }
    public bool? Important { get; init; }
    public string? SourceAppId { get; init; }
    public string? SourceAppName { get; init; }
    public string? SourceAppIcon { get; init; }
    public required string CreatedAt { get; init; }
    public string? UpdatedAt { get; init; }

    /// <summary>
    /// Writes DueDate beside DueAt only for date-only items, so restore can recover the calendar
    /// day without going through an instant.
    /// </summary>
    public static BackupTodo From(LocalTodo t) => new()
    {
        Id = t.Id.ToLowerInvariant(),
        Title = t.Title,
        Notes = t.Notes,
        DueAt = t.DueAt is { } d ? BackupFormat.Instant(d) : null,
        DueDate = t is { HasTime: false, DueAt: { } date } ? BackupFormat.DayString(date) : null,
        HasTime = t.HasTime,
        ReminderAt = t.ReminderAt is { } rm ? BackupFormat.Instant(rm) : null,
        Done = t.Done,
        CompletedAt = t.CompletedAt is { } c ? BackupFormat.Instant(c) : null,
        Important = t.Important,
        SourceAppId = t.SourceAppId,
        SourceAppName = t.SourceAppName,
        SourceAppIcon = t.SourceAppIcon,
        // Instant 계약 — writer는 ms 정밀 RFC 3339Z로 쓰고 parser는 둘 다 받는다.
        CreatedAt = BackupFormat.Instant(t.CreatedAt),
        UpdatedAt = t.UpdatedAt is { } u ? BackupFormat.Instant(u) : null,
    };

    /// <summary>백업 항목을 로컬 TODO로 되살린다. 잘못된 id/시각/길이면 null(복원에서 건너뜀).</summary>
    public LocalTodo? ToTodo()
    {
        if (!Guid.TryParse(Id, out _)) return null;
        if (Title.Length > BackupLimits.MaxTitle) return null;
        // Null notes count as length 0.
        if ((Notes?.Length ?? 0) > BackupLimits.MaxNotes) return null;
        // 생성 시각만 필수.
        var createdAt = BackupFormat.Instant(CreatedAt);
        if (createdAt is null) return null;
        // Unlike CreatedAt, an unreadable DueAt does not drop the item. It just leaves it without
        // a due value.
        DateTimeOffset? dueAt = BackupFormat.Instant(DueAt);
        // 시각 없는 항목은 DueDate가 읽히면 그 날짜를 DueAt으로 쓴다.
        if (HasTime == false && BackupFormat.Day(DueDate) is { } restoredDate) dueAt = restoredDate;
        return new LocalTodo
        {
            Id = Id.ToLowerInvariant(),
            Title = Title,
            Notes = Notes,
            DueAt = dueAt,
            HasTime = HasTime ?? false,
            ReminderAt = BackupFormat.Instant(ReminderAt),
            Done = Done,
            CompletedAt = BackupFormat.Instant(CompletedAt),
            Important = Important ?? false,
            SourceAppId = SourceAppId,
            SourceAppName = SourceAppName,
            SourceAppIcon = SourceAppIcon,
            CreatedAt = createdAt.Value,
            UpdatedAt = BackupFormat.Instant(UpdatedAt),
        };
    }
}
