using System.Text.Json;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Sync;

// 토큰 단위 이벤트 배달을 로컬 캐시에 반영한다(CLIENT_SIDE.md §8).
// 인박스 모델이라 이벤트 재생은 없다 — 부팅 동기화와 변경 피드만 있다.
//  · 진행 중인 sync는 겹치지 않는다(개시 가드).
public sealed class SyncEngine
{
    private const int PageLimit = 100;
    private const int BackfillLimit = 2000;
    private const int ReconcileIntervalSeconds = 3600;

    private readonly ApiClient _api;
    private readonly LocalStore _store;
    private readonly ITokenStore _tokens;
    private readonly Func<DateTimeOffset> _clock;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private DateTimeOffset? _lastReconcile;
    private int _retentionDays;

    // 호스트가 사용자에게 보여주는 실패 알림(fail-soft). 붙지 않은 구독자는 아무 일도
    // 하지 않는다 — 구독자의 예외는 엔진을 탈출하지 않는다.
    public event EventHandler<SyncFault>? Faulted;

    public SyncEngine(ApiClient api, LocalStore store, ITokenStore tokens,
        Func<DateTimeOffset>? clock = null)
    {
        _api = api;
        _store = store;
        _tokens = tokens;
        _clock = clock ?? (() => DateTimeOffset.UtcNow);
    }

    public async Task<IReadOnlyList<LocalMessage>> SyncAsync(CancellationToken ct = default)
    {
        if (!await _gate.WaitAsync(0, ct).ConfigureAwait(false))
            return Array.Empty<LocalMessage>();   // 이미 돌고 있으면 겹치지 않는다
        try
        {
            await _api.EnsureRegisteredAsync(ct).ConfigureAwait(false);
            CheckIdentity();
            await PushAsync(ct).ConfigureAwait(false);
            var fresh = await PullAsync(ct).ConfigureAwait(false);
            await MaybeReconcileAsync(ct).ConfigureAwait(false);
            return fresh;
        }
        finally { _gate.Release(); }
    }

    // 캐시가 현재 토큰의 것이 아니면 실소유자가 누구인지 증명할 수 없으므로 통째로 비운다.
    private void CheckIdentity()
    {
        var token = _tokens.DeviceToken;
        if (string.IsNullOrEmpty(token)) return;          // 첫 런치: 등록이 곧 확인
        var (owner, cursor) = _store.SyncMeta();
        if (owner is null)
        {
            _store.SetSyncMeta(token, cursor, _clock());  // 마이그레이션: 기존 캐시는 현재 토큰 것으로 본다
            return;
        }
        if (!string.Equals(owner, token, StringComparison.Ordinal))
        {
            _store.WipeAll();                             // 다른 기기의 데이터를 들고 오지 않는다
            _store.SetSyncMeta(token, null, _clock());
        }
    }

    // 로컬 변경을 한 번에 하나씩 푸시한다(순서 보장). 거절(400·404)은 서버의 판단이 캐시보다
    // 우선하고, 그 밖의 오류는 행에 남아 다음 주기에 되풀이된다.
    public async Task PushAsync(CancellationToken ct = default)
    {
        foreach (var op in _store.PendingOps(PageLimit))
        {
            try
            {
                await ReplayAsync(op, ct).ConfigureAwait(false);
                _store.RemoveOp(op.Id);
            }
            catch (ApiException ex) when (ex.StatusCode is 400 or 404)
            {
                // 거절 — 서버가 이길 권한을 쥔다. 404로 사라진 구독은 캐시에서도 내려보낸다.
                if (op.Type == OutboxType.Unsubscribe &&
                    op.Payload.TryGetValue("id", out var subId))
                    _store.ForgetSubscription(subId);
                _store.RemoveOp(op.Id);
            }
            catch (Exception ex)
            {
                _store.RecordOpFailure(op.Id, ex.Message);   // 일시 장애 — 다음 주기에 되풀이
            }
        }
    }

    private async Task ReplayAsync(OutboxOp op, CancellationToken ct)
    {
        switch (op.Type)
        {
            case OutboxType.MarkAppRead:
                await _api.MarkAppReadAsync(op.Payload["application_id"], ct).ConfigureAwait(false);
                break;
            case OutboxType.DeleteMessage:
                await _api.DeleteInboxItemAsync(op.Payload["message_id"], ct).ConfigureAwait(false);
                break;
            case OutboxType.DeleteMessages:
            {
                var ids = JsonSerializer.Deserialize<List<string>>(op.Payload["message_ids"])
                          ?? new List<string>();
                foreach (var id in ids)
                    await _api.DeleteInboxItemAsync(id, ct).ConfigureAwait(false);
                break;
            }
            case OutboxType.DeleteApp:
                await _api.MarkAppReadAsync(op.Payload["application_id"], ct).ConfigureAwait(false);
                break;
            case OutboxType.Unsubscribe:
            {
                var subId = op.Payload["id"];
                await _api.UnsubscribeAsync(subId, ct).ConfigureAwait(false);
                _store.ForgetSubscription(subId);
                break;
            }
        }
    }

    // 받기: 캐시에 커서가 없으면 backfill, 그 뒤에는 커서의 변경분을 드레인한다.
    private async Task<IReadOnlyList<LocalMessage>> PullAsync(CancellationToken ct)
    {
        var (_, cursor) = _store.SyncMeta();
        var fresh = string.IsNullOrEmpty(cursor)
            ? await BackfillNewestAsync(ct).ConfigureAwait(false)
            : await DrainDeltaAsync(cursor, ct).ConfigureAwait(false);

        await RefreshSubscriptionsAsync(ct).ConfigureAwait(false);
        return fresh;
    }

    // 변경 피드: 커서로 페이지를 받아 삼키고, 매 페이지마다 커서를 체크포인트로 기록한다.
    // 예산(BackfillLimit)을 넘기면 새 스냅샷 backfill로 잇는다.
    private async Task<IReadOnlyList<LocalMessage>> DrainDeltaAsync(string cursor, CancellationToken ct)
    {
        var fresh = new List<LocalMessage>();
        var drained = 0;
        for (;;)
        {
            var page = await _api.GetInboxAsync(
                syncCursor: cursor, previewLimit: PageLimit, ct: ct).ConfigureAwait(false);
            _retentionDays = page.RetentionDays;
            fresh.AddRange(Ingest(page.Messages));
            drained += page.Messages.Count;
            if (string.IsNullOrEmpty(page.SyncCursor))
                break;   // 빈 페이지: 현재 닫힘까지 드레인 완료
            cursor = page.SyncCursor;
            _store.SetSyncMeta(_tokens.DeviceToken, cursor, _clock());

            if (page.Messages.Count < PageLimit)
                break;   // 불완전한(마지막) 페이지: 추가 왕복 없이 멈춘다
            if (drained < BackfillLimit)
                continue;   // 가득 찬 페이지: 다음 조각도 삼킨다
            // 예산 소진: 현재 커서를 재개점으로 두고 새 스냅샷 backfill로 잇는다.
            fresh.AddRange(await BackfillNewestAsync(ct).ConfigureAwait(false));
            break;
        }
        return fresh;
    }

    // 공백 진입: 최신순으로 예산만큼 backfill하고, 첫 페이지의 커서를 재개점으로 삼는다.
    private async Task<IReadOnlyList<LocalMessage>> BackfillNewestAsync(CancellationToken ct)
    {
        var fresh = new List<LocalMessage>();
        string? pageCursor = null;
        string? watermark = null;
        var loaded = 0;
        while (loaded < BackfillLimit)
        {
            var page = await _api.GetInboxAsync(
                cursor: pageCursor, previewLimit: PageLimit, ct: ct).ConfigureAwait(false);
            _retentionDays = page.RetentionDays;
            watermark ??= page.SyncCursor;   // 첫 페이지의 프론티어 = 재개점
            fresh.AddRange(Ingest(page.Messages));
            loaded += page.Messages.Count;
            if (string.IsNullOrEmpty(page.NextCursor) || page.Messages.Count == 0)
                break;
            pageCursor = page.NextCursor;
        }
        // 재개점은 적재가 끝난 뒤에만 커밋한다.
        if (!string.IsNullOrEmpty(watermark))
            _store.SetSyncMeta(_tokens.DeviceToken, watermark, _clock());
        return fresh;
    }

    private async Task RefreshSubscriptionsAsync(CancellationToken ct)
    {
        // 구독 목록은 스냅샷이므로 통째로 새로 쓴다.
        var subs = await _api.ListSubscriptionsAsync(ct).ConfigureAwait(false);
        _store.ReplaceSubscriptions(subs.Subscriptions.Select(s => new LocalSubscription
        {
            SubscriptionId = s.SubscriptionId,
            AppId = s.ApplicationId,
            AppName = s.ApplicationName,
            AppIcon = s.ApplicationIcon,
            AppDescription = s.ApplicationDescription,
            SubscribeCode = s.SubscribeCode,
            ExternalBound = s.ExternalBound,
            ExternalId = s.ExternalId,
            ExternalIdMode = s.ExternalIdMode,
            CreatedAt = s.CreatedAt,
            EndedReason = s.EndedReason,
            EndedAt = s.EndedAt,
        }));
    }

    // 서버 항목을 로컬 행으로 저장한다(existing-id 선조회). 새로 들어온 것만 돌려준다 —
    // 이미 본 메시지의 변경분도 저장소에는 반영된다.
    private IReadOnlyList<LocalMessage> Ingest(IReadOnlyList<InboxItem> items)
    {
        if (items.Count == 0) return Array.Empty<LocalMessage>();
        var known = _store.ExistingMessageIds(items.Select(i => i.MessageId));
        var rows = items.Select(Map).ToList();
        _store.UpsertMessages(rows);
        return rows.Where(m => !known.Contains(m.MessageId)).ToList();
    }

    private static LocalMessage Map(InboxItem i) => new()
    {
        MessageId = i.MessageId,
        AppId = i.Application.Id,
        AppName = i.Application.Name,
        AppIcon = i.Application.Icon,
        Kind = i.Kind,
        Title = i.Title,
        Body = i.Body,
        Url = i.Url,
        Image = i.Image,
        Icon = i.Icon,
        Priority = i.Priority,
        Choices = i.Choices,
        ReplyState = i.ReplyState,
        ExpiresAt = i.ExpiresAt,
        CreatedAt = i.CreatedAt,
        ReadAt = i.ReadAt,
        MyReply = i.MyReply,
        ThreadId = i.ThreadId,
        ReplySeenAt = i.ReplySeenAt,
        ImageExpiresAt = i.ImageExpiresAt,
    };

    // 한 시간마다 전체 대조로 서버에서 제거된 메시지를 회수한다.
    // 첫 틱은 시각을 기록하고 넘어간다.
    private async Task MaybeReconcileAsync(CancellationToken ct)
    {
        var now = _clock();
        if (_lastReconcile is not { } last) { _lastReconcile = now; return; }
        if ((now - last).TotalSeconds < ReconcileIntervalSeconds) return;
        _lastReconcile = now;
        await FullReconcileAsync(ct).ConfigureAwait(false);
    }

    // 보존 구간의 캐시가 서버 응답에 존재하는지 확인해, 빠진 것(서버에서는 제거됨)을 지운다
    // (CLIENT_SIDE.md §8: reconcile). 응답이 보존 경계까지 온전할 때만 지운다 — 잘린
    // 응답으로는 존재를 증명 못 한다. 실패는 이벤트로 보고한다.
    public async Task FullReconcileAsync(CancellationToken ct = default)
    {
        if (_retentionDays <= 0) return;
        var horizon = _clock().AddDays(-_retentionDays);
        var serverIds = new HashSet<string>(StringComparer.Ordinal);
        string? cursor = null;
        var complete = false;
        try
        {
            for (;;)
            {
                var page = await _api.GetInboxAsync(
                    cursor: cursor, previewLimit: PageLimit, ct: ct).ConfigureAwait(false);
                _retentionDays = page.RetentionDays;
                Ingest(page.Messages);
                foreach (var item in page.Messages) serverIds.Add(item.MessageId);
                if (page.Messages.Count > 0 &&
                    page.Messages[page.Messages.Count - 1].CreatedAt < horizon)
                { complete = true; break; }   // 보존 경계를 지났다 = 구간이 온전
                if (string.IsNullOrEmpty(page.NextCursor)) { complete = true; break; }   // 정상 tail = 온전
                cursor = page.NextCursor;
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { return; }
        catch (Exception ex)
        {
            FaultReporting.Raise(Faulted, this, nameof(MaybeReconcileAsync), ex);
            return;
        }
        if (complete) _store.ReconcileRemove(serverIds, horizon);
    }

    // 한 채널의 최신 메시지를 다시 받아 캐시에 반영한다. 실패는 이벤트로 보고한다.
    public async Task RefreshAppAsync(string appId, CancellationToken ct = default)
    {
        try
        {
            var page = await _api.GetInboxAsync(null, null, appId, null, 50, ct).ConfigureAwait(false);
            Ingest(page.Messages);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception ex)
        {
            FaultReporting.Raise(Faulted, this, nameof(RefreshAppAsync), ex);
        }
    }
}

public sealed record SyncFault(string Operation, Exception Error);

internal static class FaultReporting
{
    // 구독자의 예외는 삼킨다 — 보고가 엔진을 멈추지 않는다.
    public static void Raise(EventHandler<SyncFault>? handler, object sender, string operation, Exception error)
    {
        try
        {
            handler?.Invoke(sender, new SyncFault(operation, error));
        }
        catch
        {
        }
    }
}
