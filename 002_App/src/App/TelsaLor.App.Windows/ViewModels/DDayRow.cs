using TelsaLor.App.Icons;
using TelsaLor.Core.Local;

namespace TelsaLor.App.ViewModels;

/// <summary>디데이 한 항목. 그룹 안의 한 줄이다.</summary>
public sealed class DDayRow
{
    public required string Id { get; init; }
    public required string Title { get; init; }

    /// <summary>D-day 표시. 글자 수가 길면 글자 크기를 줄인다.</summary>
    public required string DayLabel { get; init; }

    /// <summary>
    /// Today always uses 13. Otherwise shorter labels get larger text: a three-character label gets
    /// 22, a five-character label gets 15.
    /// </summary>
    public double DayLabelSize => IsToday ? 13
        : DayLabel.Length <= 3 ? 22
        : DayLabel.Length <= 4 ? 19
        : 15;
    public required string DateText { get; init; }
    public required string LunarText { get; init; }

    /// <summary>날짜와 음력을 한 줄로 합친 표시값.</summary>
    public string MetaText => string.IsNullOrEmpty(LunarText)
        ? DateText
        : $"{DateText} {LunarText}";
    public required string RepeatText { get; init; }
    public required string OrdinalText { get; init; }
    public required string ReminderText { get; init; }
    public required string SourceAppId { get; init; }
    public required string SourceAppName { get; init; }
    public string SourceText => $"{SourceAppName} 메시지에서";
    /// <summary>
    /// An empty name yields an empty initial without calling InitialOf.
    /// </summary>
    public string SourceInitial => SourceAppName.Length == 0 ? "" : Avatar.InitialOf(SourceAppName);
    public required string Symbol { get; init; }
    public bool HasReminder => ReminderText.Length > 0;
    public required bool IsToday { get; init; }
    public required bool IsPast { get; init; }
    public bool IsHighlighted { get; init; }
    public string RowLabel => $"{Title} · {DayLabel} · {DateText}";

    public static DDayRow From(
        LocalDDay d,
        DateTimeOffset now,
        string? highlightId = null,
        DateTimeOffset? occurrence = null)
    {
        // When an occurrence is passed in, the row is pinned to that date; otherwise it shows the
        // next occurrence counted from now.
        var target = occurrence ?? DDayCalc.NextOccurrence(d, now);
        var days = DDayCalc.Days(target, now);
        var lunar = d.IsLunar ? DDayCalc.LunarLabel(target) : "";
        // A negative day count marks the row past only for a pinned occurrence or a non-repeating
        // item, so a repeating item's computed date is not treated as past.
        return new DDayRow
        {
            IsHighlighted = highlightId is not null && d.Id == highlightId,
            Id = d.Id,
            Title = d.Title,
            DayLabel = DDayCalc.Label(days),
            DateText = DDayCalc.DateLine(target, days),
            LunarText = lunar.Length == 0 ? "" : $"({lunar})",
            RepeatText = RepeatTextFor(d) ?? "",
            OrdinalText = DDayCalc.Ordinal(d, target) is { } n ? $"{n}번째" : "",
            ReminderText = ReminderTextFor(d),
            SourceAppId = d.SourceAppId ?? "",
            SourceAppName = d.SourceAppName ?? "",
            Symbol = d.DisplaySymbol,
            IsToday = days == 0,
            IsPast = days < 0 && (occurrence.HasValue || !d.IsRepeating),
        };
    }

    /// <summary>반복 규칙을 표시 문구로 바꾼다. 반복하지 않으면 null.</summary>
    private static string? RepeatTextFor(LocalDDay d) => d.RepeatRule switch
    {
        DDayRepeatRule.Weekly => "매주",
        DDayRepeatRule.Monthly => d.IsMonthlyLastDay ? "매월 말일" : "매월",
        DDayRepeatRule.Yearly => "매년",
        _ => null,
    };

    /// <summary>
    /// Returns empty when there is no reminder, which makes HasReminder false.
    /// </summary>
    private static string ReminderTextFor(LocalDDay d)
    {
        if (!d.ReminderAt.HasValue) return "";
        var time = d.ReminderAt.Value.ToLocalTime().ToString("t");
        var leads = d.EffectiveLeadDays;
        // A single same-day lead shows only the local short time. Leads of 3 and 0 give "D-3·당일 ·
        // " followed by the time.
        if (leads.Count == 1 && leads[0] == 0) return time;
        return string.Join("·", leads.Select(l => l == 0 ? "당일" : $"D-{l}")) + " · " + time;
    }

    /// <summary>글리프에 붙여 화면에 쓰는 한글 이름.</summary>
    public string SymbolLabel => DDayIcons.LabelFor(Symbol);
}

/// <summary>고를 수 있는 디데이 심볼 한 개. 표시는 <see cref="DDayIcons.LabelFor"/> 이름을 쓴다.</summary>
public sealed class DDaySymbolChoice
{
    public required string Symbol { get; init; }

    /// <summary>화면에 보이는 글리프에 붙는 이름.</summary>
    public string Label => DDayIcons.LabelFor(Symbol);

    /// <summary>UI 자동화 AutomationId. 심볼 이름의 점을 하이픈으로 바꾼다.</summary>
    public string AutomationId => "sym-" + Symbol.Replace(".", "-");

    /// <summary>목록은 하드코딩하지 않고 <see cref="DDaySymbols.All"/>에서 만든다.</summary>
    public static IReadOnlyList<DDaySymbolChoice> All =>
        DDaySymbols.All.Select(s => new DDaySymbolChoice { Symbol = s }).ToList();
}

/// <summary>디데이 그룹 하나. 이름과 그 안의 줄들.</summary>
public sealed class DDayGroup
{
    public required string Label { get; init; }
    public required IReadOnlyList<DDayRow> Rows { get; init; }
}

/// <summary>「바로 만들기」의 귀인 후보 한 줄.</summary>
/// <param name="MessageId">귀인할 chat_app_message의 id. 귀인하지 않을 때는 null.</param>
/// <param name="Blocked">귀인을 고를 수 없을 때 true.</param>
public sealed record FeedChoice(
    string Text,
    bool IsSelected,
    string? MessageId,
    bool Blocked = false);
