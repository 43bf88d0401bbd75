namespace TelsaLor.Core.Local;
/// <summary>서버 todos 행과 필드공유 — 모바일·로컬 공용(+원본 기기 스탬프 SourceAppId/Name/Icon).</summary>
public sealed record LocalTodo
{
    public required string Id { get; init; }
    public required string Title { get; init; }
    public string? Notes { get; init; }
    public DateTimeOffset? DueAt { get; init; }
    public bool HasTime { get; init; }
    public DateTimeOffset? ReminderAt { get; init; }
    public bool Done { get; init; }
    public DateTimeOffset? CompletedAt { get; init; }
    public bool Important { get; init; }
    /// <summary>원본 기기(설치 단위) ID.</summary>
    public string? SourceAppId { get; init; }
    /// <summary>원본 기기 표시명.</summary>
    public string? SourceAppName { get; init; }
    /// <summary>원본 기기 아이콘.</summary>
    public string? SourceAppIcon { get; init; }
    public required DateTimeOffset CreatedAt { get; init; }
    public DateTimeOffset? UpdatedAt { get; init; }

    /// <summary>최종 수정 시각(updated_at 우선, 없으면 생성 시각).</summary>
    public DateTimeOffset EffectiveUpdatedAt => UpdatedAt ?? CreatedAt;
}
