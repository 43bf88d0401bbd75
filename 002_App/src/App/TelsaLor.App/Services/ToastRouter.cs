using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.AppNotifications;
using TelsaLor.Core.Notifications;
using TelsaLor.Core.Sync;

namespace TelsaLor.App.Services;

/// <summary>
/// 토스트 클릭의 행선지. 메시지 알림은 채널 열기·선택지 답·글 답으로, 리마인더는 그 D-day·할 일로,
/// 운영자 응답 알림은 그 응답으로, 갱신 알림은 내려받기로 보낸다.
/// <see cref="Register"/>는 창보다 먼저(앱 시작 맨 앞) 부르고, 창이 준비되면 <see cref="Attach"/>로 행선지를 건넨다.
/// 그 사이에 온 클릭(토스트로 켜진 경우 포함)은 모아 두었다가 Attach 때 보낸다.
/// </summary>
public static class ToastRouter
{
    private sealed record Activation(IDictionary<string, string> Arguments, IDictionary<string, string> UserInput);

    private sealed record Routes(Action<string> OpenChannel, Action<ReminderToastArgs> OpenReminder,
        Action<OperatorToastArgs> OpenOperator);

    private static readonly object Gate = new();
    private static readonly List<Activation> Pending = [];
    private static Routes? _routes;

    /// <summary>알림 클릭을 받기 시작한다. 앱이 토스트 클릭으로 켜졌으면 그 클릭도 받아 둔다.</summary>
    public static void Register()
    {
        try
        {
            AppNotificationManager.Default.NotificationInvoked += (_, e) => Deliver(e);
            AppNotificationManager.Default.Register();

            var launch = AppInstance.GetCurrent().GetActivatedEventArgs();
            if (launch.Kind == ExtendedActivationKind.AppNotification
                && launch.Data is AppNotificationActivatedEventArgs e)
                Deliver(e);
        }
        catch (Exception ex) { CrashLog.Write("toast/register", ex); }
    }

    /// <summary>행선지를 건네고, 그 전에 온 클릭을 보낸다. 콜백은 알림 스레드에서 불린다.</summary>
    public static void Attach(Action<string> openChannel, Action<ReminderToastArgs> openReminder,
        Action<OperatorToastArgs> openOperator)
    {
        var routes = new Routes(openChannel, openReminder, openOperator);
        List<Activation> queued;
        lock (Gate)
        {
            _routes = routes;
            queued = [.. Pending];
            Pending.Clear();
        }
        foreach (var a in queued) Route(routes, a);
    }

    private static void Deliver(AppNotificationActivatedEventArgs e)
    {
        // 이벤트 인수는 붙잡아 두지 않고 값만 옮긴다.
        var activation = new Activation(new Dictionary<string, string>(e.Arguments),
            new Dictionary<string, string>(e.UserInput));
        Routes? routes;
        lock (Gate)
        {
            routes = _routes;
            if (routes is null) Pending.Add(activation);
        }
        if (routes is not null) Route(routes, activation);
    }

    private static void Route(Routes routes, Activation a)
    {
        try
        {
            if (ToastArgs.TryParse(a.Arguments, out var toast))
            {
                switch (toast.Action)
                {
                    case ToastAction.Open:
                        routes.OpenChannel(toast.AppId);
                        break;
                    case ToastAction.Reply:
                        _ = ReplyAsync(() => AppServices.Inbox.ReplyChoiceAsync(toast.MessageId, toast.Choice!));
                        break;
                    case ToastAction.ReplyText:
                        if (a.UserInput.TryGetValue(ToastNotifier.TextBoxId, out var text) && text.Trim() is { Length: > 0 } body)
                            _ = ReplyAsync(() => AppServices.Inbox.ReplyBodyAsync(toast.MessageId, body));
                        break;
                }
            }
            else if (ReminderToastArgs.TryParse(a.Arguments, out var reminder))
                routes.OpenReminder(reminder);
            else if (OperatorToastArgs.TryParse(a.Arguments, out var op))
                routes.OpenOperator(op);
            else if (UpdateToast.TryParse(a.Arguments, out var url))
                UpdateChecker.OpenDownload(url);
        }
        catch (Exception ex) { CrashLog.Write("toast/route", ex); }
    }

    /// <summary>토스트에서 바로 답한다. 결과(이미 답함·만료)는 받은편지함이 저장소에 남긴다.</summary>
    private static async Task ReplyAsync(Func<Task<ReplyOutcome>> reply)
    {
        try
        {
            await reply();
        }
        catch (Exception ex) { CrashLog.Write("toast/reply", ex); }
    }
}
