namespace TelsaLor.Core.Backup;

/// <summary>
/// 백업 문서. <c>format</c>으로 표식하고 <c>version</c>으로 형식 변경을 알린다.
/// </summary>
public sealed class BackupFile
{
    /// <summary>이 파일이 어떤 형식인지 말해 주는 표식. 값이 다르면 백업 문서가 아니라 거부된다.</summary>
    public const string FormatId = "telsalor.backup";

    /// <summary>이 빌드가 쓰는 형식 버전.</summary>
    public const int CurrentVersion = 1;

    public required string Format { get; init; }
    public required int Version { get; init; }
    public string? ExportedAt { get; init; }
    public required BackupSource Source { get; init; }
    public required BackupSections Sections { get; init; }
}

/// <summary>백업을 만든 쪽 — JSON 키는 <c>source.platform</c>, <c>source.app_version</c>.</summary>
public sealed record BackupSource(string Platform, string AppVersion);

/// <summary>
/// 백업에 담는 섹션. 기본값이 <c>null</c>이다.
/// </summary>
/// <remarks>
/// 키를 <b>생략한 것</b>(<c>null</c>)과 <b>빈 배열</b>은 다르다 — "이 조각은 담지 않았다" 와
/// "담았지만 비어 있다" 를 구별한다.
/// </remarks>
public sealed class BackupSections
{
    public IReadOnlyList<BackupDDay>? DDays { get; init; }
    public IReadOnlyList<BackupTodo>? Todos { get; init; }
    public IReadOnlyList<BackupSubscription>? Subscriptions { get; init; }

    /// <summary>읽는 도중 형식이 깨져 건너뛴 D-day 수.</summary>
    public int DroppedDDays { get; init; }
    public int DroppedTodos { get; init; }
    public int DroppedSubscriptions { get; init; }

    // 건너뛴 항목 중 id 를 읽을 수 있었던 것들.
    public IReadOnlyList<string> DroppedDDayIds { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> DroppedTodoIds { get; init; } = Array.Empty<string>();
}
