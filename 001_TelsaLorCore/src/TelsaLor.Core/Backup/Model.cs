/*
 * Names the backup sections and decode failures, and sets size limits on backup data.
 */
namespace TelsaLor.Core.Backup;

public enum BackupSectionKind { DDays, Todos, Subscriptions }
public enum BackupDecodeError { NotBackupFile, UnsupportedVersion, TooLarge }

public static class BackupLimits
{
    public const int MaxTitle = 200;
    public const int MaxNotes = 10000;
    /// <summary>
    /// Equals 8 × 1024 × 1024 bytes, that is 8 MiB.
    /// </summary>
    public const int MaxBytes = 8388608;
}
