using Microsoft.UI.Xaml;
using Windows.UI.Notifications;

namespace TelsaLor.App.Services;

public static class ToastNotifiers
{
    public static Windows.UI.Notifications.ToastNotifier Create() =>
        AppIdentity.IsPackaged
            ? ToastNotificationManager.CreateToastNotifier()
            : ToastNotificationManager.CreateToastNotifier("TelsaLor");
}
