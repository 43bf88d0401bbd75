using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Sync;

/// <summary>
/// The offline-first seam between the local store and the network.
///
/// Reads go straight to <see cref="LocalStore"/>, writes land there first and are
/// queued to reconcile, and pushing the queue is opportunistic.
/// </summary>
public sealed class InboxRepository
{
    private readonly ApiClient _api;
    private readonly LocalStore _store;
    private readonly SyncEngine _sync;
    private readonly Func<DateTimeOffset> _clock;

    public InboxRepository(ApiClient api, LocalStore store, SyncEngine sync, Func<DateTimeOffset>? clock = null)
    {
        _api = api;
        _store = store;
        _sync = sync;
        _clock = clock ?? (() => DateTimeOffset.UtcNow);
    }

    // ---- reads: local only --------------------------------------------------

    public List<LocalMessage> Feed(string? appId, int limit = 200) => _store.Feed(appId, limit);
    public List<LocalSubscription> Subscriptions() => _store.Subscriptions();
    public Dictionary<string, int> UnreadByApp() => _store.UnreadByApp();
    public int TotalUnread() => _store.TotalUnread();

    // ---- writes: local first, reconcile opportunistically -------------------

    public async Task MarkAppReadAsync(string appId, CancellationToken ct = default)
    {
        if (_store.MarkAppRead(appId, _clock()) == 0) return;

        _store.Enqueue(new OutboxOp
        {
            Id = Guid.NewGuid().ToString(),
            Type = OutboxType.MarkAppRead,
            Payload = new Dictionary<string, string> { ["application_id"] = appId },
            CreatedAt = _clock(),
        });
        await TryPushAsync(ct).ConfigureAwait(false);
    }

    /// <summary>Hides messages here and queues their deletion on the server.</summary>
    public async Task DeleteAsync(IReadOnlyList<string> messageIds, CancellationToken ct = default)
    {
        _store.SoftDelete(messageIds);
        _store.Enqueue(new OutboxOp
        {
            Id = Guid.NewGuid().ToString(),
            Type = OutboxType.DeleteMessages,
            Payload = new Dictionary<string, string> { ["message_ids"] = JsonSerializer.Serialize(messageIds) },
            CreatedAt = _clock(),
        });
        await TryPushAsync(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Turns off a subscription. It goes through the queue like any other write
    /// rather than hitting the server directly: the local change takes effect
    /// immediately and survives being offline.
    /// </summary>
    public async Task UnsubscribeAsync(string subscriptionId, CancellationToken ct = default)
    {
        _store.MarkSubscriptionRemoved(subscriptionId);
        _store.Enqueue(new OutboxOp
        {
            Id = Guid.NewGuid().ToString(),
            Type = OutboxType.Unsubscribe,
            Payload = new Dictionary<string, string> { ["id"] = subscriptionId },
            CreatedAt = _clock(),
        });
        await TryPushAsync(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Replies immediately rather than queueing: a reply is an action with a
    /// visible outcome, and a queued one would mean the person sees their own
    /// answer vanish for an unbounded time.
    ///
    /// Two failures are not errors to the caller and are kept apart:
    /// "already_answered" means an earlier answer beat ours, and "expired" means
    /// the message is gone for good.
    /// </summary>
    public async Task<ReplyOutcome> ReplyChoiceAsync(string messageId, string choice,
        CancellationToken ct = default)
    {
        try
        {
            await _api.ReplyChoiceAsync(messageId, choice, ct).ConfigureAwait(false);
            _store.SetMyReply(messageId, choice, "answered");
            return ReplyOutcome.Answered;
        }
        catch (ApiException e) when (e.Code == "already_answered")
        {
            _store.SetMyReply(messageId, choice, "answered");
            return ReplyOutcome.AlreadyAnswered;
        }
        catch (ApiException e) when (e.Code == "expired")
        {
            _store.SetMyReply(messageId, choice, "expired");
            return ReplyOutcome.Expired;
        }
    }

    /// <inheritdoc cref="ReplyChoiceAsync"/>
    public async Task<ReplyOutcome> ReplyBodyAsync(string messageId, string body, CancellationToken ct = default)
    {
        try
        {
            await _api.ReplyBodyAsync(messageId, body, ct).ConfigureAwait(false);
            _store.SetMyReply(messageId, body, "answered");
            return ReplyOutcome.Answered;
        }
        catch (ApiException e) when (e.Code == "already_answered")
        {
            _store.SetMyReply(messageId, body, "answered");
            return ReplyOutcome.AlreadyAnswered;
        }
        catch (ApiException e) when (e.Code == "expired")
        {
            _store.SetMyReply(messageId, body, "expired");
            return ReplyOutcome.Expired;
        }
    }

    private async Task TryPushAsync(CancellationToken ct)
    {
        try { await _sync.PushAsync(ct).ConfigureAwait(false); }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception ex)
        {
            // Not silent: a push can fault for reasons a human can fix. The write
            // itself is safely queued regardless, so nothing is lost.
            FaultReporting.Raise(Faulted, this, nameof(TryPushAsync), ex);
        }
    }

    /// <summary>
    /// Surfaces a fault while pushing the queue, so a failed write does not look
    /// like it had succeeded.
    /// </summary>
    public event EventHandler<SyncFault>? Faulted;
}
