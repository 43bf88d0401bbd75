using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Sync;

/// <summary>
/// Keeps the app current on a fixed interval (30 seconds by default), and tells
/// the notification layer what is newly worth interrupting for.
///
/// <see cref="RefreshNowAsync"/> can also be called directly for an immediate pull;
/// it shares the loop's notion of "what is new".
/// </summary>
public sealed class InboxPoller
{
    public const int DefaultIntervalSeconds = 30;
    private readonly SyncEngine _sync;
    private readonly LocalStore _store;
    private readonly int _intervalSeconds;
    private CancellationTokenSource? _cts;
    private bool _primed;

    /// <summary>
    /// Whether the app's window is currently shown. Together with
    /// <see cref="ViewingApp"/> it decides whether a fresh message interrupts or
    /// lands silently, because an open thread is itself the notification.
    /// </summary>
    public Func<bool> WindowVisible { get; set; } = () => false;

    /// <summary>The app currently on screen, if any. Null when no window is shown.</summary>
    public Func<string?> ViewingApp { get; set; } = () => null;

    public event EventHandler<IReadOnlyList<LocalMessage>>? NewMessages;
    public event EventHandler? Ticked;

    public InboxPoller(SyncEngine sync, LocalStore store, int intervalSeconds = DefaultIntervalSeconds)
    {
        _sync = sync;
        _store = store;
        _intervalSeconds = intervalSeconds;
    }

    public void Start()
    {
        if (_cts is not null) return;
        _cts = new CancellationTokenSource();
        _ = RunAsync(_cts.Token);
    }

    public void Stop()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }

    private async Task RunAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            await RefreshNowAsync(ct).ConfigureAwait(false);
            try { await Task.Delay(TimeSpan.FromSeconds(_intervalSeconds), ct).ConfigureAwait(false); }
            catch (OperationCanceledException) { break; }
        }
    }

    public async Task RefreshNowAsync(CancellationToken ct = default)
    {
        try
        {
            var fresh = await _sync.SyncAsync(ct).ConfigureAwait(false);

            // The first pull establishes the baseline rather than notifying: on first
            // install this is potentially months of history, which would be a useless
            // silent-by-volume blast. Mark it seen and say nothing.
            if (!_primed)
            {
                _primed = true;
                if (fresh.Count > 0) _store.MarkNotified(fresh.Select(m => m.MessageId));
                return;
            }

            if (fresh.Count == 0) return;

            var viewing = ViewingApp();
            var visible = WindowVisible();
            var (toRead, toNotify) = Split(fresh, visible, viewing);

            // Something is on screen: landing there is being read, and the menubar
            // count should reflect that instead of floating on forever. Queued like
            // any other read, so the next push tells the server and other devices.
            if (toRead.Count > 0 && viewing is not null
                && _store.MarkAppRead(viewing, DateTimeOffset.UtcNow) > 0)
                _store.Enqueue(new OutboxOp
                {
                    Id = Guid.NewGuid().ToString(),
                    Type = OutboxType.MarkAppRead,
                    Payload = new Dictionary<string, string> { ["application_id"] = viewing },
                    CreatedAt = DateTimeOffset.UtcNow,
                });

            // Recorded BEFORE raising, whether or not anyone is listening, so the
            // same messages are not announced again on the next tick.
            if (toNotify.Count > 0)
            {
                _store.MarkNotified(toNotify.Select(m => m.MessageId));
                NewMessages?.Invoke(this, toNotify);
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception ex)
        {
            // Swallowed, not thrown. Polling is a background task with no caller
            // to propagate to, and an escaping exception would kill the loop.
            // Faulted exists so this does not become invisible.
            FaultReporting.Raise(Faulted, this, nameof(RefreshNowAsync), ex);
        }
        finally
        {
            // Fires on every path, failures included, so the badge reflects what
            // we KNOW rather than whether the last pull happened to succeed.
            Ticked?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Surfaced faults. Silence here looks exactly like "up to date", which on an
    /// unread counter is the one failure a human cannot detect by accident.
    /// </summary>
    public event EventHandler<SyncFault>? Faulted;

    /// <summary>
    /// Separates what arrived while its own thread is open (read, silent) from
    /// everything else (a real notification). Pure, so it can be tested without
    /// a window.
    /// </summary>
    internal static (List<LocalMessage> Read, List<LocalMessage> Notify) Split(
        IReadOnlyList<LocalMessage> fresh, bool windowVisible, string? viewingApp)
    {
        var read = new List<LocalMessage>();
        var notify = new List<LocalMessage>();

        foreach (var m in fresh)
        {
            if (windowVisible && viewingApp is not null && m.AppId == viewingApp)
                read.Add(m);
            else
                notify.Add(m);
        }
        return (read, notify);
    }
}
