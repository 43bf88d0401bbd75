/*
 * Signals a failed backup decode, keeping the error kind and version number.
 */
namespace TelsaLor.Core.Backup;

public sealed class BackupDecodeException(BackupDecodeError error, int version)
    : Exception(error.ToString())
{
    public BackupDecodeError Error => error;
    public int Version => version;
}
