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

    public App()
    {
        InitializeComponent();
        UnhandledException += (_, e) => CrashLog.Write("app/unhandled", e.Exception);
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        ToastRouter.Register();

        Window = new MainWindow();
        WindowHandle = WinRT.Interop.WindowNative.GetWindowHandle(Window);
        DispatcherQueue = Window.DispatcherQueue;
        Tray = new TrayHost(Window);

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
