using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

// 채널 운영자(콘솔) 계정·채널 목록 저장소(클라이언트 관리 가이드 v2 §7).
//  · 성공한 계정·채널 변경은 서버에서 다시 읽어 반영해, 로컬에서 조합하지 않는다.
//  · 네트워크 장애는 마지막 채널 목록을 유지하고, 로그아웃에만 비운다.
//  · Changed는 UI 스레드에서 올라온다고 보장하지 않는다 — 구독자가 직렬화한다.
public sealed class AccountStore
{
    private const string InvalidCredentials = "이메일 또는 비밀번호가 올바르지 않습니다.";
    private readonly ConsoleClient _api;
    private readonly IConsoleSessionStore _store;

    public IReadOnlyList<ConsoleApp> Channels { get; private set; } = Array.Empty<ConsoleApp>();

    public AccountStore(ConsoleClient api, IConsoleSessionStore store)
    {
        _api = api;
        _store = store;
    }

    public bool LoggedIn { get; private set; }
    public ConsoleMe? Me { get; private set; }
    public bool Busy { get; private set; }
    public string? ErrorMessage { get; private set; }
    public string? Session => _store.Session;

    public event EventHandler? Changed;

    public void ClearError()
    {
        ErrorMessage = null;
        RaiseChanged();
    }

    // 저장된 세션으로 로그인 상태·프로필·채널 목록을 맞춘다. 401이면 로그아웃한다.
    // 그 사이 세션이 바뀌었으면 결과를 버린다.
    public async Task BootstrapAsync(CancellationToken ct = default)
    {
        var generation = _store.Session;
        // Without a stored session there is nothing to restore, and the current state is left
        // untouched.
        if (string.IsNullOrEmpty(generation)) return;
        IReadOnlyList<ConsoleApp> loaded;
        ConsoleMe? profile;
        try
        {
            // Both requests start before either is awaited, so they run in parallel. The channel
            // call is not wrapped, so its 401 reaches the handler below, while a profile failure
            // only yields null.
            var channels = _api.ApplicationsAsync(ct);
            var me = MeOrNullAsync(ct);
            await Task.WhenAll(channels, me).ConfigureAwait(false);
            loaded = channels.Result;
            profile = me.Result;
        }
        catch (ApiException ex) when (ex.StatusCode == 401)
        {
            // A rejected session clears the local state the same way an explicit logout does.
            await LogoutAsync(ct).ConfigureAwait(false);
            return;
        }
        catch (Exception) { return; }   // 네트워크 장애 — 세션은 유지
        // A logout or a new sign-in during the awaits changes the session, so the stale result is
        // dropped rather than overwriting the newer state.
        if (!string.Equals(_store.Session, generation, StringComparison.Ordinal)) return;
        Channels = loaded;
        Me = profile;
        LoggedIn = true;
        RaiseChanged();
    }

    public async Task<bool> LoginAsync(string email, string password, CancellationToken ct = default)
    {
        BeginBusy();
        try
        {
            var result = await _api.LoginAsync(email, password, ct).ConfigureAwait(false);
            await CompleteSignInAsync(result.SessionToken, ct).ConfigureAwait(false);
            return true;
        }
        catch (ApiException ex)
        {
            // A 401 always shows the fixed credentials text; other API errors show the server
            // message.
            ErrorMessage = ex.StatusCode == 401 ? InvalidCredentials : ex.Message;
        }
        catch (Exception)
        {
            ErrorMessage = "서버에 연결할 수 없습니다.";
        }
        finally { EndBusy(); }
        return false;
    }

    // 가입의 세 단계(가이드 v1 §13). 모든 오류는 SignupErrorText로 문구를 정한다.
    public Task<bool> SendSignupCodeAsync(string email, CancellationToken ct = default) =>
        SignupStepAsync(() => _api.SignupStartAsync(email, ct));

    // 재발송은 세션을 세우지 않는다.
    public Task<bool> ResendSignupCodeAsync(string email, CancellationToken ct = default) =>
        SignupStepAsync(() => _api.SignupResendAsync(email, ct));

    public Task<bool> VerifySignupAsync(string email, string code, string password,
        string? signupSource = null, CancellationToken ct = default) =>
        SignupStepAsync(async () =>
        {
            var result = await _api.SignupVerifyAsync(email, code, password,
                signupSource, ct).ConfigureAwait(false);
            await CompleteSignInAsync(result.SessionToken, ct).ConfigureAwait(false);
        });

    // 채널을 만든다. 성공하면 채널 목록을 다시 읽어 반영하고 새 채널의 app_id를 돌려준다
    // (가이드 v1 §11.6).
    public async Task<string?> CreateChannelAsync(
        string name, string? description, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(_store.Session)) return null;
        BeginBusy();
        try
        {
            var app = await _api.CreateApplicationAsync(name, description, ct).ConfigureAwait(false);
            // If the reread fails, the old list stays and the created app id is still returned.
            // Changed is raised once, by EndBusy.
            Channels = await ChannelsOrNullAsync(ct).ConfigureAwait(false) ?? Channels;
            return app.Id;
        }
        catch (ApiException ex)
        {
            ErrorMessage = ex.Message;
        }
        catch (Exception)
        {
            ErrorMessage = "서버에 연결할 수 없습니다.";
        }
        finally { EndBusy(); }
        return null;
    }

    // 성공하면 서버 채널 목록으로 교체한다. 네트워크 장애는 마지막 목록(또는 초기 빈 상태)을 유지한다.
    public async Task RefreshChannelsAsync(CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(_store.Session)) return;
        Channels = await ChannelsOrNullAsync(ct).ConfigureAwait(false) ?? Channels;
        RaiseChanged();
    }

    public async Task LogoutAsync(CancellationToken ct = default)
    {
        if (!string.IsNullOrEmpty(_store.Session))
        {
            try { await _api.LogoutAsync(ct).ConfigureAwait(false); }
            catch (Exception) { /* 원격 세션은 유효 기간으로 정리된다 */ }
        }
        // Local state is cleared even when the remote logout failed or was skipped.
        _store.Session = null;
        LoggedIn = false;
        Channels = Array.Empty<ConsoleApp>();
        Me = null;
        ErrorMessage = null;
        RaiseChanged();
    }

    // 인증 응답의 세션으로 로그인 상태를 완성한다.
    private async Task CompleteSignInAsync(string token, CancellationToken ct)
    {
        // The session is stored before the fetches. Both fetches swallow their errors, so reaching
        // LoggedIn = true depends only on the auth response. Changed is raised by the caller's
        // EndBusy, not here.
        _store.Session = token;
        var channels = ChannelsOrNullAsync(ct);
        var me = MeOrNullAsync(ct);
        await Task.WhenAll(channels, me).ConfigureAwait(false);
        // At sign-in a failed fetch falls back to an empty list, not the previous Channels.
        Channels = channels.Result ?? Array.Empty<ConsoleApp>();
        Me = me.Result;
        LoggedIn = true;
    }

    // 송신·확인 단계 공통(로그인과 같은 Busy/ErrorMessage 계약).
    private async Task<bool> SignupStepAsync(Func<Task> step)
    {
        BeginBusy();
        try
        {
            await step().ConfigureAwait(false);
            return true;
        }
        catch (ApiException ex)
        {
            ErrorMessage = SignupErrorText.For(ex);
        }
        catch (Exception)
        {
            ErrorMessage = "서버에 연결할 수 없습니다.";
        }
        finally { EndBusy(); }
        return false;
    }

    private async Task<IReadOnlyList<ConsoleApp>?> ChannelsOrNullAsync(CancellationToken ct)
    {
        try { return await _api.ApplicationsAsync(ct).ConfigureAwait(false); }
        catch (Exception) { return null; }   // 네트워크 장애는 마지막 목록/상태를 유지
    }

    private async Task<ConsoleMe?> MeOrNullAsync(CancellationToken ct)
    {
        try { return await _api.MeAsync(ct).ConfigureAwait(false); }
        catch (Exception) { return null; }   // 프로필 장애는 로그인 완료를 막지 않는다
    }

    private void BeginBusy()
    {
        Busy = true;
        ErrorMessage = null;
        RaiseChanged();
    }

    private void EndBusy()
    {
        Busy = false;
        RaiseChanged();
    }

    private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
}

// 15초 자동 새로고침(CLIENT_SIDE.md §9). 데이터로 판별한다: 서버 스냅샷이 캐시와 같으면
// 갱신이 없고 화면에 손대지 않는다.
public static class AutoRefresh
{
    public const int IntervalSeconds = 15;

    /// <summary>
    /// A null incoming value, meaning a failed fetch, never replaces. Equality follows T's Equals,
    /// so a type without an override compares by reference and every new instance counts as
    /// changed.
    /// </summary>
    public static bool ShouldReplace<T>(T current, T incoming) where T : class =>
        incoming is not null && !Equals(current, incoming);

    public static bool ShouldReplaceList<T>(IReadOnlyList<T> current, IReadOnlyList<T>? incoming) =>
        incoming is not null && !ListEquality.Equal(current, incoming);

    /// <summary>
    /// Only 404 maps to ChannelGone; null and every other status are ignored.
    /// </summary>
    public static SilentFailure Classify(int? status)
        => status == 404 ? SilentFailure.ChannelGone : SilentFailure.Ignore;

    // 화면 종류로 갱신 폭을 고른다: 주기·포커스 갱신은 설정 화면을 뺀 모든 화면에 적용한다.
    public static bool ShouldRefresh(ChannelScreenKind screen, RefreshScope scope) =>
        screen is not ChannelScreenKind.Settings;
}
