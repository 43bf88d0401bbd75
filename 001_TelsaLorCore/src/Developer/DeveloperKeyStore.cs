/*
 * Keeps the API key for the channel picked on the developer screen, together with its load state
 * and a notice line. Changing the selection, DropKey and Reset all clear the key through ClearKey,
 * which bumps a generation counter so that a reveal request still in flight throws away its
 * response when it returns. EnsureKeyAsync is the only code that fetches a key: it resolves
 * ValidChannelId, marks the state Loading, awaits the reveal call and turns each outcome into a
 * state, a notice or a LoginRequired event. Public mutators finish by raising Changed so the
 * screen can redraw.
 */
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.Core.Developer;

/// <summary>
/// 개발자 화면이 다루는 API 키 — 보이기 요청도, 요청 인자도, 화면에 그리는 조각도 이 타입
/// 하나가 소유한다.
/// </summary>
public sealed class DeveloperKeyStore
{
    private readonly ConsoleClient _api;
    private readonly AccountStore _account;
    private string? _selected;
    private string? _key;
    /// <summary>종류가 바뀌면 앞 요청은 응답이 와도 버린다.</summary>
    private int _generation;

    /// <summary>보이기 요청을 보내기 직전에 확인한다 — 다른 화면에서 요청이 나가는 일을 막는다.</summary>
    public Func<bool> IsViewing { get; set; } = () => true;

    public event EventHandler? Changed;
    public event EventHandler? LoginRequired;

    public DeveloperKeyStore(ConsoleClient api, AccountStore account)
    {
        _api = api;
        _account = account;
    }

    public DevKeyState State { get; private set; } = DevKeyState.NotLoaded;
    public string? Notice { get; private set; }
    public bool NoticeIsPlan { get; private set; }

    public string? SelectedChannelId
    {
        get => _selected;
        set
        {
            // Setting the same channel again returns early, so a loaded key survives and no event
            // fires.
            if (_selected == value) return;
            _selected = value;
            ClearKey();
            Notice = null;
            NoticeIsPlan = false;
            RaiseChanged();
        }
    }

    /// <summary>지금 선택이 목록에 있으면 그 값, 아니면(로그아웃 · 첫 목록 전) 목록 첫 번째 — 목록 바깥은 도는 값으로 삼지 않는다.</summary>
    public string? ValidChannelId
    {
        get
        {
            if (!_account.LoggedIn) return null;
            var channels = _account.Channels;
            // A selection that is no longer in the list falls back to the first channel: with
            // selection "b" and channels ["a"], the result is "a".
            if (_selected is not null && channels.Any(c => c.Id == _selected)) return _selected;
            return channels.Count > 0 ? channels[0].Id : null;
        }
    }

    /// <summary>키가 없으면 고정된 표본, 있으면 원값 또는 가린 값.</summary>
    public string DisplayKey(bool reveal) =>
        _key is null ? "briraria_live_••••••••" : reveal ? _key : DeveloperSnippets.MaskKey(_key);

    /// <summary>본문 예시·끼워 넣기 조각이 읽는 원값 — 도는 키가 없으면 null.</summary>
    public string? Key => _key;

    public void OnAppear()
    {
        Notice = null;
        NoticeIsPlan = false;
        // When the stored selection differs from the valid one (for example null before the first
        // list), the setter clears the key and raises Changed. Otherwise Changed is raised here so
        // the cleared notice still redraws.
        if (ValidChannelId != _selected)
            SelectedChannelId = ValidChannelId;
        else
            RaiseChanged();
    }

    /// <summary>키만 내린다.</summary>
    public void DropKey()
    {
        ClearKey();
        RaiseChanged();
    }

    /// <summary>로그아웃 — 선택·원값·안내를 비운다.</summary>
    public void Reset()
    {
        ClearKey();
        _selected = null;
        Notice = null;
        NoticeIsPlan = false;
        RaiseChanged();
    }

    public async Task EnsureKeyAsync(CancellationToken ct = default)
    {
        // Only NotLoaded and Failed get past this guard, so repeated calls send no duplicate
        // request, while a failure can still be retried.
        if (State is DevKeyState.Loading or DevKeyState.Loaded or DevKeyState.NeedsRotation) return;
        var id = ValidChannelId;
        if (id is null || string.IsNullOrEmpty(_account.Session)) return;
        // Any ClearKey during the await increments _generation, and each check against this
        // captured value then drops the stale result.
        var generation = ++_generation;
        State = DevKeyState.Loading;
        Notice = null;
        NoticeIsPlan = false;
        RaiseChanged();
        try
        {
            var value = await _api.RevealApiKeyAsync(id, ct).ConfigureAwait(false);
            if (generation != _generation) return;
            // Even a current response is stored only if its channel is still the valid one and the
            // screen is still showing. Otherwise the state goes back to NotLoaded and no key is
            // kept.
            if (id == ValidChannelId && IsViewing())
            {
                _key = value;
                State = DevKeyState.Loaded;
            }
            else State = DevKeyState.NotLoaded;
        }
        catch (ApiException ex) when (ex.StatusCode == 409 && ex.Code == "needs_rotation")
        {
            if (generation != _generation) return;
            State = DevKeyState.NeedsRotation;
        }
        catch (ApiException ex) when (ex.StatusCode == 401)
        {
            if (generation != _generation) return;
            State = DevKeyState.Failed;
            LoginRequired?.Invoke(this, EventArgs.Empty);
        }
        catch (ApiException ex)
        {
            if (generation != _generation) return;
            State = DevKeyState.Failed;
            Notice = ex.StatusCode == 503 && ex.Code == "not_configured"
                ? "키를 불러오지 못했습니다."
                : DevErrorText.Message(ex.StatusCode, ex.Code);
            NoticeIsPlan = DevErrorText.IsPlan(ex.StatusCode, ex.Code);
        }
        catch (OperationCanceledException)
        {
            // A cancelled request leaves Loading only if it is still the current one. Changed is
            // raised here because the rethrow skips the final RaiseChanged.
            if (generation == _generation)
            {
                State = DevKeyState.NotLoaded;
                RaiseChanged();
            }
            throw;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            if (generation != _generation) return;
            State = DevKeyState.Failed;
            Notice = "서버에 연결할 수 없습니다.";
        }
        RaiseChanged();
    }

    private void ClearKey()
    {
        // Incrementing the generation here is what invalidates a reveal request that is still
        // pending.
        _generation++;
        _key = null;
        State = DevKeyState.NotLoaded;
    }

    private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
}
