using System.Globalization;
using TelsaLor.Core.Local;

namespace TelsaLor.App.ViewModels;

/// <summary>할 일 한 항목. 그룹 안의 한 줄이다.</summary>
public sealed class TodoRow
{
    private static readonly CultureInfo Ko = CultureInfo.GetCultureInfo("ko-KR");

    public required string Id { get; init; }
    public required string Title { get; init; }
    public string? Notes { get; init; }
    public required bool Done { get; init; }
    public bool IsHighlighted { get; init; }

    /// <summary>우클릭 메뉴의 완료 토글 문구.</summary>
    public string ToggleMenuText => Done ? "완료 취소" : "완료";

    /// <summary>체크 단추의 자동화 이름.</summary>
    public string ToggleLabel => Done ? $"{Title} 완료 취소" : $"{Title} 완료";

    /// <summary>중요 표시 — 끝낸 할 일에는 붙이지 않는다.</summary>
    public required bool ShowImportant { get; init; }

    /// <summary>기한 표시. 기한이 없으면 빈 문자열.</summary>
    public required string DueText { get; init; }
    public bool HasDue => DueText.Length > 0;
    public required bool IsOverdue { get; init; }

    /// <summary>완료 시각 표시. 완료하지 않았으면 빈 문자열.</summary>
    public required string DoneText { get; init; }
    public required bool HasReminder { get; init; }
    public required string SourceAppId { get; init; }
    public required string SourceAppName { get; init; }
    public string SourceText => $"{SourceAppName} 메시지에서";
    public string SourceInitial => SourceAppName.Length == 0 ? "" : Avatar.InitialOf(SourceAppName);

    public static TodoRow From(LocalTodo t, DateTimeOffset now, string? highlightId = null) => new()
    {
        IsHighlighted = highlightId is not null && t.Id == highlightId,
        Id = t.Id,
        Title = t.Title,
        Notes = t.Notes,
        Done = t.Done,
        ShowImportant = t.Important && !t.Done,
        DueText = DueTextFor(t, now),
        IsOverdue = TodoCalc.IsOverdue(t, now),
        DoneText = t.Done && t.CompletedAt is { } c ? $"{c.ToLocalTime().ToString("M월 d일", Ko)} 완료" : "",
        HasReminder = !t.Done && t.ReminderAt is not null,
        SourceAppId = t.SourceAppId ?? "",
        SourceAppName = t.SourceAppName ?? "",
    };

    /// <summary>기한을 오늘/내일/날짜로 읽기 쉽게 쓴다. 시각이 있으면 시각을 붙인다.</summary>
    private static string DueTextFor(LocalTodo t, DateTimeOffset now)
    {
        if (t.DueAt is not { } due) return "";
        var local = due.ToLocalTime();
        var days = (local.Date - now.ToLocalTime().Date).Days;
        var day = days switch
        {
            0 => "오늘",
            1 => "내일",
            -1 => "어제",
            _ => local.Year == now.ToLocalTime().Year
                ? local.ToString("M월 d일", Ko)
                : local.ToString("yyyy년 M월 d일", Ko),
        };
        return t.HasTime ? $"{day} {local.ToString("tt h:mm", Ko)}" : day;
    }
}

/// <summary>할 일 그룹 하나(오늘·예정·완료). 이름과 그 안의 줄들.</summary>
public sealed class TodoGroup
{
    public required string Label { get; init; }
    public required IReadOnlyList<TodoRow> Rows { get; init; }
}
