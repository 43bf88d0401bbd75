using TelsaLor.Core.Backup;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Tests;

public class BackupRoundTripTests
{
    private static readonly DateTimeOffset Old = new(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
    private static readonly DateTimeOffset New = new(2026, 6, 1, 0, 0, 0, TimeSpan.Zero);

    private static LocalDDay DDay(string id, string title, DateTimeOffset updated) => new()
    {
        Id = id,
        Title = title,
        Date = new DateTimeOffset(2026, 9, 25, 0, 0, 0, TimeZoneInfo.Local.GetUtcOffset(new DateTime(2026, 9, 25))),
        CalendarKind = DDayCalendarKind.Lunar,
        LunarYear = 2026, LunarMonth = 8, LunarDay = 15,
        RepeatRule = DDayRepeatRule.Yearly,
        Symbol = "gift.fill",
        ReminderLeadDays = [0, 3],
        CreatedAt = Old,
        UpdatedAt = updated,
    };

    private static LocalTodo Todo(string id, string title, DateTimeOffset updated) => new()
    {
        Id = id, Title = title, Notes = "메모", Important = true, CreatedAt = Old, UpdatedAt = updated,
    };

    private static BackupFile RoundTrip(IReadOnlyList<LocalDDay> ddays, IReadOnlyList<LocalTodo> todos)
    {
        var file = new BackupFile
        {
            Format = BackupFile.FormatId,
            Version = BackupFile.CurrentVersion,
            Source = new BackupSource(BackupCodec.Platform, "1.0"),
            Sections = new BackupSections
            {
                DDays = ddays.Select(BackupDDay.From).ToList(),
                Todos = todos.Select(BackupTodo.From).ToList(),
            },
        };
        return BackupCodec.Decode(BackupCodec.Encode(file));
    }

    [Fact]
    public void Merge_adds_missing_and_keeps_newer_local()
    {
        var a = Guid.NewGuid().ToString(); var b = Guid.NewGuid().ToString(); var t = Guid.NewGuid().ToString();
        var decoded = RoundTrip([DDay(a, "추석", Old), DDay(b, "생일", New)], [Todo(t, "장보기", New)]);

        var local = new[] { DDay(a, "추석 (로컬)", New) };
        var plan = BackupApply.DDays(decoded.Sections.DDays!, local, new Dictionary<string, DateTimeOffset>(), BackupMode.Merge, New);
        var added = Assert.Single(plan.Upserts);
        Assert.Equal(b, added.Id);
        Assert.Equal(DDayRepeatRule.Yearly, added.RepeatRule);
        Assert.Equal(DDayCalendarKind.Lunar, added.CalendarKind);
        Assert.Equal("gift.fill", added.Symbol);
        Assert.Equal([0, 3], added.ReminderLeadDays);
        Assert.Equal(new BackupCounts(Added: 1, Skipped: 1), plan.Counts);

        var todos = BackupApply.Todos(decoded.Sections.Todos!, [], new Dictionary<string, DateTimeOffset>(), BackupMode.Merge, New);
        Assert.Equal("장보기", Assert.Single(todos.Upserts).Title);
    }

    [Fact]
    public void Replace_deletes_what_the_file_lacks()
    {
        var a = Guid.NewGuid().ToString(); var gone = Guid.NewGuid().ToString();
        var decoded = RoundTrip([DDay(a, "추석", Old)], []);
        var plan = BackupApply.DDays(decoded.Sections.DDays!, [DDay(gone, "지울 것", New)],
            new Dictionary<string, DateTimeOffset>(), BackupMode.Replace, New);
        Assert.Equal(a, Assert.Single(plan.Upserts).Id);
        Assert.Equal([gone], plan.Deletes);
    }

    [Fact]
    public void Newer_file_version_is_refused()
    {
        var json = "{\"format\":\"telsalor.backup\",\"version\":99,\"sections\":{}}"u8.ToArray();
        var ex = Assert.Throws<BackupDecodeException>(() => BackupCodec.Decode(json));
        Assert.Equal(BackupDecodeError.UnsupportedVersion, ex.Error);
    }
}
