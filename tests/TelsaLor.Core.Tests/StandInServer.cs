using System.Text.RegularExpressions;
using TelsaLor.Core.Api;
using TelsaLor.Core.Developer;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using TelsaLor.Core.Sync;
using TelsaLor.Server;

namespace TelsaLor.Core.Tests;

/// <summary>
/// 테스트 하나가 쓰는 로컬 서버 대역(127.0.0.1의 빈 포트)과, 앱(AppServices)이 묶는 그대로의 Core 객체들.
/// Core는 서버 주소를 TELSALOR_API에 들어갈 값(<see cref="BaseUrl"/>)으로만 받는다.
/// </summary>
internal sealed class StandIn : IAsyncDisposable
{
    private readonly RunningServer _server;
    private readonly List<IDisposable> _owned = [];

    private StandIn(RunningServer server) => _server = server;

    public static async Task<StandIn> StartAsync() => new(await TelsaLorServer.StartAsync());

    public ServerState State => _server.State;
    public string BaseUrl => _server.BaseUrl;

    public Subscriber Device(string name = "테스트 PC") => Own(new Subscriber(BaseUrl, name));
    public Operator Operator() => Own(new Operator(BaseUrl));

    /// <summary>다른 운영자 계정의 채널을 서버 상태에 바로 만든다(구독자 쪽 테스트용).</summary>
    public (Channel Channel, Account Owner) Channel(string name, string mode = "off", string? prompt = null)
    {
        var owner = State.CreateAccount($"owner-{Guid.NewGuid():N}@example.com", "password1");
        var (ch, _) = State.CreateChannel(owner.Id, name, null);
        var fields = new Dictionary<string, string?> { ["external_id_mode"] = mode };
        if (prompt is not null) fields["external_id_prompt"] = prompt;
        State.PatchApplication(owner, ch.Id, fields);
        return (ch, owner);
    }

    public static SendDraft Notice(string body) => new(SendTarget.Broadcast, "notify", null, body, null, null, null);

    public static SendDraft Ask(string body, DateTimeOffset? expires = null, params string[] choices) =>
        new(SendTarget.Broadcast, "ask", null, body, choices.Length == 0 ? null : choices, expires, null);

    /// <summary>앱이 기다리지 않고 띄우는 작업(예: 다시 알림 대상 읽기)이 끝나기를 잠깐 기다린다.</summary>
    public static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 500 && !done(); i++) await Task.Delay(10);
        Assert.True(done());
    }

    private T Own<T>(T item) where T : IDisposable
    {
        _owned.Add(item);
        return item;
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var item in _owned) item.Dispose();
        await _server.DisposeAsync();
    }
}

/// <summary>구독자 기기 하나: 토큰 저장소, 임시 파일의 LocalStore, ApiClient·SyncEngine·InboxRepository·InboxPoller.</summary>
internal sealed class Subscriber : IDisposable
{
    private readonly string _db = Path.Combine(Path.GetTempPath(), $"telsalor-test-{Guid.NewGuid():N}.db");
    public readonly InMemoryTokenStore Tokens = new();
    public readonly LocalStore Store;
    public readonly ApiClient Api;
    public readonly SyncEngine Sync;
    public readonly InboxRepository Inbox;
    public readonly InboxPoller Poller;

    public Subscriber(string baseUrl, string name)
    {
        Store = new LocalStore(_db);
        Api = new ApiClient(new HttpClient(), Tokens, baseUrl, name);
        Sync = new SyncEngine(Api, Store, Tokens);
        Inbox = new InboxRepository(Api, Store, Sync);
        Poller = new InboxPoller(Sync, Store);
    }

    /// <summary>코드로 구독하고 동기화한다(코드 추가 창이 하는 대로).</summary>
    public async Task SubscribeAsync(string code, string? externalId = null)
    {
        await Api.SubscribeAsync(code, externalId!);
        await Sync.SyncAsync();
    }

    public LocalSubscription SubscriptionTo(string appId) => Inbox.Subscriptions().Single(s => s.AppId == appId);

    public void Dispose()
    {
        Store.Dispose();
        foreach (var file in new[] { _db, _db + "-wal", _db + "-shm" })
            try { File.Delete(file); } catch (IOException) { }
    }
}

/// <summary>운영자 한 명: 세션 저장소, ConsoleClient, AccountStore, MyChannelStore, DeveloperKeyStore, OperatorPoller.</summary>
internal sealed class Operator : IDisposable
{
    public readonly InMemoryConsoleSessionStore Session = new();
    public readonly ConsoleClient Api;
    public readonly AccountStore Account;
    public readonly MyChannelStore Channel;
    public readonly DeveloperKeyStore Developer;
    public readonly OperatorPoller Poller;

    public Operator(string baseUrl)
    {
        Api = new ConsoleClient(ConsoleClient.CreateHttp(), Session, baseUrl);
        Account = new AccountStore(Api, Session);
        Channel = new MyChannelStore(Api, Account, new InMemoryLastSeenStore(), refreshInterval: TimeSpan.FromHours(1));
        Developer = new DeveloperKeyStore(Api, Account);
        Poller = new OperatorPoller(Api, () => Account.Session);
    }

    /// <summary>가입 창의 세 단계 — 코드는 서버가 메일 대신 남긴 글에서 읽는다.</summary>
    public async Task SignUpAsync(ServerState server, string email, string password = "password1")
    {
        Assert.True(await Account.SendSignupCodeAsync(email), Account.ErrorMessage);
        Assert.True(await Account.VerifySignupAsync(email, LastCode(server, email), password), Account.ErrorMessage);
    }

    public static string LastCode(ServerState server, string email) =>
        Regex.Match(server.MailTo(email)[^1], @"\b\d{6}\b").Value;

    /// <summary>가입하고 채널 하나를 만들어 그 대시보드를 연다.</summary>
    public async Task<string> OpenNewChannelAsync(ServerState server, string email, string name)
    {
        await SignUpAsync(server, email);
        var id = await Account.CreateChannelAsync(name, null) ?? throw new InvalidOperationException(Account.ErrorMessage);
        await Channel.LoadAsync(id);
        return id;
    }

    public void Dispose() => Channel.Clear();
}
