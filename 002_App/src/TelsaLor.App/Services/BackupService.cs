namespace TelsaLor.App.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TelsaLor.Core.Backup;
using TelsaLor.Core.Local;

using Windows.Storage;

/// <summary>The Windows side of the backup: building, validating and applying. Pure
/// decisions live in <see cref="BackupApply"/> and <see cref="BackupValidate"/> so they
/// can be tested without a store.</summary>
public static class BackupService
{
    public const string Extension = ".telsalor";

    /// <summary>
    /// Uses the local calendar date and no extension, so a UTC instant late in the day can yield
    /// the next day's date in zones ahead of UTC.
    /// </summary>
    public static string SuggestedFileName(DateTimeOffset now) =>
        $"TelsaLor-백업-{now.ToLocalTime():yyyy-MM-dd}";

    /// <summary>
    /// A section left out of the chosen kinds is null rather than an empty list, so "not exported"
    /// stays distinct from "exported with nothing in it".
    /// </summary>
    public static BackupFile Build(ISet<BackupSectionKind> kinds, DateTimeOffset now) => new()
    {
        Format = BackupFile.FormatId,
        Version = BackupFile.CurrentVersion,
        ExportedAt = BackupFormat.Instant(now),
        Source = new BackupSource("windows", UpdateChecker.InstalledVersion),
        Sections = new BackupSections
        {
            DDays = kinds.Contains(BackupSectionKind.DDays)
                ? AppServices.Store.DDays().Select(BackupDDay.From).ToList() : null,
            Todos = kinds.Contains(BackupSectionKind.Todos)
                ? AppServices.Store.Todos().Select(BackupTodo.From).ToList() : null,
            Subscriptions = kinds.Contains(BackupSectionKind.Subscriptions)
                ? EndedChannel.Exportable(AppServices.Inbox.Subscriptions())
                    .Select(BackupSubscription.From).ToList() : null,
        },
    };

    public static int LocalCount(BackupSectionKind kind) => kind switch
    {
        BackupSectionKind.DDays => AppServices.Store.DDays().Count,
        BackupSectionKind.Todos => AppServices.Store.Todos().Count,
        _ => EndedChannel.Exportable(AppServices.Inbox.Subscriptions()).Count(),
    };

    /// <summary>Nothing is committed until this runs — validate first, confirm, then here.</summary>
    public static ApplyResult Apply(BackupFile file, ISet<BackupSectionKind> kinds, BackupMode mode)
    {
        // One instant is shared by every delete in both sections, so all tombstones from a single
        // apply carry the same time.
        var now = DateTimeOffset.UtcNow;
        BackupCounts? dday = null;
        BackupCounts? todo = null;

        // A section is applied only when it was both chosen and present in the file; otherwise its
        // count stays null.
        if (kinds.Contains(BackupSectionKind.DDays) && file.Sections.DDays is { } ddays)
        {
            BackupImportPlan<LocalDDay> plan = BackupApply.DDays(
                ddays, AppServices.Store.DDays(), AppServices.Store.DDayTombstones(), mode, now,
                file.Sections.DroppedDDays, file.Sections.DroppedDDayIds);
            // The plan's deletes run before its upserts.
            foreach (string id in plan.Deletes)
                AppServices.Store.DeleteDDay(id, now);
            // Stored with the item's own effective timestamp, not the apply time, so the backup's
            // edit times carry over.
            foreach (LocalDDay day in plan.Upserts)
                AppServices.Store.UpsertDDay(day, day.EffectiveUpdatedAt);
            dday = plan.Counts;
            // Rescheduling happens after the store writes, so it reads the imported state.
            DDayService.Reschedule();
        }
        if (kinds.Contains(BackupSectionKind.Todos) && file.Sections.Todos is { } todos)
        {
            BackupImportPlan<LocalTodo> plan = BackupApply.Todos(
                todos, AppServices.Store.Todos(), AppServices.Store.TodoTombstones(), mode, now,
                file.Sections.DroppedTodos, file.Sections.DroppedTodoIds);
            foreach (string id in plan.Deletes)
                AppServices.Store.DeleteTodo(id, now);
            foreach (LocalTodo todoItem in plan.Upserts)
                AppServices.Store.UpsertTodo(todoItem, todoItem.EffectiveUpdatedAt);
            todo = plan.Counts;
            TodoService.Reschedule();
        }
        return new ApplyResult(dday, todo);
    }

    /// <summary>One pass over every channel the file holds.</summary>
    public static async Task<IReadOnlyList<SubscriptionImportRow>> ImportSubscriptionsAsync(
        IReadOnlyList<BackupSubscription> incoming, IProgress<(int Done, int Total)>? progress = null,
        System.Threading.CancellationToken ct = default)
    {
        // The ordinal set of AppIds already subscribed lets Build sort incoming channels before
        // any API call is made.
        HashSet<string> existing = AppServices.Inbox.Subscriptions().Select(s => s.AppId)
            .ToHashSet(StringComparer.Ordinal);
        IReadOnlyList<SubscriptionImportRow> rows = await BackupSubscriptionImport.RunAsync(
            BackupSubscriptionImport.Build(incoming, existing),
            s => AppServices.Api.SubscribeAsync(s.SubscribeCode, s.ExternalId), progress, ct)
            .ConfigureAwait(false);

        // Sync runs only when at least one row actually subscribed.
        if (rows.Any(r => r.Outcome == SubscriptionImportOutcome.Subscribed))
        {
            // A sync failure is logged and swallowed, so the caller still receives the per-row
            // results.
            try
            {
                await AppServices.Sync.SyncAsync(ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                CrashLog.Write("backup/SyncAfterImport", ex);
            }
        }
        return rows;
    }

    /// <summary>The single action behind an "already subscribed" row. Throws; the
    /// caller maps the exception through the same table as a subscribe tap.</summary>
    public static async Task<SubscriptionImportOutcome> ConfirmSubscribeAsync(SubscriptionImportRow row)
    {
        try
        {
            // confirmDuplicate asks the API to accept a channel that was reported as already
            // subscribed.
            await AppServices.Api.SubscribeAsync(
                row.SubscribeCode, row.ExternalId, confirmDuplicate: true);
            try
            {
                await AppServices.Sync.SyncAsync();
            }
            catch (Exception syncEx)
            {
                CrashLog.Write("backup/SyncAfterConfirm", syncEx);
            }
            return SubscriptionImportOutcome.Subscribed;
        }
        catch (Exception ex)
        {
            // Any failure from the subscribe call is logged and turned into an outcome rather than
            // propagated.
            CrashLog.Write("backup/ConfirmSubscribe", ex);
            return SubscriptionImportOutcomes.From(ex);
        }
    }

    /// <summary>
    /// A null count means that section was not applied.
    /// </summary>
    public sealed record ApplyResult(BackupCounts? DDays, BackupCounts? Todos);
}
