using TelsaLor.Core.Api;
using TelsaLor.Core.Developer;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using TelsaLor.Core.Sync;

namespace TelsaLor.App.Services;

/// <summary>
/// 앱 전체가 함께 쓰는 Core 객체들. MainWindow가 시작할 때 <see cref="Initialize"/>를 한 번 부른다.
/// 서버 주소는 TELSALOR_API 설정(<see cref="ApiClient.ResolveBaseUrl"/>)에서 읽는다.
/// </summary>
public static class AppServices
{
    public static string DataDir => AppPaths.DataDir;
    public static string BaseUrl { get; private set; } = "";

    public static LocalStore Store { get; private set; } = null!;
    public static ApiClient Api { get; private set; } = null!;
    public static SyncEngine Sync { get; private set; } = null!;
    public static InboxRepository Inbox { get; private set; } = null!;
    public static InboxPoller Poller { get; private set; } = null!;
    public static OperatorPoller OperatorPoller { get; private set; } = null!;
    public static AccountStore Account { get; private set; } = null!;
    public static MyChannelStore MyChannel { get; private set; } = null!;
    public static DeveloperKeyStore Developer { get; private set; } = null!;
    public static ImageCache Images { get; private set; } = null!;

    /// <summary>운영자 미확인 응답: 채널별 목록(적용할 때마다 새 참조), 메시지별 수, 합계.</summary>
    public static IReadOnlyList<OperatorUnseenChannel> OperatorChannels { get; private set; } = [];
    public static IReadOnlyDictionary<string, int> OperatorUnseenByMessage { get; private set; } = new Dictionary<string, int>();
    public static int OperatorUnseenTotal { get; private set; }

    /// <summary>알림에서 연 응답 화면: 내 채널 화면이 그 채널을 불러온 뒤 연다.</summary>
    public static (string AppId, string MessageId)? PendingOperatorResponse { get; set; }

    private static bool _initialized;

    public static void Initialize()
    {
        if (_initialized) return;
        _initialized = true;

        Directory.CreateDirectory(DataDir);
        BaseUrl = ApiClient.ResolveBaseUrl();
        Store = new LocalStore(Path.Combine(DataDir, "inbox.db"));

        var tokens = new CredentialTokenStore();
        Api = new ApiClient(new HttpClient(), tokens, BaseUrl, Environment.MachineName);
        Sync = new SyncEngine(Api, Store, tokens);
        Inbox = new InboxRepository(Api, Store, Sync);
        Poller = new InboxPoller(Sync, Store);
        // 백그라운드 동기화의 실패가 묻히지 않도록 기록한다.
        Sync.Faulted += (_, f) => CrashLog.Write($"sync/{f.Operation}", f.Error);
        Inbox.Faulted += (_, f) => CrashLog.Write($"inbox/{f.Operation}", f.Error);
        Poller.Faulted += (_, f) => CrashLog.Write($"poller/{f.Operation}", f.Error);

        var session = new CredentialSessionStore();
        var console = new ConsoleClient(ConsoleClient.CreateHttp(), session, BaseUrl);
        Account = new AccountStore(console, session);
        MyChannel = new MyChannelStore(console, Account, new LocalSettingsLastSeen());
        Developer = new DeveloperKeyStore(console, Account);
        OperatorPoller = new OperatorPoller(console, () => Account.Session);

        Images = new ImageCache(Path.Combine(DataDir, "images"));
    }

    /// <summary>운영자 폴러의 스냅샷을 받아 둔다.</summary>
    public static void ApplyOperatorCounts(IReadOnlyList<OperatorUnseenChannel> channels, int total)
    {
        OperatorChannels = channels;
        OperatorUnseenByMessage = OperatorAlert.MessageCounts(channels);
        OperatorUnseenTotal = total;
    }
}
