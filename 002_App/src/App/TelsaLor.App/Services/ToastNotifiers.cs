using Microsoft.UI.Xaml;
using Windows.UI.Notifications;

namespace TelsaLor.App.Services;

public static class ToastNotifiers
{
    /// <summary>패키지 없이 실행할 때의 AppUserModelID — 앱 시작에서 프로세스에도 건다.</summary>
    public const string UnpackagedAppId = "TelsaLor";

    public static Windows.UI.Notifications.ToastNotifier Create() =>
        AppIdentity.IsPackaged
            ? ToastNotificationManager.CreateToastNotifier()
            : ToastNotificationManager.CreateToastNotifier(UnpackagedAppId);
}
