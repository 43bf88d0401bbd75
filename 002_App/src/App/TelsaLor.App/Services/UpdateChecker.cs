using Microsoft.UI.Dispatching;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Update;

namespace TelsaLor.App.Services;

/// <summary>
/// 새 버전 확인. 시작할 때와 그 뒤 주기적으로, 창이 다시 활성화될 때(너무 잦지 않게) API 기준 주소 아래의
/// 배포 정보(<see cref="UpdateDecision.ManifestPath"/>)를 읽어, 안내할 빌드면 셸의 갱신 막대를 채운다.
/// 창이 숨어 있으면 새 빌드마다 한 번 알림을 띄운다. 「나중에」로 넘긴 빌드는 LocalSettings에 남겨 다시 안내하지 않는다.
/// </summary>
public sealed class UpdateChecker
{
    private const string DismissedKey = "update.dismissedBuild";
    private const string ToastedKey = "update.toastedBuild";
    private static readonly TimeSpan Interval = TimeSpan.FromHours(6);
    private static readonly TimeSpan ActivationGap = TimeSpan.FromHours(1);
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };
    private static readonly Version AssemblyVersion =
        typeof(UpdateChecker).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);

    private readonly ShellViewModel _vm;
    private readonly DispatcherQueueTimer _timer;
    private DateTimeOffset _lastCheck = DateTimeOffset.MinValue;
    private bool _checking;

    /// <summary>UI 스레드에서 만든다 — 막대 값은 그 스레드에서 바꾼다.</summary>
    public UpdateChecker(ShellViewModel vm)
    {
        _vm = vm;
        _timer = DispatcherQueue.GetForCurrentThread().CreateTimer();
        _timer.Interval = Interval;
        _timer.Tick += (_, _) => _ = CheckAsync();
    }

    /// <summary>설치된 표시 버전: 어셈블리 버전 a.b.c.d의 앞 세 자리.</summary>
    public static string InstalledVersion { get; } =
        $"{AssemblyVersion.Major}.{AssemblyVersion.Minor}.{Math.Max(AssemblyVersion.Build, 0)}";

    /// <summary>설치된 빌드 번호: 어셈블리 버전의 넷째 자리.</summary>
    public static int InstalledBuild { get; } = Math.Max(AssemblyVersion.Revision, 0);

    /// <summary>지금 한 번 확인하고 주기 확인을 건다.</summary>
    public void Start()
    {
        _timer.Start();
        _ = CheckAsync();
    }

    /// <summary>창이 다시 활성화됨 — 마지막 확인이 오래됐으면 다시 확인한다.</summary>
    public void OnWindowActivated()
    {
        if (DateTimeOffset.UtcNow - _lastCheck >= ActivationGap)
            _ = CheckAsync();
    }

    /// <summary>설정의 「업데이트 확인」. 넘긴 빌드라도 새 빌드면 막대를 다시 띄운다.</summary>
    public async Task<(ManualCheckKind Kind, AppRelease? Release)> CheckNowAsync()
    {
        var release = await FetchAsync();
        var kind = UpdateDecision.ManualCheck(release, InstalledBuild);
        if (kind == ManualCheckKind.Available) Show(release!);
        return (kind, release);
    }

    /// <summary>내려받을 주소를 기본 브라우저로 연다.</summary>
    public static async void OpenDownload(string url)
    {
        try
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri(url));
        }
        catch (Exception ex) { CrashLog.Write("update/open", ex); }
    }

    /// <summary>「나중에」: 이 빌드는 다시 안내하지 않는다.</summary>
    public static void Dismiss(AppRelease release) => LocalSettings.Set(DismissedKey, release.Build);

    private async Task CheckAsync()
    {
        if (_checking) return;
        _checking = true;
        try
        {
            if (await FetchAsync() is { } release
                && UpdateDecision.ShouldOffer(release, InstalledBuild, LocalSettings.GetInt(DismissedKey)))
                Show(release);
        }
        finally { _checking = false; }
    }

    /// <summary>배포 정보를 받는다. 받지 못했거나(서버에 없음 포함) 읽을 수 없으면 null.</summary>
    private async Task<AppRelease?> FetchAsync()
    {
        _lastCheck = DateTimeOffset.UtcNow;
        try
        {
            var url = new Uri(new Uri(AppServices.BaseUrl.TrimEnd('/') + "/"), UpdateDecision.ManifestPath);
            using var res = await Http.GetAsync(url);
            if (!res.IsSuccessStatusCode)
            {
                CrashLog.Note("update/check", $"HTTP {(int)res.StatusCode}");
                return null;
            }
            return UpdateDecision.Parse(await res.Content.ReadAsStringAsync());
        }
        catch (Exception ex)
        {
            CrashLog.Note("update/check", ex.Message);
            return null;
        }
    }

    private void Show(AppRelease release)
    {
        _vm.PendingRelease = release;
        _vm.UpdateMessage = UpdateDecision.BannerTitle(release);
        _vm.UpdateNotes = release.Notes ?? "";
        _vm.HasUpdateNotes = release.Notes is not null;
        _vm.UpdateInstalledChip = $"지금 {InstalledVersion}";
        _vm.HasUpdateInstalledChip = true;
        _vm.UpdateAvailable = true;

        // 창이 숨어 있으면 막대를 볼 수 없다 — 새 빌드마다 한 번 알린다.
        if (App.Window?.AppWindow.IsVisible == false && LocalSettings.GetInt(ToastedKey) != release.Build)
        {
            LocalSettings.Set(ToastedKey, release.Build);
            ToastNotifier.PostUpdate(release);
        }
    }
}
