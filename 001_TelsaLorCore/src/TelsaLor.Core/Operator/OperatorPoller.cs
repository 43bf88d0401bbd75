using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>
/// Polls the unseen-support-replies endpoint and surfaces new arrivals. Fetches only while a session
/// is available.
/// </summary>
public sealed class OperatorPoller
{
    private readonly ConsoleClient _api;
    private readonly Func<string?> _sessionProvider;
    private readonly TimeSpan _interval;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private CancellationTokenSource? _cts;
    private IReadOnlyDictionary<string, int> _previous = new Dictionary<string, int>(StringComparer.Ordinal);
    private bool _primed;
    private int _generation;

    public OperatorPoller(ConsoleClient api, Func<string?> sessionProvider, TimeSpan? interval = null)
    {
        _api = api;
        _sessionProvider = sessionProvider;
        _interval = interval ?? TimeSpan.FromSeconds(30);
    }

    /// <summary>Current unseen badge total plus per-channel rows.</summary>
    public event EventHandler<(IReadOnlyList<OperatorUnseenChannel> Channels, int Total)>? Counts;

    /// <summary>Channels whose unseen count rose — candidates for a counter-alert.</summary>
    public event EventHandler<IReadOnlyList<OperatorUnseenChannel>>? Alerts;

    /// <summary>Whether the console window is in front of the operator.</summary>
    public bool WindowVisible { get; set; } = true;

    /// <summary>Application the console window is currently displaying, if any. Arrivals on it are
    /// not alerted on while the window is visible: the window reloads that conversation itself.</summary>
    public string? ViewingChannel { get; set; }

    public void Start()
    {
        if (_cts is not null) return;
        var cts = new CancellationTokenSource();
        _cts = cts;
        _ = RunAsync(cts);
    }

    public void Stop()
    {
        var cts = _cts;
        _cts = null;
        if (cts is not null)
        {
            cts.Cancel();
            cts.Dispose();
        }
        // Invalidate any in-flight refresh: it left the gate once its request returned, so Stop and a sign-in
        // on a new account could otherwise resume after this reset and emit the old account's unseen set.
        Interlocked.Increment(ref _generation);
        _previous = new Dictionary<string, int>(StringComparer.Ordinal);
        _primed = false;
    }

    private async Task RunAsync(CancellationTokenSource cts)
    {
        try
        {
            while (!cts.IsCancellationRequested)
            {
                await RefreshNowAsync(cts.Token).ConfigureAwait(false);
                await Task.Delay(_interval, cts.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception) { } // polling never escapes onto the sync context
    }

    /// <summary>Fetch once. Public so the window can force a refresh on open instead of waiting out the interval.</summary>
    public async Task RefreshNowAsync(CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Snapshot after acquiring the gate: the request below can be in flight when Stop()/sign-in reset the
            // account-scoped state, and emitting that late response would surface the old account's unseen set
            // under the new session.
            var generation = _generation;
            if (_sessionProvider() is null)
            {
                // Signed out: drop state so a later sign-in starts from a clean prime rather than
                // comparing a new account's counts against the previous one.
                _primed = false;
                if (_previous.Count > 0)
                {
                    _previous = new Dictionary<string, int>(StringComparer.Ordinal);
                    Counts?.Invoke(this, (Array.Empty<OperatorUnseenChannel>(), 0));
                }
                return;
            }

            OperatorUnseen result;
            try { result = await _api.UnseenRepliesAsync(ct).ConfigureAwait(false); }
            catch (Exception) { return; } // transient — next tick retries

            if (generation != _generation) return; // session changed mid-flight — drop, the new account's poll supersedes

            var arrivals = OperatorAlert.NewlyArrived(_primed, _previous, result.Channels);
            _previous = OperatorAlert.Counts(result.Channels);
            _primed = true;

            Counts?.Invoke(this, (result.Channels, result.Total));
            var fresh = arrivals.Where(c => !(WindowVisible && ViewingChannel == c.ApplicationId)).ToList();
            if (fresh.Count > 0) Alerts?.Invoke(this, fresh);
        }
        finally { _gate.Release(); }
    }
}
