using TelsaLor.Core.Local;

namespace TelsaLor.Core.Backup;

/// <summary>
/// One subscribed channel inside a portable backup: just the keys to subscribe
/// again on another device, never device-only state.
///
/// <para>
/// <c>application_id</c> IS the subscribe code (mobile.txt "OCU 계약"); it is
/// exported as <c>SubscribeCode</c> with the same value so the file reads
/// naturally. <c>ExternalId</c> rides along only when the user opted in —
/// otherwise it is dropped at the extraction boundary, never written as a
/// null-valued key. <c>EventSequence</c> is deliberately absent: it is a
/// device-local resume cursor and meaningless anywhere else.
/// </para>
/// </summary>
public sealed record BackupSubscription
{
    public required string ApplicationId { get; init; }
    public required string Name { get; init; }
    public string? Icon { get; init; }
    public required string SubscribeCode { get; init; }
    public string? ExternalId { get; init; }

    public static BackupSubscription From(LocalSubscription s) => new()
    {
        ApplicationId = s.AppId,
        Name = s.AppName,
        Icon = s.AppIcon,
        SubscribeCode = s.SubscribeCode,
        ExternalId = BackupFormat.ExternalId(s.ExternalId),
    };
}
