/*
 * Keeps the state of one selected management channel for the operator console: dashboard figures,
 * members and their bulk selection, sent messages with their response and reply-thread views,
 * scheduled sends, the compose draft and attachment, and reminders to non-responders. Data arrives
 * through parallel ConsoleClient calls. Each result is applied only if AppId, and for sub-views
 * the Screen, still match what was current when the call began, so a late answer for a channel or
 * screen the user already left is dropped. Each mutation is followed by RaiseChanged, and the two
 * pagers forward their own Changed into it. After a successful load or when a response or thread
 * view opens, a polling loop bound to that screen and channel runs until either changes. It skips
 * work while the window is inactive.
 */
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>
/// 내 채널 — 메뉴에서 고른 하나의 관리 서버. 대시보드, 멤버, 보낸 알림과 그 답장,
/// 예약 알림을 다룬다. 어느 화면에서든 보낼 수 있게 작성 상태도 여기에 둔다.
///
/// <para>
/// 채널을 바꾸거나 로그아웃하면 남겨둔 데이터를 비운다. 비우지 않으면 다른 채널의 것이 보인다.
/// </para>
/// </summary>
public sealed class MyChannelStore
{
    /// <summary>
    /// Shown for any failure that is not an ApiException. Friendly, SendError and LoadAsync all
    /// fall back to it.
    /// </summary>
    private const string NetworkError = "서버에 연결할 수 없습니다.";

    private readonly ConsoleClient _api;
    private readonly AccountStore _account;
    private readonly ILastSeenStore _lastSeen;
    /// <summary>
    /// Delay between two polls of the auto-refresh loop. It defaults to AutoRefresh.IntervalSeconds
    /// when the constructor gets null.
    /// </summary>
    private readonly TimeSpan _interval;
    /// <summary>
    /// Injected time source for weekly counts, last-seen stamps, active-ask selection and send
    /// validation. It defaults to the local current time.
    /// </summary>
    private readonly Func<DateTimeOffset> _clock;

    // 멤버 선택 상태 — 여러 곳이 같은 목록을 쓰니 한곳에 둔다.
    private bool _selecting;
    /// <summary>
    /// Every change assigns a new set instead of mutating this one, so a set already handed out
    /// through SelectedSubs never changes under its holder.
    /// </summary>
    private HashSet<string> _selected = new(StringComparer.Ordinal);
    /// <summary>
    /// Replaced wholesale on load or refresh and trimmed locally by RemoveMemberAsync. It is the
    /// list that selection pruning and NewMemberCount are computed from.
    /// </summary>
    public IReadOnlyList<ConsoleSubscriber> Subscribers { get; private set; } = [];
    /// <summary>
    /// First page (20 items) of sent messages. It feeds the ask-detail cache and ActiveAskId.
    /// </summary>
    public IReadOnlyList<ConsoleHistoryItem> History { get; private set; } = [];
    /// <summary>
    /// Pending release requests. ReleaseRequestFor matches against them by ExternalId.
    /// </summary>
    public IReadOnlyList<ReleaseRequest> ReleaseRequests { get; private set; } = [];

    /// <summary>이번 작성에 같이 붙일 이미지.</summary>
    public AttachmentState Attachment { get; private set; } = AttachmentState.Empty;
    /// <summary>
    /// Only filled by LoadScheduledAsync. CancelScheduledAsync removes entries locally, without a
    /// reload.
    /// </summary>
    public IReadOnlyList<ScheduledMessage> Scheduled { get; private set; } = [];
    /// <summary>
    /// Recipients of the open response view, fetched with the current RecipientFilter.
    /// </summary>
    public IReadOnlyList<ConsoleRecipient> Recipients { get; private set; } = [];
    /// <summary>
    /// Subscription ids with replies not yet opened. Refreshes merge new ones in through
    /// UnseenReplySnapshot.Merge, and OpenThread removes an id when its thread is opened.
    /// </summary>
    public IReadOnlySet<string> UnseenRecipients { get; private set; } = EmptySet;
    /// <summary>
    /// Per-recipient thread summaries for the open message. MineSubscriptionIds and SummaryFor read
    /// them.
    /// </summary>
    public IReadOnlyList<ConsoleThreadSummary> ThreadSummaries { get; private set; } = [];
    /// <summary>
    /// Turns of the open thread. LoadThreadAsync empties them before fetching so a previous thread
    /// is never shown under a new header.
    /// </summary>
    public IReadOnlyList<ConsoleThreadTurn> ThreadTurns { get; private set; } = [];
    /// <summary>
    /// Starts true and is reset to true by ClearData. A successful thread load or refresh
    /// overwrites it with the server's value.
    /// </summary>
    public bool ThreadCanContinue { get; private set; } = true;
    /// <summary>
    /// Subscription ids a reminder will go to. They are captured when the remind panel loads and
    /// reused unchanged by SendRemindAsync.
    /// </summary>
    public IReadOnlyList<string> RemindTargets { get; private set; } = [];

    // 자동 새로 고침 루프
    private CancellationTokenSource? _loopCts;

    /// <summary>
    /// Backing field. LoadAsync and Clear write it directly to reset to Dashboard without the
    /// setter's own Changed event; they raise once later.
    /// </summary>
    private ChannelScreen _screen = ChannelScreen.Dashboard;
    /// <summary>
    /// Cache of message details for "ask" messages, keyed by message id. It is filled during load
    /// and dashboard refresh and reused by resend and remind to skip a fetch. Only ClearData
    /// empties it.
    /// </summary>
    private readonly Dictionary<string, ConsoleMessageDetail> _askDetails = new(StringComparer.Ordinal);
    /// <summary>
    /// Stats keyed by message id. Only the active ask's id is ever written here.
    /// </summary>
    private readonly Dictionary<string, ResponseStats> _askStats = new(StringComparer.Ordinal);

    // 창이 보이는지 — 안 보이면 폴링을 쉰다. 운영자가 콘솔을 닫고 떠나도 호출이 계속 나가지 않게.
    private bool _windowActive = true;

    /// <summary>
    /// Nothing is fetched here. The caller must call LoadAsync with a channel id before any data
    /// appears.
    /// </summary>
    public MyChannelStore(ConsoleClient api, AccountStore account, ILastSeenStore lastSeen,
        TimeSpan? refreshInterval = null, Func<DateTimeOffset>? clock = null)
    {
        _api = api;
        _account = account;
        _lastSeen = lastSeen;
        // A refreshInterval of null means the shared default. A caller can pass a shorter span to
        // drive the loop faster.
        _interval = refreshInterval ?? TimeSpan.FromSeconds(AutoRefresh.IntervalSeconds);
        _clock = clock ?? (() => DateTimeOffset.Now);
        // The dashboard pager uses pages of 5 and the history screen pages of 20. Both share the
        // same client.
        DashboardPager = new HistoryPager(api, 5);
        HistoryPager = new HistoryPager(api, 20);

        // 페이저가 바뀌면 이 스토어도 바뀐 것이다 — 묶어 두지 않으면 창이 갱신되지 않는다.
        DashboardPager.Changed += (_, _) => RaiseChanged();
        // Without these forwarders a page turn would update the pager but no window listening to
        // this store would redraw.
        HistoryPager.Changed += (_, _) => RaiseChanged();
    }

    // ----- 상태 -----

    /// <summary>비우지 않은 식별자가 있으면 그 채널의 데이터가 남아 있다는 뜻이다.</summary>
    public string? AppId { get; private set; }

    /// <summary>
    /// Setting the screen does not restart auto-refresh. A running loop notices the change through
    /// IsStillOn and ends on its next tick, so views that need polling call StartAutoRefresh
    /// themselves.
    /// </summary>
    public ChannelScreen Screen
    {
        get => _screen;
        set
        {
            // Compared with ChannelScreen's own equality. Assigning an equal value raises nothing.
            if (_screen == value) return;
            _screen = value;
            RaiseChanged();
        }
    }

    public bool Loading { get; private set; }
    public string? ErrorMessage { get; private set; }

    /// <summary>
    /// Null until the first successful load and again after ClearData.
    /// </summary>
    public ConsoleAppDetail? Channel { get; private set; }
    /// <summary>
    /// Derived from usage data by MyChannelLogic.WeeklySent relative to the clock. It is 0 after a
    /// clear.
    /// </summary>
    public int WeeklySent { get; private set; }
    /// <summary>
    /// Null when MyChannelLogic.AvgReadRate gives no rate, as well as before loading.
    /// </summary>
    public int? AvgReadRate { get; private set; }
    /// <summary>
    /// The ask that the dashboard highlights, chosen from History and the cached details by
    /// MyChannelLogic.ActiveAsk.
    /// </summary>
    public string? ActiveAskId { get; private set; }

    public IReadOnlyDictionary<string, ConsoleMessageDetail> AskDetails => _askDetails;
    public IReadOnlyDictionary<string, ResponseStats> AskStats => _askStats;

    /// <summary>
    /// Members newer than the stored last-seen time for this channel. It is recomputed whenever
    /// Subscribers is replaced and set to 0 by MarkMembersSeen.
    /// </summary>
    public int NewMemberCount { get; private set; }

    /// <summary>
    /// Drives the dashboard's short list. It is reset on channel switch and refreshed silently with
    /// the dashboard.
    /// </summary>
    public HistoryPager DashboardPager { get; }
    /// <summary>
    /// Drives the history screen. SendAsync resets it and refills it only if that screen is
    /// showing.
    /// </summary>
    public HistoryPager HistoryPager { get; }

    /// <summary>예약 발송을 쓸 수 있는지 — 알 수 없으면 허용한다.</summary>
    public bool CanScheduledSend => _account.Me?.Features?.ScheduledSend ?? true;

    /// <summary>파일 업로드는 Standard부터다. 링크를 붙이는 것은 플랜과 무관하게 된다.</summary>
    public bool CanUploadImage => (_account.Me?.Features?.ImageUpload?.Quota ?? 0) != 0;

    /// <summary>
    /// The single redraw signal. Because most awaits use ConfigureAwait(false), it can be raised
    /// from a thread-pool thread, so UI handlers may need to marshal back.
    /// </summary>
    public event EventHandler? Changed;

    /// <summary>채널이 사라짐 — 화면이 대시보드로 돌아가게 한다.</summary>
    public event EventHandler<string>? ChannelGone;

    /// <summary>채널 설정이 바뀜 — 사이드바가 새로 받지 않아도 채널 이름을 다시 그리게 한다.</summary>
    public event EventHandler? ChannelUpdated;

    /// <summary>알림 메시지 — 화면 하단에 잠시 표시한다.</summary>
    public event EventHandler<string>? Toast;

    /// <summary>
    /// Only forwards the text. This store itself calls it for pager errors, the schedule
    /// confirmation, resend failure and the reminder count.
    /// </summary>
    public void ShowToast(string message)
    {
        Toast?.Invoke(this, message);
    }

    /// <summary>답장이 확인됨 — Responses의 미읽 표시를 지우게 한다.</summary>
    public event EventHandler? AckChanged;

    /// <summary>미응답에게 다시 알리기를 요청 — 보내기 패널을 사람 목록으로 연다.</summary>
    public event EventHandler? RemindRequested;

    /// <summary>
    /// Null or empty means no login. Nearly every operation returns early in that case without
    /// touching the server.
    /// </summary>
    private string? Session => _account.Session;

    // ----- 불러오기 -----

    /// <summary>고른 채널의 대시보드와 멤버를 읽는다.</summary>
    public async Task LoadAsync(string appId, CancellationToken ct = default)
    {
        // 다른 채널로 넘어가면 남은 데이터는 새 채널 것이 아니다.
        if (!string.Equals(AppId, appId, StringComparison.Ordinal))
        {
            // Channel switch: the id is taken first so that any in-flight work for the old channel
            // fails its AppId check and drops its result.
            AppId = appId;
            _screen = ChannelScreen.Dashboard;
            ClearData();
            DashboardPager.Reset();
            // Both pagers are emptied so they do not keep pages from the previous channel.
            HistoryPager.Reset();
        }

        // Without a session the method stops after switching and clearing, so the store shows an
        // empty channel rather than stale data.
        if (string.IsNullOrEmpty(Session)) return;

        Loading = true;
        ErrorMessage = null;
        // Raised before the calls start so the view can show the loading state and clear an old
        // error.
        RaiseChanged();

        // LoadAsync가 들어와서 대시보드(Subscribers)와 보낸 알림(History)을 읽는다.
        try
        {
            // All requests are started before any is awaited, so they run in parallel.
            var channelTask = _api.ApplicationAsync(appId, ct);
            var subscribersTask = _api.AllSubscribersAsync(appId, 500, ct);
            var historyTask = _api.HistoryAsync(appId, null, 20, ct);
            var requestsTask = _api.ReleaseRequestsAsync(appId, ct);
            var usageTask = _api.UsageAsync(appId, ct);
            var outcomesTask = _api.OutcomesAsync(appId, ct);
            // The pager fills itself and returns an error string, which is discarded on this path.
            var dashboardErrorTask = DashboardPager.GoAsync(PagerDirection.First, appId, ct);
            // Waits for every task even if one fails. Each task is then awaited in turn, which
            // rethrows its own exception, so the first failing task in this order decides which
            // catch runs. For example, a 404 from ApplicationAsync reaches the channel-gone
            // branch.
            await WaitAllQuietlyAsync(channelTask, subscribersTask, historyTask, requestsTask, usageTask, outcomesTask, dashboardErrorTask).ConfigureAwait(false);
            // On a stale id the method returns, but the finally block still clears Loading and
            // raises Changed.
            if (!string.Equals(AppId, appId, StringComparison.Ordinal)) return; // 기다리는 사이 다른 채널로 넘어갔다
            Channel = await channelTask.ConfigureAwait(false);
            Subscribers = await subscribersTask.ConfigureAwait(false);
            var firstPage = await historyTask.ConfigureAwait(false);
            History = firstPage.Messages;
            ReleaseRequests = await requestsTask.ConfigureAwait(false);
            // The pager's error string is ignored here. The pager has already updated itself.
            _ = await dashboardErrorTask.ConfigureAwait(false);

            var now = _clock();
            WeeklySent = MyChannelLogic.WeeklySent(await usageTask.ConfigureAwait(false), now);
            AvgReadRate = MyChannelLogic.AvgReadRate(await outcomesTask.ConfigureAwait(false));
            // The last-seen time is read per channel, so each channel keeps its own new-member
            // counter.
            NewMemberCount = MyChannelLogic.NewMemberCount(Subscribers, _lastSeen.Get(appId));
            foreach (var item in History)
            {
                // Only uncached "ask" items trigger a fetch, so after the first load the loop
                // costs no calls unless new asks appear.
                if (item.Kind != "ask" || _askDetails.ContainsKey(item.MessageId)) continue;
                // Details are fetched one at a time. A failed fetch gives null and the item is
                // skipped, and a result is stored only if the channel is still the same.
                if (await MessageOrNullAsync(item.MessageId, ct).ConfigureAwait(false) is { } parent && string.Equals(AppId, appId, StringComparison.Ordinal))
                    _askDetails[item.MessageId] = parent;
            }
            // Rechecked because the loop above awaited once per uncached ask.
            if (!string.Equals(AppId, appId, StringComparison.Ordinal)) return;
            ActiveAskId = MyChannelLogic.ActiveAsk(History, _askDetails, now);
            // Stats are fetched only for the active ask. A null result leaves any earlier entry
            // for that id in place.
            if (ActiveAskId is { } askId && await StatsOrNullAsync(askId, ct).ConfigureAwait(false) is { } askStats && string.Equals(AppId, appId, StringComparison.Ordinal))
                _askStats[askId] = askStats;
            // Polling starts only after a successful load and is bound to the screen and channel
            // current at this moment.
            StartAutoRefresh();
        }
        catch (ApiException e) when (e.StatusCode == 401)
        {
            // An expired session logs the account out instead of showing an error.
            await _account.LogoutAsync(ct).ConfigureAwait(false);
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            // 채널이 사라짐 — 대시보드로 돌리고 사이드바를 새로 받는다.
            // 죽은 채널을 메뉴에 남겨 두면 들어갈 때마다 이 실패를 다시 만난다.
            ClearData();
            // Polling is stopped before ChannelGone fires so the loop does not keep calling a
            // channel that no longer exists.
            StopAutoRefresh();
            // Handlers get the id of the vanished channel, which may differ from AppId if the user
            // has switched since.
            ChannelGone?.Invoke(this, appId);
        }
        catch (ApiException e)
        {
            // The server's message is shown as is for other API failures.
            ErrorMessage = e.Message;
        }
        catch (Exception)
        {
            // Any other failure, such as a transport error, shows the fixed network text.
            ErrorMessage = NetworkError;
        }
        finally
        {
            // Runs on every exit path, including the early stale-id returns, so Loading never
            // stays true.
            Loading = false;
            RaiseChanged();
        }
    }

    /// <summary>비운다 — 로그아웃할 때.</summary>
    public void Clear()
    {
        // Polling stops first so the loop cannot write into the store while it is being cleared.
        StopAutoRefresh();
        // With AppId null, a later LoadAsync for any channel counts as a switch and resets again.
        AppId = null;
        ClearData();
        DashboardPager.Reset();
        HistoryPager.Reset();
        _screen = ChannelScreen.Dashboard;
        Loading = false;
        ErrorMessage = null;
        // A single notification after all fields are reset.
        RaiseChanged();
    }

    /// <summary>멤버 섹션을 본 뒤 호출 — 새 멤버 카운터를 초기화한다.</summary>
    public void MarkMembersSeen()
    {
        // The stamp is stored only when a channel is open. The counter is zeroed either way.
        if (AppId is { } id) _lastSeen.Set(id, _clock());
        NewMemberCount = 0;
        RaiseChanged();
    }

    // ----- 멤버 관리 -----

    /// <summary>일괄 선택 모드 — 끄면 선택을 비운다.</summary>
    public bool Selecting
    {
        get => _selecting;
        set
        {
            // Setting the same value raises nothing.
            if (_selecting == value) return;
            _selecting = value;
            // Turning the mode off drops the selection. Turning it on keeps whatever was already
            // selected.
            if (!value) _selected = new HashSet<string>(StringComparer.Ordinal);
            RaiseChanged();
        }
    }

    /// <summary>멤버 선택 화면과 발송 화면의 수신자 지정이 같은 선택을 쓰도록 둔다.</summary>
    public IReadOnlySet<string> SelectedSubs => _selected;

    /// <summary>
    /// Adds the id if absent and removes it if present. The set is copied first so earlier readers
    /// of SelectedSubs keep their snapshot.
    /// </summary>
    public void ToggleSelected(string subscriptionId)
    {
        var next = new HashSet<string>(_selected, StringComparer.Ordinal);
        // Remove returns false when the id was not in the set; only then is it added.
        if (!next.Remove(subscriptionId)) next.Add(subscriptionId);
        _selected = next;
        RaiseChanged();
    }

    /// <summary>전체 선택 = 지금 보고 있는 목록의 멤버, 그 외 상태는 비운다.</summary>
    public void SelectAll(IEnumerable<string> subscriptionIds)
    {
        // Replaces the whole selection with the given ids, dropping anything selected outside
        // them. Duplicates collapse.
        _selected = new HashSet<string>(subscriptionIds, StringComparer.Ordinal);
        RaiseChanged();
    }

    public void ClearSelection()
    {
        // Clears the selection but leaves Selecting as it is.
        _selected = new HashSet<string>(StringComparer.Ordinal);
        RaiseChanged();
    }

    /// <summary>이 멤버가 릴리즈 신청 중인가 — 행 끝에 Release 배지를 단다.</summary>
    public ReleaseRequest? ReleaseRequestFor(ConsoleSubscriber sub)
    {
        // A member without an ExternalId never carries a release badge.
        if (sub.ExternalId is not { } ext) return null;
        // Returns the first match when several requests share the id.
        return ReleaseRequests.FirstOrDefault(r => string.Equals(r.ExternalId, ext, StringComparison.Ordinal));
    }

    /// <summary>
    /// Patches the fields, then reloads the whole channel so every view sees the saved values.
    /// LoadAsync reports its own failures, so the catch here only sees patch errors.
    /// </summary>
    public async Task SaveMemberFieldsAsync(ConsoleSubscriber sub, string? displayName, string? note, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        try
        {
            await _api.PatchSubscriptionAsync(sub.SubscriptionId, displayName, note, ct).ConfigureAwait(false);
            // Skipped when no channel is open, leaving the patch applied on the server only.
            if (AppId is { } appId) await LoadAsync(appId, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ErrorMessage = Friendly(ex); RaiseChanged();
        }
    }

    /// <summary>
    /// Removes the member on the server, then trims the local list and the selection without a
    /// reload.
    /// </summary>
    public async Task RemoveMemberAsync(ConsoleSubscriber sub, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        try
        {
            await _api.DeleteSubscriptionAsync(sub.SubscriptionId, ct).ConfigureAwait(false);
            // Compared with string equality, which is ordinal, matching the comparer used by the
            // selection set.
            Subscribers = [.. Subscribers.Where(s => s.SubscriptionId != sub.SubscriptionId)];
            // The selection is copied only when it actually contained the removed member.
            if (_selected.Contains(sub.SubscriptionId))
            {
                var next = new HashSet<string>(_selected, StringComparer.Ordinal);
                next.Remove(sub.SubscriptionId);
                _selected = next;
            }
        }
        catch (Exception ex) { ErrorMessage = Friendly(ex); }
        // Raised on both success and failure, so the error message or the shorter list appears.
        RaiseChanged();
    }

    /// <summary>
    /// Approval can change both the member and request lists, so the channel is reloaded instead of
    /// patched locally.
    /// </summary>
    public async Task ApproveReleaseAsync(ReleaseRequest req, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        try
        {
            await _api.ApproveReleaseAsync(req.Id, ct).ConfigureAwait(false);
            if (AppId is { } appId) await LoadAsync(appId, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ErrorMessage = Friendly(ex); RaiseChanged();
        }
    }

    /// <summary>
    /// Dismissal only removes the request locally. The member list is left as is.
    /// </summary>
    public async Task DismissReleaseAsync(ReleaseRequest req, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        try
        {
            await _api.DismissReleaseAsync(req.Id, ct).ConfigureAwait(false);
            // Filtered by request id, so only that one request disappears.
            ReleaseRequests = [.. ReleaseRequests.Where(r => r.Id != req.Id)];
        }
        catch (Exception ex) { ErrorMessage = Friendly(ex); }
        RaiseChanged();
    }

    /// <summary>
    /// Turns the given pager for the current channel. A returned error string becomes a toast
    /// instead of ErrorMessage.
    /// </summary>
    public async Task PagerGoAsync(HistoryPager pager, PagerDirection dir, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return;
        if (await pager.GoAsync(dir, appId, ct).ConfigureAwait(false) is { } error)
            ShowToast(error);
    }

    // ----- 채널 설정 -----
    public async Task<bool> PatchChannelAsync(IReadOnlyDictionary<string, string?> fields, CancellationToken ct = default)
    {
        // Returns false when logged out or no channel is open, without calling the server.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return false;
        try
        {
            // Channel is assigned before the account refresh. If that refresh throws, the new
            // detail stays while the method returns false with an error.
            Channel = await _api.PatchApplicationAsync(appId, fields, ct).ConfigureAwait(false);
            // The account's channel list is refreshed before ChannelUpdated so handlers read the
            // new name from it.
            await _account.RefreshChannelsAsync(ct).ConfigureAwait(false);
            ChannelUpdated?.Invoke(this, EventArgs.Empty);
            RaiseChanged();
            return true;
        }
        catch (Exception ex) { ErrorMessage = Friendly(ex); RaiseChanged(); return false; }
    }

    // ----- Compose -----

    /// <summary>보내기 영역의 시작 대상 — null이면 전체, 아니면 선택 확인으로 넘어온 대상이다.</summary>
    public IReadOnlyList<ConsoleSubscriber>? ComposerPrefill { get; private set; }
    /// <summary>
    /// Raised after Changed in OpenComposer, so a handler already sees the new prefill and draft.
    /// </summary>
    public event EventHandler? ComposerRequested;

    /// <summary>답장 카드의 다시 보내기·결과 공유가 넘긴 초안 — 보내기 영역이 가져간다.</summary>
    public ComposerDraft? ComposerDraft { get; private set; }

    /// <summary>보내기 영역으로 이동 — 초안이 있으면 보내기 영역이 채우고, 대상이 있으면 그 대상으로 시작한다.</summary>
    public void OpenComposer(IReadOnlyList<ConsoleSubscriber>? prefill = null, ComposerDraft? draft = null)
    {
        // Null means broadcast to everyone. See CurrentTarget.
        ComposerPrefill = prefill;
        ComposerDraft = draft;
        // A draft carrying an image becomes a Linked attachment. Otherwise any previous attachment
        // is dropped, so a new compose never inherits an old upload.
        Attachment = draft?.Image is { } image ? AttachmentState.Linked(image) : AttachmentState.Empty;
        RaiseChanged();
        ComposerRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>초안을 가져가면 비운다 — 채널로 돌아왔을 때 양식이 되살아나면 안 된다.</summary>
    public void ClearComposerDraft()
    {
        // Does nothing when there is no draft, which avoids a needless redraw.
        if (ComposerDraft is null) return;
        ComposerDraft = null;
        RaiseChanged();
    }

    /// <summary>
    /// 원문은 가진 화면마다 다르다(목록 행·응답 화면) — 본 적이 있으면 쓰고, 없으면 읽어 온다.
    /// </summary>
    public async Task OpenComposerResendingAsync(string messageId, CancellationToken ct = default)
    {
        // Checked in this order: the ask cache, then the open response's detail if its id matches.
        // A server fetch happens only when both miss.
        ConsoleMessageDetail? message =
            _askDetails.TryGetValue(messageId, out var cached) ? cached :
            ResponseDetail?.Id == messageId ? ResponseDetail : null;
        if (message is null && !string.IsNullOrEmpty(Session))
            message = await MessageOrNullAsync(messageId, ct).ConfigureAwait(false);
        // Returns with a toast and opens no composer when the message cannot be found or fetched.
        if (message is null) { ShowToast("메시지를 불러오지 못했습니다."); return; }
        // No target prefill is passed, so a resend starts as a broadcast unless the user changes
        // it.
        OpenComposer(null, MyChannelLogic.ResendDraft(message, DateTimeOffset.Now));
    }

    /// <summary>응답 화면의 결과 공유 — 보낼 원문과 집계가 실제로 있을 때.</summary>
    public void OpenResultShare()
    {
        // Needs both the detail and the stats of the open response. Otherwise nothing happens.
        if (ResponseDetail is not { } message || ResponseStats is not { } stats) return;
        // The total passed in is MyChannelLogic.Total of the stats' deliveries.
        OpenComposer(null, MyChannelLogic.ResultShareDraft(message, stats, MyChannelLogic.Total(stats.Deliveries)));
    }

    /// <summary>파일 고르기·리사이즈가 끝나기 전 — 준비 중으로 표시한다.</summary>
    public void BeginPreparing()
    {
        // Marks the attachment busy while the caller picks and resizes a file. Either
        // AttachPreparedAsync or FailAttachment must follow to leave this state.
        Attachment = AttachmentState.Preparing;
        RaiseChanged();
    }

    /// <summary>리사이즈까지 끝낸 뒤 부른다.</summary>
    public async Task AttachPreparedAsync(Prepared p, CancellationToken ct = default)
    {
        // The plan check runs first, so a plan without an upload quota gets a failure state
        // explaining that links still work.
        if (!CanUploadImage)
        {
            Attachment = AttachmentState.Failed("파일 업로드는 Standard 요금제부터 사용할 수 있습니다. 이미지 링크는 그대로 붙이실 수 있습니다.");
            RaiseChanged();
            return;
        }
        // With no session or channel, the attachment simply goes back to empty instead of showing
        // an error.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId)
        {
            // 채널을 잃었다 — 붙인 것이 없는 셈이다.
            Attachment = AttachmentState.Empty;
            RaiseChanged();
            return;
        }
        // Shown while the upload runs, with the prepared image available for preview.
        Attachment = AttachmentState.Uploading(p);
        RaiseChanged();
        try
        {
            // The resized JPEG bytes are uploaded to the current channel. The returned URL is what
            // a send later carries.
            var uploaded = await _api.UploadImageAsync(appId, p.Jpeg, ct).ConfigureAwait(false);
            Attachment = AttachmentState.Ready(p, uploaded.Url);
        }
        catch (ApiException e)
        {
            // Server-side failures show the server's message. Any other failure shows the fixed
            // upload text.
            Attachment = AttachmentState.Failed(e.Message);
        }
        catch (Exception)
        {
            Attachment = AttachmentState.Failed("이미지를 올리지 못했습니다.");
        }
        // A single notification for every outcome of the upload.
        RaiseChanged();
    }

    /// <summary>리사이즈·업로드 쪽에서 바로 실패를 알려야 할 때 — Uploading까지 가지 않는 경우다.</summary>
    public void FailAttachment(string message)
    {
        // Goes straight to Failed from any state, including Preparing.
        Attachment = AttachmentState.Failed(message);
        RaiseChanged();
    }

    /// <summary>링크를 붙인다 — 정규화하지 못한 링크는 붙이지 않는다.</summary>
    public bool AttachLink(string raw)
    {
        // Returns false when the link cannot be normalized and leaves the current attachment
        // untouched.
        var link = ImageAttachment.NormalizedLink(raw);
        if (link is null) return false;
        Attachment = AttachmentState.Linked(link);
        RaiseChanged();
        return true;
    }

    /// <summary>
    /// Drops any attachment, including one still uploading. A later completed upload would still
    /// set Ready.
    /// </summary>
    public void ClearAttachment()
    {
        Attachment = AttachmentState.Empty;
        RaiseChanged();
    }

    /// <summary>
    /// Null prefill means broadcast. Any non-null list, even an empty one, becomes a targeted send
    /// to exactly those subscription ids.
    /// </summary>
    public SendTarget CurrentTarget => ComposerPrefill switch
    {
        null => SendTarget.Broadcast,
        var list => SendTarget.Subs(list.Select(s => s.SubscriptionId)),
    };

    /// <summary>
    /// 즉시 보내기. 끝나면 선택과 첨부를 비우고 리스트를 다시 읽는다 — 보낸 항목을 만들려면
    /// 다시 읽는 수밖에 없다.
    /// </summary>
    public async Task<string?> SendAsync(SendDraft draft, CancellationToken ct = default)
    {
        // Returns null on success or a user-facing error string. No exception escapes.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return "로그인이 필요합니다.";
        try
        {
            // The attachment URL is merged into the draft before sending.
            await _api.SendAsync(appId, WithAttachment(draft), ct).ConfigureAwait(false);
            // Fields are reset directly instead of through the setters. The following LoadAsync
            // raises the one redraw.
            _selecting = false;
            _selected = new HashSet<string>(StringComparer.Ordinal);
            Attachment = AttachmentState.Empty;
            // LoadAsync records its own failures in ErrorMessage, so a send that went through
            // still returns null even if the reload fails.
            await LoadAsync(appId, ct).ConfigureAwait(false);
            // Pages held before the send would lack the new message, so the pager is emptied. It
            // is refilled at once only when the history screen is showing.
            HistoryPager.Reset();
            if (Screen.Kind == ChannelScreenKind.History)
                await HistoryPager.GoAsync(PagerDirection.First, appId, ct).ConfigureAwait(false);
            return null;
        }
        catch (Exception ex) { return SendError(ex); }
    }

    /// <summary>예약 보내기. 끝나면 선택과 첨부를 비우고 예약 목록을 다시 읽는다.</summary>
    public async Task<string?> ScheduleAsync(SendDraft draft, DateTimeOffset at, CancellationToken ct = default)
    {
        // Same contract as SendAsync: null on success, error text otherwise.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return "로그인이 필요합니다.";
        try
        {
            await _api.ScheduleAsync(appId, WithAttachment(draft), at, ct).ConfigureAwait(false);
            _selecting = false;
            _selected = new HashSet<string>(StringComparer.Ordinal);
            Attachment = AttachmentState.Empty;
            // Raised before the toast so the cleared selection and attachment are visible together
            // with it.
            RaiseChanged();
            ShowToast(ComposerText.ScheduleToastLine(at));
            // Only the scheduled list is reloaded. A failure there is swallowed and keeps the old
            // list.
            await LoadScheduledAsync(ct).ConfigureAwait(false);
            return null;
        }
        catch (Exception ex) { return SendError(ex); }
    }

    /// <summary>초안에 이미지가 없으면 붙여 둔 첨부의 주소를 싣는다.</summary>
    private SendDraft WithAttachment(SendDraft draft)
    {
        // An image already set in the draft wins over the attached one. For example, a draft with
        // Image "x" keeps "x" even when an upload is Ready.
        if (draft.Image is null && Attachment.ImageUrl is { } url)
            return draft with { Image = url };
        return draft;
    }

    /// <summary>
    /// Two server codes get dedicated explanations. Other API errors pass their message through,
    /// and everything else becomes the network text.
    /// </summary>
    private static string SendError(Exception ex) => ex switch
    {
        ApiException { Code: "quota_exceeded" } => "오늘 보낼 수 있는 알림을 다 썼습니다. 내일 다시 시도해 주세요.",
        ApiException { Code: "plan_expired" } => "무료 체험이 끝나 발송이 막혀 있습니다. 콘솔에서 플랜을 선택해 주세요.",
        ApiException api => api.Message,
        _ => NetworkError,
    };

    /// <summary>예약 목록을 다시 읽는다. 실패해도 보여 주던 목록은 지우지 않는다.</summary>
    public async Task LoadScheduledAsync(CancellationToken ct = default)
    {
        // Silently does nothing without a session or a channel.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return;
        try
        {
            // On any failure the catch below leaves Scheduled as it was, so the view keeps the
            // last known list.
            Scheduled = await _api.ScheduledListAsync(appId, ct).ConfigureAwait(false);
            RaiseChanged();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Returns null on success. On failure the local list is left untouched and the error text is
    /// returned.
    /// </summary>
    public async Task<string?> CancelScheduledAsync(string id, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return "로그인이 필요합니다.";
        try
        {
            await _api.DeleteScheduledAsync(id, ct).ConfigureAwait(false);
            // Removed locally by id instead of reloading the list.
            Scheduled = [.. Scheduled.Where(s => s.Id != id)];
            RaiseChanged();
            return null;
        }
        catch (Exception ex) { return Friendly(ex); }
    }

    // ----- 자동 새로 고침 -----

    /// <summary>지금 화면을 주기적으로 새로 받기 시작한다.</summary>
    public void StartAutoRefresh()
    {
        // Stopping first ensures at most one loop runs at a time.
        StopAutoRefresh();
        var cts = new CancellationTokenSource();
        _loopCts = cts;
        // The loop receives the screen and channel of this moment and ends by itself once either
        // changes.
        _ = RunLoopAsync(Screen, AppId, cts);
    }

    public void StopAutoRefresh()
    {
        // Detached before cancelling, so a concurrent Start sees no old loop to stop.
        var cts = _loopCts;
        _loopCts = null;
        if (cts is null) return;
        // Cancel wakes the pending Task.Delay. The loop then ends through its cancellation catch
        // or its IsCancellationRequested check.
        cts.Cancel();
        cts.Dispose();
    }

    private async Task RunLoopAsync(ChannelScreen startedScreen, string? startedApp,
        CancellationTokenSource cts)
    {
        try
        {
            // The first refresh happens one full interval after start, not immediately.
            while (!cts.IsCancellationRequested)
            {
                await Task.Delay(_interval, cts.Token).ConfigureAwait(false);
                // Leaves the loop when the screen or channel differs from the one it was started
                // for.
                if (cts.IsCancellationRequested || !IsStillOn(startedScreen, startedApp)) return;
                // While the window is inactive the loop keeps ticking but makes no calls.
                if (_windowActive) await RefreshCurrentScreenSilentlyAsync(cts.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception) { }
    }

    /// <summary>
    /// Screen compares with ChannelScreen equality, and the channel id is compared ordinally.
    /// </summary>
    private bool IsStillOn(ChannelScreen screen, string? appId) =>
        Screen == screen && string.Equals(AppId, appId, StringComparison.Ordinal);

    /// <summary>창이 보이는지 표시 — 가려지면 쉬고, 다시 보이는 순간 바로 한 번 새로 받는다.</summary>
    public void SetWindowActive(bool active)
    {
        // Captured before overwriting so the inactive-to-active transition can be detected.
        var wasInactive = !_windowActive;
        _windowActive = active;
        // Refreshes at once only on that transition and only while a loop exists. Repeated
        // activations, or activation with polling stopped, do nothing.
        if (active && wasInactive && _loopCts is not null)
            _ = RefreshOpenScreenAsync();
    }

    /// <summary>
    /// 지금 화면을 되받는다. 자동 새로 고침은 이 주기로 돈다.
    /// 못 받은 항목은 건드리지 않는다 — 보이던 것을 비우지 않기 위해.
    /// </summary>
    public Task RefreshCurrentScreenSilentlyAsync(CancellationToken ct = default) =>
        RefreshScreenSilentlyAsync(RefreshScope.Periodic, ct);

    /// <summary>창이 다시 보이는 순간 부른다.</summary>
    public Task RefreshOpenScreenAsync(CancellationToken ct = default) =>
        RefreshScreenSilentlyAsync(RefreshScope.Focus, ct);

    private async Task RefreshScreenSilentlyAsync(RefreshScope scope, CancellationToken ct)
    {
        // Read once so the whole refresh works on one consistent screen value.
        var screen = Screen;
        // AutoRefresh decides per screen kind whether a periodic tick or a focus event should
        // refresh at all.
        if (!AutoRefresh.ShouldRefresh(screen.Kind, scope)) return;
        switch (screen.Kind)
        {
            case ChannelScreenKind.Dashboard:
                await RefreshDashboardSilentlyAsync(ct).ConfigureAwait(false);
                break;
            // The history screen only refreshes its first page, through the pager.
            case ChannelScreenKind.History:
                if (!string.IsNullOrEmpty(Session) && AppId is { } historyApp)
                    await HistoryPager.RefreshFirstSilentlyAsync(historyApp, ct).ConfigureAwait(false);
                break;
            case ChannelScreenKind.Members:
                await RefreshMembersSilentlyAsync(ct).ConfigureAwait(false);
                break;
            // Response and thread screens refresh only when they carry the ids they need. Any
            // other kind falls through and does nothing.
            case ChannelScreenKind.Response when screen.MessageId is { } responseId:
                await RefreshResponseSilentlyAsync(responseId, ct).ConfigureAwait(false);
                break;
            case ChannelScreenKind.Thread when screen.MessageId is { } threadMessageId && screen.SubscriptionId is { } threadSubId:
                await RefreshThreadSilentlyAsync(threadMessageId, threadSubId, ct).ConfigureAwait(false);
                break;
        }
    }

    /// <summary>
    /// True only while the dashboard of that exact channel is showing. It is checked before,
    /// between and after the awaits below.
    /// </summary>
    private bool IsViewingDashboard(string appId) =>
        Screen.Kind == ChannelScreenKind.Dashboard && string.Equals(AppId, appId, StringComparison.Ordinal);

    private async Task RefreshDashboardSilentlyAsync(CancellationToken ct)
    {
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return;
        if (!IsViewingDashboard(appId)) return;

        // Same calls as LoadAsync minus the pager, which is refreshed separately at the end.
        var channelTask = _api.ApplicationAsync(appId, ct);
        var subscribersTask = _api.AllSubscribersAsync(appId, 500, ct);
        var historyTask = _api.HistoryAsync(appId, null, 20, ct);
        var requestsTask = _api.ReleaseRequestsAsync(appId, ct);
        var usageTask = _api.UsageAsync(appId, ct);
        var outcomesTask = _api.OutcomesAsync(appId, ct);
        await WaitAllQuietlyAsync(channelTask, subscribersTask, historyTask, requestsTask, usageTask, outcomesTask).ConfigureAwait(false);

        // Each failed task yields null, and gone becomes true if any failure is classified as the
        // channel having disappeared.
        var gone = false;
        var channel = Outcome(channelTask, ref gone);
        var subscribers = Outcome(subscribersTask, ref gone);
        var history = Outcome(historyTask, ref gone);
        var requests = Outcome(requestsTask, ref gone);
        var usage = Outcome(usageTask, ref gone);
        var outcomes = Outcome(outcomesTask, ref gone);

        // Checked after the wait. Results for a dashboard the user has left are discarded.
        if (!IsViewingDashboard(appId)) return;
        // A vanished channel is handled like LoadAsync's 404 branch, but here Changed is raised
        // before ChannelGone.
        if (gone)
        {
            ClearData();
            StopAutoRefresh();
            RaiseChanged();
            ChannelGone?.Invoke(this, appId);
            return;
        }

        var changed = false;
        var now = _clock();
        // Each field is replaced only when AutoRefresh says so, and changed tracks whether any
        // redraw is needed.
        if (AutoRefresh.ShouldReplace(Channel, channel)) { Channel = channel; changed = true; }
        if (AutoRefresh.ShouldReplaceList(Subscribers, subscribers))
        {
            Subscribers = subscribers;
            // NewMemberCount follows the new member list against the stored last-seen time.
            NewMemberCount = MyChannelLogic.NewMemberCount(Subscribers, _lastSeen.Get(appId));
            changed = true;
        }
        if (AutoRefresh.ShouldReplaceList(ReleaseRequests, requests)) { ReleaseRequests = requests; changed = true; }
        // A failed usage fetch keeps the current weekly count.
        if (usage is not null)
        {
            var weekly = MyChannelLogic.WeeklySent(usage, now);
            if (weekly != WeeklySent) { WeeklySent = weekly; changed = true; }
        }
        if (outcomes is not null)
        {
            var rate = MyChannelLogic.AvgReadRate(outcomes);
            // The rate is compared before assigning, so an equal value causes no redraw.
            if (rate != AvgReadRate) { AvgReadRate = rate; changed = true; }
        }
        // Asks are looked up only when the history list itself was replaced.
        if (history is not null && AutoRefresh.ShouldReplaceList(History, history.Messages))
        {
            var items = history.Messages;
            History = items;
            changed = true;
            foreach (var item in items)
            {
                // Unlike LoadAsync, items with a ParentMessageId are skipped here, as are asks
                // already cached.
                if (item.Kind != "ask" || item.ParentMessageId is not null || _askDetails.ContainsKey(item.MessageId)) continue;
                if (await MessageOrNullAsync(item.MessageId, ct).ConfigureAwait(false) is { } parent)
                    _askDetails[item.MessageId] = parent;
            }
            // The detail fetches above await, so the view may have changed. Changed is still
            // raised because History was already replaced.
            if (!IsViewingDashboard(appId)) { RaiseChanged(); return; }
            var ask = MyChannelLogic.ActiveAsk(items, _askDetails, now);
            if (ask != ActiveAskId) ActiveAskId = ask;
        }
        // Stats for the active ask are refetched on every tick, even when the history did not
        // change.
        if (ActiveAskId is { } id)
        {
            var stats = await StatsOrNullAsync(id, ct).ConfigureAwait(false);
            // Leaving the dashboard during the stats fetch drops the stats but still reports
            // changes made so far.
            if (!IsViewingDashboard(appId)) { if (changed) RaiseChanged(); return; }
            if (AutoRefresh.ShouldReplace(_askStats.TryGetValue(id, out var old) ? old : null, stats)) { _askStats[id] = stats!; changed = true; }
        }
        // The pager raises its own Changed through the constructor's forwarder, separate from the
        // one below.
        await DashboardPager.RefreshFirstSilentlyAsync(appId, ct).ConfigureAwait(false);
        if (changed) RaiseChanged();
    }

    /// <summary>
    /// True only while the members screen of that exact channel is showing.
    /// </summary>
    private bool IsViewingMembers(string appId) =>
        Screen.Kind == ChannelScreenKind.Members && string.Equals(AppId, appId, StringComparison.Ordinal);

    /// <summary>
    /// Public so the members screen can trigger it directly. It makes only the two member-related
    /// calls.
    /// </summary>
    public async Task RefreshMembersSilentlyAsync(CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return;
        if (!IsViewingMembers(appId)) return;

        var subsTask = _api.AllSubscribersAsync(appId, 500, ct);
        var reqsTask = _api.ReleaseRequestsAsync(appId, ct);
        await WaitAllQuietlyAsync(subsTask, reqsTask).ConfigureAwait(false);

        var gone = false;
        var subscribers = Outcome(subsTask, ref gone);
        var requests = Outcome(reqsTask, ref gone);
        // Results are dropped if the user left the members screen or switched channels during the
        // wait.
        if (!IsViewingMembers(appId)) return;
        if (gone)
        {
            ClearData();
            StopAutoRefresh();
            RaiseChanged();
            ChannelGone?.Invoke(this, appId);
            return;
        }

        var changed = false;
        if (AutoRefresh.ShouldReplaceList(Subscribers, subscribers))
        {
            Subscribers = subscribers;
            NewMemberCount = MyChannelLogic.NewMemberCount(Subscribers, _lastSeen.Get(appId));
            // The selection is pruned to members still present. For example, selected {a,b} and
            // new list {a,c} keep {a}.
            if (_selected.Count > 0)
            {
                var alive = new HashSet<string>(Subscribers.Select(s => s.SubscriptionId), StringComparer.Ordinal);
                var kept = new HashSet<string>(_selected.Where(alive.Contains), StringComparer.Ordinal);
                // The set is replaced only when something was actually removed.
                if (kept.Count != _selected.Count) _selected = kept;
            }
            changed = true;
        }
        if (AutoRefresh.ShouldReplaceList(ReleaseRequests, requests)) { ReleaseRequests = requests; changed = true; }
        if (changed) RaiseChanged();
    }

    // ----- 응답 화면 -----
    public ConsoleMessageDetail? ResponseDetail { get; private set; }
    /// <summary>
    /// Cleared at the start of LoadResponseAsync and set only after both fetches succeed.
    /// </summary>
    public ResponseStats? ResponseStats { get; private set; }
    /// <summary>
    /// Null means no filter. It is kept across refreshes and reset only by ClearData.
    /// </summary>
    public string? RecipientFilter { get; private set; }

    /// <summary>
    /// The screen is set first so the load's IsViewingResponse checks match. The load runs
    /// unawaited, and polling restarts bound to the new screen.
    /// </summary>
    public void OpenResponse(string messageId)
    {
        Screen = ChannelScreen.Response(messageId);
        _ = LoadResponseAsync(messageId);
        StartAutoRefresh();
    }

    /// <summary>
    /// Public so the response view can reload itself. It clears the previous message's data before
    /// fetching.
    /// </summary>
    public async Task LoadResponseAsync(string messageId, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        // Cleared up front so the previous message's numbers never show under the new one.
        ResponseDetail = null;
        ResponseStats = null;
        Recipients = [];
        UnseenRecipients = EmptySet;
        RaiseChanged();
        try
        {
            var detailTask = _api.MessageAsync(messageId, ct);
            var statsTask = _api.ResponseStatsAsync(messageId, ct);
            // Awaiting each task afterwards rethrows the first failure, so a failed detail or
            // stats fetch skips the recipients call.
            await WaitAllQuietlyAsync(detailTask, statsTask).ConfigureAwait(false);
            var detail = await detailTask.ConfigureAwait(false);
            var stats = await statsTask.ConfigureAwait(false);
            // Recipients are fetched only after detail and stats, with the filter current at this
            // point, capped at 500.
            var list = await _api.RecipientsAsync(messageId, RecipientFilter, 500, ct).ConfigureAwait(false);
            // Results are discarded if the user navigated away during the fetches.
            if (!IsViewingResponse(messageId)) return; // 기다리는 사이 떠났다
            ResponseDetail = detail;
            ResponseStats = stats;
            Recipients = list;
            // New unseen replies are merged into the existing set instead of replacing it.
            UnseenRecipients = UnseenReplySnapshot.Merge(UnseenRecipients, list);
            RaiseChanged();
            // Replies are acknowledged only after they were put on screen.
            await AckQuietlyAsync(messageId, ct).ConfigureAwait(false);
        }
        catch (ApiException e) when (e.StatusCode == 401)
        {
            // As in LoadAsync, an expired session logs out.
            await _account.LogoutAsync(ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The error is shown only if the user is still on this response.
            if (IsViewingResponse(messageId)) { ErrorMessage = Friendly(ex); RaiseChanged(); }
        }
    }

    /// <summary>스레드 요약을 읽는다 — 읽지 못하면 비운다.</summary>
    public async Task LoadThreadSummariesAsync(string messageId, CancellationToken ct = default)
    {
        // Without a session the current summaries are kept.
        if (string.IsNullOrEmpty(Session)) return;
        IReadOnlyList<ConsoleThreadSummary> threads;
        try { threads = (await _api.ThreadSummariesAsync(messageId, ct).ConfigureAwait(false)).Threads; }
        catch (Exception) { threads = []; }
        // Summaries apply when either the response view or one of its threads is open, since both
        // use them.
        if (!IsViewingResponse(messageId) && !IsViewingThreadOf(messageId)) return;
        ThreadSummaries = threads;
        RaiseChanged();
    }

    /// <summary>
    /// A null id gives null. Otherwise the first summary for that subscription is returned.
    /// </summary>
    public ConsoleThreadSummary? SummaryFor(string? subscriptionId) =>
        subscriptionId is null ? null : ThreadSummaries.FirstOrDefault(t => t.SubscriptionId == subscriptionId);

    /// <summary>
    /// 필터는 서버가 적용한다. 읽지 못하면 리스트를 비운다.
    /// </summary>
    public async Task ApplyRecipientFilterAsync(string filter, CancellationToken ct = default)
    {
        // The filter is stored even when the response view is not open, so the next
        // LoadResponseAsync uses it.
        RecipientFilter = filter;
        RaiseChanged();
        if (string.IsNullOrEmpty(Session) || Screen is not { Kind: ChannelScreenKind.Response, MessageId: { } id }) return;
        IReadOnlyList<ConsoleRecipient> list;
        try { list = await _api.RecipientsAsync(id, filter, 500, ct).ConfigureAwait(false); }
        catch (Exception) { list = []; }
        // Dropped if the filter changed meanwhile. For example, choosing "a" then "b" discards the
        // "a" list when it arrives last.
        if (!IsViewingResponse(id) || RecipientFilter != filter) return;
        Recipients = list;
        RaiseChanged();
    }

    /// <summary>응답 화면의 요약 한 줄 — 원문과 집계가 모두 있을 때만.</summary>
    public string? ResponseSummaryLine
    {
        // Recomputed on each read from the current detail and stats. It is null until both exist.
        get
        {
            if (ResponseDetail is not { } message || ResponseStats is not { } stats) return null;
            return MyChannelLogic.SummaryLine(message.Title, message.Body, message.Kind, stats, MyChannelLogic.Total(stats.Deliveries));
        }
    }

    /// <summary>내보낼 CSV — 다 받지 못하면 null(반쪽을 내보내지 않는다).</summary>
    public async Task<byte[]?> CsvAsync(string messageId, CancellationToken ct = default)
    {
        // Returns null without a session or on any failure, so the caller never receives partial
        // bytes from this method.
        if (string.IsNullOrEmpty(Session)) return null;
        try { return await _api.RecipientsCsvAsync(messageId, ct).ConfigureAwait(false); }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// Matches only the response screen of the given message id.
    /// </summary>
    private bool IsViewingResponse(string messageId) =>
        Screen is { Kind: ChannelScreenKind.Response } s && s.MessageId == messageId;

    /// <summary>
    /// Matches only the thread of the given message and subscription.
    /// </summary>
    private bool IsViewingThread(string messageId, string subscriptionId) =>
        Screen is { Kind: ChannelScreenKind.Thread } s && s.MessageId == messageId && s.SubscriptionId == subscriptionId;

    /// <summary>같은 메시지의 스레드를 보고 있는지.</summary>
    private bool IsViewingThreadOf(string messageId) =>
        Screen is { Kind: ChannelScreenKind.Thread } s && s.MessageId == messageId;

    /// <summary>
    /// Tells the server the replies were seen. AckChanged fires only when that succeeds, and
    /// failures are ignored.
    /// </summary>
    private async Task AckQuietlyAsync(string messageId, CancellationToken ct)
    {
        try
        {
            await _api.AckResponsesAsync(messageId, ct).ConfigureAwait(false);
            AckChanged?.Invoke(this, EventArgs.Empty); // 미읽 표시를 다시 그리게 한다
        }
        catch (Exception) { }
    }

    private async Task RefreshResponseSilentlyAsync(string messageId, CancellationToken ct)
    {
        // Without a session or off this response view, no call is made.
        if (string.IsNullOrEmpty(Session) || !IsViewingResponse(messageId)) return;
        // The filter is captured so the result can be discarded if it changed during the fetch.
        var filter = RecipientFilter;
        // The OrNull wrappers never throw, so one failed call does not cancel the rest of the
        // refresh.
        var detailTask = MessageOrNullAsync(messageId, ct);
        var statsTask = StatsOrNullAsync(messageId, ct);
        var recipientsTask = RecipientsOrNullAsync(messageId, filter, ct);
        var threadsTask = SummariesOrNullAsync(messageId, ct);
        await WaitAllQuietlyAsync(detailTask, statsTask, recipientsTask, threadsTask).ConfigureAwait(false);
        // Results are dropped if the view or the filter changed while waiting.
        if (!IsViewingResponse(messageId) || RecipientFilter != filter) return;
        var changed = false;
        var detail = await detailTask.ConfigureAwait(false);
        // Null from a failed fetch is passed to ShouldReplace, which decides whether the current
        // detail is kept.
        if (AutoRefresh.ShouldReplace(ResponseDetail, detail)) { ResponseDetail = detail; changed = true; }
        var stats = await statsTask.ConfigureAwait(false);
        if (AutoRefresh.ShouldReplace(ResponseStats, stats)) { ResponseStats = stats; changed = true; }
        var recipients = await recipientsTask.ConfigureAwait(false);
        if (recipients is not null)
        {
            if (AutoRefresh.ShouldReplaceList(Recipients, recipients)) { Recipients = recipients; changed = true; }
            // 새로 붙은 답장 표시는 살린다
            var merged = UnseenReplySnapshot.Merge(UnseenRecipients, recipients);
            // A change is detected by size only. A merge that keeps the count the same is not
            // applied.
            if (merged.Count != UnseenRecipients.Count) { UnseenRecipients = merged; changed = true; }
        }
        var threads = await threadsTask.ConfigureAwait(false);
        // Thread summaries are refreshed here too, so reply badges stay current without reopening.
        if (threads is not null && AutoRefresh.ShouldReplaceList(ThreadSummaries, threads)) { ThreadSummaries = threads; changed = true; }
        if (changed) RaiseChanged();
        // Replies on screen are acknowledged after every refresh, even when nothing changed.
        await AckQuietlyAsync(messageId, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Null on any failure, which the refresh treats as keeping the current list.
    /// </summary>
    private async Task<IReadOnlyList<ConsoleRecipient>?> RecipientsOrNullAsync(string id, string? filter, CancellationToken ct)
    {
        try { return await _api.RecipientsAsync(id, filter, 500, ct).ConfigureAwait(false); }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// Null on failure, unlike LoadThreadSummariesAsync, which empties the list.
    /// </summary>
    private async Task<IReadOnlyList<ConsoleThreadSummary>?> SummariesOrNullAsync(string id, CancellationToken ct)
    {
        try { return (await _api.ThreadSummariesAsync(id, ct).ConfigureAwait(false)).Threads; }
        catch (Exception) { return null; }
    }

    // ----- 스레드 창 -----
    public bool ThreadLoading { get; private set; }
    /// <summary>
    /// Set only when the load fails while the same thread is still open.
    /// </summary>
    public bool ThreadLoadFailed { get; private set; }

    /// <summary>
    /// Opening a thread clears its unseen mark locally before the server acknowledges it.
    /// </summary>
    public void OpenThread(string messageId, string subscriptionId)
    {
        Screen = ChannelScreen.Thread(messageId, subscriptionId);
        // The set is copied before removing, because the same instance may be the shared EmptySet
        // or one a reader is holding.
        if (UnseenRecipients.Contains(subscriptionId))
        {
            var next = new HashSet<string>(UnseenRecipients, StringComparer.Ordinal);
            next.Remove(subscriptionId);
            UnseenRecipients = next;
        }
        // Loading runs unawaited. Polling then restarts bound to this thread screen.
        _ = LoadThreadAsync(messageId, subscriptionId);
        StartAutoRefresh();
    }

    public async Task LoadThreadAsync(string messageId, string subscriptionId, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session)) return;
        // Turns are emptied and the loading flag set before fetching, so the view shows a spinner
        // instead of the previous thread.
        ThreadLoading = true;
        ThreadLoadFailed = false;
        ThreadTurns = [];
        RaiseChanged();
        try
        {
            var page = await _api.ThreadAsync(messageId, subscriptionId, ct).ConfigureAwait(false);
            // Returns if the user moved on. The finally block still clears ThreadLoading.
            if (!IsViewingThread(messageId, subscriptionId)) return;
            ThreadTurns = page.Turns;
            // ThreadCanContinue changes only on success, so after a failure it keeps its previous
            // value.
            ThreadCanContinue = page.CanContinue;
            RaiseChanged();
            // The thread is marked seen only after its turns were displayed.
            await MarkSeenQuietlyAsync(messageId, subscriptionId, ct).ConfigureAwait(false);
        }
        catch (ApiException e) when (e.StatusCode == 401)
        {
            // As in the other loads, a 401 logs out.
            await _account.LogoutAsync(ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            if (IsViewingThread(messageId, subscriptionId)) ThreadLoadFailed = true;
        }
        finally
        {
            // Runs on every path, including the early return, so the loading flag never sticks.
            ThreadLoading = false;
            RaiseChanged();
        }
    }

    /// <summary>스레드를 본 것으로 표시한다 — 실패해도 조용히 넘긴다.</summary>
    private async Task MarkSeenQuietlyAsync(string messageId, string subscriptionId, CancellationToken ct)
    {
        // AckChanged fires only when marking succeeds. Failures are swallowed so they never
        // disturb the thread view.
        try
        {
            // Tells the server this thread's replies have been seen.
            await _api.MarkThreadSeenAsync(messageId, subscriptionId, ct).ConfigureAwait(false);
            AckChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception) { }
    }

    private async Task RefreshThreadSilentlyAsync(string messageId, string subscriptionId, CancellationToken ct)
    {
        // No call is made unless this exact thread is open.
        if (string.IsNullOrEmpty(Session) || !IsViewingThread(messageId, subscriptionId)) return;
        ConsoleThreadPage page;
        // Any failure leaves the thread unchanged.
        try { page = await _api.ThreadAsync(messageId, subscriptionId, ct).ConfigureAwait(false); }
        catch (Exception) { return; }
        // Rechecked after the fetch. Results for a thread the user left are dropped.
        if (!IsViewingThread(messageId, subscriptionId)) return;

        var changed = false;
        // The continue flag is tracked separately, so a change there alone still causes a redraw.
        if (ThreadCanContinue != page.CanContinue) { ThreadCanContinue = page.CanContinue; changed = true; }
        // ThreadRefresh decides whether the fetched turns differ enough to replace the shown ones.
        if (ThreadRefresh.ShouldReplace(ThreadTurns, page.Turns))
        {
            ThreadTurns = page.Turns;
            RaiseChanged();
            // Marks seen only when new turns were shown. An unchanged refresh makes no seen call.
            await MarkSeenQuietlyAsync(messageId, subscriptionId, ct).ConfigureAwait(false); // 보이는 답을 처리한 것
            return;
        }
        if (changed) RaiseChanged();
    }

    /// <summary>스레드에서 후속 메시지를 보낸다 — 보내기 전에 먼저 검사한다.</summary>
    public async Task<string?> SendFollowUpAsync(string kind, string body, IReadOnlyList<string>? choices, CancellationToken ct = default)
    {
        // Returns the login text also when the thread screen is not open, because the thread's ids
        // come from the screen.
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId ||
            Screen is not { Kind: ChannelScreenKind.Thread, MessageId: { } messageId, SubscriptionId: { } subId })
            return "로그인이 필요합니다.";
        // Validated as a follow-up before any server call. A problem string is returned as is.
        var problem = ComposerValidation.Validate(kind, body, choices, null, followUp: true, _clock());
        if (problem is not null) return problem;
        try
        {
            // Addressed only to the thread's subscriber, with the thread's message id passed as
            // the last argument.
            var draft = new SendDraft(SendTarget.Subs([subId]), kind, null, body, choices, null, null, messageId);
            await _api.SendAsync(appId, draft, ct).ConfigureAwait(false);
            // The thread is reloaded first, then the summaries, so both show the new turn.
            await LoadThreadAsync(messageId, subId, ct).ConfigureAwait(false);
            await LoadThreadSummariesAsync(messageId, ct).ConfigureAwait(false);
            return null;
        }
        catch (ApiException e) when (e.Code == "plan_required")
        {
            // A plan that lacks the feature gets an explanation of what it still allows.
            return "답을 받는 후속 질문은 Standard 플랜 기능입니다. 답장 없는 안내는 보낼 수 있습니다.";
        }
        catch (Exception ex) { return SendError(ex); }
    }

    // ---- 스레드 창의 이전/다음 -- 기준은 지금 온 목록의 순서다

    /// <summary>서버 정렬 그대로의 순서 -- 여기서 다시 정렬하지 않는다.</summary>
    public IReadOnlyList<string> MineSubscriptionIds =>
        ThreadSummaries.Where(t => t.State == "mine").Select(t => t.SubscriptionId).ToList();

    /// <summary>
    /// Moves to the previous or next thread among the "mine" summaries in server order, wrapping at
    /// both ends.
    /// </summary>
    public void MoveMine(int delta)
    {
        if (Screen is not { Kind: ChannelScreenKind.Thread, MessageId: { } messageId, SubscriptionId: { } current }) return;
        var mine = MineSubscriptionIds;
        // Does nothing with no "mine" threads.
        if (mine.Count == 0) return;
        // For example, with mine = [a,b,c] and current c, delta +1 gives (2+1+3)%3 = 0, which is
        // a. If current is not in the list it counts as index 0, so delta -1 gives (0-1+3)%3 = 2,
        // which is c.
        var index = (Math.Max(0, IndexOf(mine, current)) + delta + mine.Count) % mine.Count;
        OpenThread(messageId, mine[index]);
    }

    /// <summary>
    /// A linear scan with ordinal equality. It returns -1 when the value is missing.
    /// </summary>
    private static int IndexOf(IReadOnlyList<string> list, string value)
    {
        for (var i = 0; i < list.Count; i++) if (list[i] == value) return i;
        return -1;
    }

    // ----- 미응답에게 다시 알리기 -----

    public string? RemindMessageId { get; private set; }
    /// <summary>
    /// Taken from the ask cache or the open response when possible. Otherwise it is filled by
    /// LoadRemindAsync.
    /// </summary>
    public ConsoleMessageDetail? RemindDetail { get; private set; }
    public bool RemindLoading { get; private set; }
    public bool RemindLoadFailed { get; private set; }

    /// <summary>
    /// Opens the reminder panel for a message and loads its non-responders.
    /// </summary>
    public void OpenRemind(string messageId)
    {
        RemindMessageId = messageId;
        // The ask cache is checked first, then the open response's detail when its id matches.
        RemindDetail = _askDetails.TryGetValue(messageId, out var seen) ? seen
            : ResponseDetail?.Id == messageId ? ResponseDetail : null;
        // Targets start empty, so a send before loading finishes reaches nobody from an old list.
        RemindTargets = [];
        RemindLoading = true;
        RemindLoadFailed = false;
        RaiseChanged();
        // Raised before the targets load, so the panel opens in the loading state.
        RemindRequested?.Invoke(this, EventArgs.Empty);
        // Loaded unawaited. RemindMessageId tells a late result whether it still applies.
        _ = LoadRemindAsync(messageId);
    }

    private async Task LoadRemindAsync(string messageId, CancellationToken ct = default)
    {
        // Without a session, loading ends at once and the targets stay empty.
        if (string.IsNullOrEmpty(Session)) { RemindLoading = false; RaiseChanged(); return; }
        try
        {
            if (RemindDetail is null)
            {
                // 원문을 아직 못 봤으면 읽어 온다.
                var root = await MessageOrNullAsync(messageId, ct).ConfigureAwait(false);
                // A newer OpenRemind, or ClearData nulling the id, makes this result stale.
                if (RemindMessageId != messageId) return; // 끝나기 전에 창을 닫음
                // This return is inside the try block, so the finally below still clears the
                // loading flag.
                if (root is null) { RemindLoadFailed = true; return; }
                RemindDetail = root;
            }
            // Recipients fetched with the filter value "none", capped at 500.
            // MyChannelLogic.PendingSubIds turns them into ids.
            var pending = await _api.RecipientsAsync(messageId, "none", 500, ct).ConfigureAwait(false);
            if (RemindMessageId != messageId) return;
            // Set only if the same reminder is still open.
            RemindTargets = MyChannelLogic.PendingSubIds(pending);
        }
        catch (Exception) { if (RemindMessageId == messageId) RemindLoadFailed = true; }
        finally { if (RemindMessageId == messageId) { RemindLoading = false; RaiseChanged(); } }
    }

    /// <summary>
    /// Sends a notify-kind message to the captured non-responders. It returns null on success or an
    /// error string.
    /// </summary>
    public async Task<string?> SendRemindAsync(string title, string body, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(Session) || AppId is not { } appId) return "로그인이 필요합니다.";
        // 본문만 검사 -- 제목 입력칸이 따로 있다.
        var problem = ComposerValidation.Validate("notify", body, null, null, followUp: false, _clock());
        // Validation problems are returned before any server call.
        if (problem is not null) return problem;

        // 보내기 전에 받아 둔 대상을 그대로 쓴다 -- 실패해도 창을 닫지 않는다.
        var targets = RemindTargets;              // 보내기 전에 붙잡는다
        // The count for the toast is taken from the same list that is sent.
        var count = targets.Count;
        try
        {
            // An empty title is sent as null instead of an empty string.
            var draft = new SendDraft(
                SendTarget.Subs(targets), "notify",
                string.IsNullOrEmpty(title) ? null : title,
                body, null, null, null, null);
            await _api.SendAsync(appId, draft, ct).ConfigureAwait(false);
            // The toast reports how many ids were targeted, not how many received it.
            ShowToast($"미응답 {count}명에게 다시 알렸습니다");
            return null;
        }
        catch (Exception ex) { return SendError(ex); }
    }

    // 운영자 카운트가 바뀌면 화면을 다시 그리게 한다.
    public void NotifyOperatorCountsChanged() => RaiseChanged();

    /// <summary>
    /// Resets everything derived from a channel, but not AppId, the screen, Loading, ErrorMessage,
    /// the pagers or the polling loop. Callers handle those.
    /// </summary>
    private void ClearData()
    {
        Channel = null;
        Subscribers = [];
        History = [];
        ReleaseRequests = [];
        WeeklySent = 0;
        AvgReadRate = null;
        ActiveAskId = null;
        _askDetails.Clear();
        _askStats.Clear();
        NewMemberCount = 0;
        _selecting = false;
        _selected = new HashSet<string>(StringComparer.Ordinal);
        ComposerPrefill = null;
        ComposerDraft = null;
        Attachment = AttachmentState.Empty;
        Scheduled = [];
        ResponseDetail = null;
        ResponseStats = null;
        Recipients = [];
        RecipientFilter = null;
        UnseenRecipients = EmptySet;
        ThreadSummaries = [];
        ThreadTurns = [];
        ThreadCanContinue = true;
        ThreadLoading = false;
        ThreadLoadFailed = false;
        RemindMessageId = null;
        RemindDetail = null;
        RemindTargets = [];
        RemindLoading = false;
        RemindLoadFailed = false;
    }

    /// <summary>모두 받을 때까지 기다린다 — 하나가 실패해도 나머지를 기다린다.</summary>
    private static async Task WaitAllQuietlyAsync(params Task[] tasks)
    {
        // Failures are swallowed here only to let all tasks finish. Each task's own exception is
        // observed later when it is awaited or passed to Outcome.
        try { await Task.WhenAll(tasks).ConfigureAwait(false); } catch (Exception) { }
    }

    /// <summary>
    /// 결과 하나를 받는다 — 채널이 사라졌으면 gone에 표시한다.
    /// </summary>
    private static T? Outcome<T>(Task<T> task, ref bool gone) where T : class
    {
        // A completed task gives its result. A faulted or cancelled task gives null.
        if (task.IsCompletedSuccessfully) return task.Result;
        // Only an ApiException whose status AutoRefresh classifies as channel-gone sets the flag.
        // A cancelled task has no exception and never sets it.
        if (task.Exception?.InnerException is ApiException { StatusCode: var code } && AutoRefresh.Classify(code) == SilentFailure.ChannelGone)
            gone = true;
        return null;
    }

    private async Task<ConsoleMessageDetail?> MessageOrNullAsync(string id, CancellationToken ct)
    {
        // Null on any failure, so callers treat a missing detail as "skip".
        try { return await _api.MessageAsync(id, ct).ConfigureAwait(false); }
        catch (Exception) { return null; }
    }

    private async Task<ResponseStats?> StatsOrNullAsync(string id, CancellationToken ct)
    {
        // Null on any failure. The dashboard then keeps its existing stats.
        try { return await _api.ResponseStatsAsync(id, ct).ConfigureAwait(false); }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// The server's message for API errors, otherwise the fixed network text.
    /// </summary>
    private static string Friendly(Exception ex) =>
        ex is ApiException api ? api.Message : NetworkError;

    /// <summary>
    /// Raised synchronously to all handlers on the current thread.
    /// </summary>
    private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// One instance shared by initial state and resets. It is never mutated, since OpenThread
    /// copies before removing an entry.
    /// </summary>
    private static readonly IReadOnlySet<string> EmptySet = new HashSet<string>(StringComparer.Ordinal);
}
