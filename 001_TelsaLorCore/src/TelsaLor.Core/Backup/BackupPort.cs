/*
 * Defines the two backup modes and every outcome a subscription import can report.
 */
namespace TelsaLor.Core.Backup;

public enum BackupMode { Merge, Replace }

public enum SubscriptionImportOutcome
{
    Subscribed, SubscribedWithoutId, AlreadySubscribed, DuplicateId, DuplicateConfirmable,
    IdRequired, CodeGone, Failed,
    DuplicateInFile,
}
