using TelsaLor.Core.Api;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Backup;

public static class SubscriptionImportOutcomes
{
    /// <summary>Became a local subscription this round.</summary>
    public static bool IsSuccess(this SubscriptionImportOutcome o) => o is
        SubscriptionImportOutcome.Subscribed
        or SubscriptionImportOutcome.SubscribedWithoutId
        or SubscriptionImportOutcome.DuplicateInFile;

    /// <summary>A retry with a different id could still succeed.</summary>
    public static bool OffersConfirmRetry(this SubscriptionImportOutcome o)
        => o == SubscriptionImportOutcome.DuplicateConfirmable;

    /// <summary>
    /// Classify a failed <c>subscribe</c> call the way the server's 409/422
    /// bodies spell it (mobile.txt "OCU API", HTTP error codes). An unknown code
    /// is <see cref="SubscriptionImportOutcome.Failed"/> — retryable — never a
    /// guess at either meaning, which would strand or retract real data.
    /// </summary>
    public static SubscriptionImportOutcome From(int status, string code, string? mode)
    {
        // The duplicate check runs before the 422 branch, so a 422 whose code is
        // external_id_duplicate is still classed as a duplicate. A 409 with a non-empty code of
        // any other kind falls through to the checks below.
        if (code == "external_id_duplicate" || (status == 409 && code.Length == 0))
        {
            // The legacy 409 has no code; the mode is the only evidence left.
            var confirmable = mode is "optional" or "off";
            // A null mode, or any mode other than optional or off, gives DuplicateId, which offers
            // no confirm retry.
            return confirmable
                ? SubscriptionImportOutcome.DuplicateConfirmable
                : SubscriptionImportOutcome.DuplicateId;
        }

        // A 422 with a non-empty code reaches the gone check below, so an unrecognised 422 code
        // ends as Failed.
        if (code == "external_id_required" || (status == 422 && code.Length == 0))
            return SubscriptionImportOutcome.IdRequired;

        // A single-use code the server retracted is a 404 NOT_FOUND (mobile.txt
        // "OCU API" → HTTP status codes; pin:
        // GatewayHealthTest.Single_use_code_listing_404s_once_consumed);
        // 410 stays for the gone/expired spelling. A document code no longer
        // matched to a channel — retired, or rotated by a restart — is a 422
        // INVALID_CODE / CODE_EXPIRED: permanent for THIS code, so the ▸
        // settings entry is the honest next step. Ambiguous 422s keep the row
        // retryable, which beats retracting a mapping that may still work.
        bool gone = status is 404 or 410
                    || code is "not_found" or "gone" or "invalid_code" or "code_expired";
        return gone ? SubscriptionImportOutcome.CodeGone : SubscriptionImportOutcome.Failed;
    }

    /// <summary>
    /// Anything that is not an ApiException becomes Failed. This includes a cancellation thrown out
    /// of the subscribe delegate.
    /// </summary>
    public static SubscriptionImportOutcome From(Exception e) => e is ApiException ex
        ? From(ex.StatusCode, ex.Code, ex.Mode)
        : SubscriptionImportOutcome.Failed;
}

/// <summary>One backup subscription row, grouped for the skip notice and the
/// retry offers (mobile.txt "Item 3"). Carries the subscribe inputs too, so a
/// row can be handed back to <see cref="BackupSubscriptionImport.RunAsync"/>
/// unchanged — the retry paths rebuild nothing, they reuse the exact value.</summary>
public sealed record SubscriptionImportRow(
    string ApplicationId,
    string Name,
    SubscriptionImportOutcome Outcome,
    string SubscribeCode = "",
    string? ExternalId = null);

/// <summary>
/// The subscribe round behind a subscriptions restore.
///
/// <para>
/// Separated from the wording and the restore plumbing so the rules can be
/// driven end to end WITHOUT a server (pinned against
/// <c>new/graphql-demo</c>'s in-process gateway — see the handoff note in
/// mobile.txt): the same <c>subscribe</c> route, the same code/external-id
/// rejections, the same retries. Callers launching this MUST NOT feed
/// subscribe responses into live-event confirmation: this REST upsert mints no
/// token, so doing so would deliver a phantom empty event.
/// </para>
/// </summary>
public static class BackupSubscriptionImport
{
    /// <summary>
    /// Partition a decoded file's subscription rows before anything is sent.
    /// Same-channel duplicates inside the file subscribe exactly once: a second
    /// <c>subscribe</c> for an existing mapping forks the server cursor.
    /// </summary>
    public static Plan Build(
        IReadOnlyList<BackupSubscription> incoming,
        ISet<string> alreadySubscribed)
    {
        var seenInFile = new HashSet<string>(StringComparer.Ordinal);
        var toSubscribe = new List<BackupSubscription>();
        var already = new List<BackupSubscription>();
        var unusable = new List<BackupSubscription>();
        var duplicates = new List<BackupSubscription>();

        foreach (var s in incoming)
        {
            // The first copy wins, even when it is already subscribed or unusable. Ids are
            // compared ordinally, so ids that differ only in case are not duplicates.
            if (!seenInFile.Add(s.ApplicationId))
            {
                duplicates.Add(s);
                continue;
            }
            if (alreadySubscribed.Contains(s.ApplicationId))
            {
                already.Add(s);
                continue;
            }

            // A code may carry copy-paste whitespace; the spec trims before
            // decoding and the registry stores it as given, so a padded code
            // would fail its own query key later.
            var code = s.SubscribeCode.Trim();
            // Only rows sent to the server get the trimmed code and the normalised external id.
            // The other buckets keep their raw values.
            if (code.Length == 0) unusable.Add(s);
            else toSubscribe.Add(s with { SubscribeCode = code, ExternalId = BackupFormat.ExternalId(s.ExternalId) });
        }

        return new Plan(toSubscribe, already, unusable, duplicates);
    }

    /// <summary>
    /// Run the subscribe round. Per-row failures become rows; only a COMPLETE
    /// round tells the caller to reload the registry.
    /// </summary>
    public static async Task<IReadOnlyList<SubscriptionImportRow>> RunAsync(
        Plan plan,
        Func<BackupSubscription, Task> subscribe,
        IProgress<(int Done, int Total)>? progress = null,
        CancellationToken ct = default)
    {
        var rows = new List<SubscriptionImportRow>();
        rows.AddRange(Rows(plan.AlreadySubscribed, SubscriptionImportOutcome.AlreadySubscribed));
        // A row with no code is reported as CodeGone without ever being sent.
        rows.AddRange(Rows(plan.Unusable, SubscriptionImportOutcome.CodeGone));
        // DuplicateInFile counts as a success in IsSuccess, although nothing is sent for it.
        rows.AddRange(Rows(plan.DuplicatesInFile, SubscriptionImportOutcome.DuplicateInFile));

        // Progress counts only the rows actually sent. The rows added above are not part of the
        // total.
        var total = plan.ToSubscribe.Count;
        progress?.Report((0, total));
        var done = 0;

        foreach (var s in plan.ToSubscribe)
        {
            // Cancellation is checked only between rows, and the token is not passed to subscribe.
            // Rows never attempted are left out of the result, so a cancelled round returns fewer
            // rows than the plan holds.
            if (ct.IsCancellationRequested) break;
            var outcome = SubscriptionImportOutcome.Subscribed;
            try
            {
                await subscribe(s).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                outcome = SubscriptionImportOutcomes.From(e);
            }
            // The row keeps the trimmed code and external id, so a retry sends exactly what was
            // sent this time.
            rows.Add(new SubscriptionImportRow(
                s.ApplicationId, s.Name, outcome, s.SubscribeCode, s.ExternalId));
            done++;
            progress?.Report((done, total));
        }

        return rows;
    }

    private static IEnumerable<SubscriptionImportRow> Rows(
        IReadOnlyList<BackupSubscription> items, SubscriptionImportOutcome outcome) =>
        items.Select(s => new SubscriptionImportRow(s.ApplicationId, s.Name, outcome, s.SubscribeCode, s.ExternalId));

    /// <param name="ToSubscribe">New, usable, not a file duplicate.</param>
    /// <param name="AlreadySubscribed">Already subscribed on this device.</param>
    /// <param name="Unusable">No subscribe code to send.</param>
    /// <param name="DuplicatesInFile">A later copy of an earlier row.</param>
    public sealed record Plan(
        IReadOnlyList<BackupSubscription> ToSubscribe,
        IReadOnlyList<BackupSubscription> AlreadySubscribed,
        IReadOnlyList<BackupSubscription> Unusable,
        IReadOnlyList<BackupSubscription> DuplicatesInFile);
}
