namespace TelsaLor.Core.Backup;

/// <summary>
/// The labels the restore screen shows next to section checkboxes. Shared
/// because the same three sections appear in the extraction toggles, the
/// restore toggles, and the skip notices — one spelling, one place.
/// </summary>
public static class BackupSection
{
    public static string Label(this BackupSectionKind kind) => kind switch
    {
        BackupSectionKind.DDays => "디데이",
        BackupSectionKind.Todos => "할 일",
        _ => "구독 채널",
    };

    /// <summary>
    /// The row count a section's envelope reports. Preview only — restore
    /// still validates the rows it actually walks.
    /// </summary>
    public static int? CountIn(this BackupSectionKind kind, BackupFile file) => kind switch
    {
        BackupSectionKind.DDays => file.Sections.DDays?.Count,
        BackupSectionKind.Todos => file.Sections.Todos?.Count,
        _ => file.Sections.Subscriptions?.Count,
    };

    /// <summary>Stable display order for the preview and restore controls.</summary>
    public static readonly BackupSectionKind[] All =
    {
        BackupSectionKind.DDays,
        BackupSectionKind.Todos,
        BackupSectionKind.Subscriptions,
    };
}
