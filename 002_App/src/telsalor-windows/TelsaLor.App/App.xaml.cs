using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using TelsaLor.App.Services;

namespace TelsaLor.App;

/// <summary>
/// 앱의 시작점. 메인 창을 만들어 띄우고(시작 프로그램으로 켜졌으면 <c>--quiet-start</c>로 숨긴 채),
/// 트레이 아이콘과 알림 라우팅을 붙인다. 창의 닫기는 숨기기이고, 진짜 종료는 <see cref="ShellExit"/>다.
/// </summary>
public partial class App : Application
{
    public static MainWindow Window { get; private set; } = null!;
    public static nint WindowHandle { get; private set; }
    public static DispatcherQueue DispatcherQueue { get; private set; } = null!;
    public static TrayHost? Tray { get; private set; }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SetCurrentProcessExplicitAppUserModelID(string appId);

    public App()
    {
        InitializeComponent();
        UnhandledException += (_, e) => CrashLog.Write("app/unhandled", e.Exception);
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // 패키지 없이 실행하면 알림(예약 리마인더 포함)이 쓰는 id를 프로세스에도 준다.
        if (!AppIdentity.IsPackaged)
            SetCurrentProcessExplicitAppUserModelID(ToastNotifiers.UnpackagedAppId);
        ToastRouter.Register();

        Window = new MainWindow();
        WindowHandle = WinRT.Interop.WindowNative.GetWindowHandle(Window);
        DispatcherQueue = Window.DispatcherQueue;
        Tray = new TrayHost(Window);
        // 절전에서 깨어나면 받은편지함을 바로 당겨 온다.
        PowerResumeWatcher.Resumed += () => _ = AppServices.Poller.RefreshNowAsync();

        if (Environment.GetCommandLineArgs().Contains("--quiet-start"))
            Window.StartHidden();
        else
            Window.Activate();

        TodayStickyService.AutoShow();
        RefreshUnread();
    }

    /// <summary>안 읽은 구독 메시지와 운영자 미확인 응답의 합을 트레이에 보인다.</summary>
    public static void RefreshUnread()
        => Tray?.SetUnread(AppServices.Inbox.TotalUnread() + AppServices.OperatorUnseenTotal);

    /// <summary>진짜 종료: 폴러를 멈추고 트레이를 치운 뒤 프로세스를 끝낸다.</summary>
    public static void ShellExit()
    {
        CrashLog.Note("app/exit", "종료");
        AppServices.Poller.Stop();
        AppServices.OperatorPoller.Stop();
        Tray?.Dispose();
        Tray = null;
        Current.Exit();
    }
}
