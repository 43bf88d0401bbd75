/*
 * Builds and shows Windows app notifications for content alerts, unread operator replies and
 * update notices, and removes them by tag. Each post method fills a builder, attaches activation
 * arguments from a serializer type so activation can decode them, and shows the toast. Each public
 * method logs any exception instead of rethrowing, so a notification failure does not reach the
 * caller.
 */
using System.Security;
using TelsaLor.Core.Notifications;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;

namespace TelsaLor.App.Services;

/// <summary>
/// 토스트 전송 지점.
/// </summary>
public static class ToastNotifier
{
    public const string TextBoxId = "reply";

    public static void Post(ToastContent content)
    {
        try
        {
            var builder = new AppNotificationBuilder()
                .AddText(content.Title)
                .AddText(content.Body)
                .SetTag(content.Tag);

            // These toast-level arguments carry the Open action with a null choice, which
            // separates a click on the toast body from a button press.
            foreach (var (key, value) in new ToastArgs(ToastAction.Open, content.Tag, content.AppId, null).ToArguments())
                builder.AddArgument(key, value);

            if (content.WantsText)
            {
                builder.AddTextBox(TextBoxId, "응답을 입력하세요", "");
                // SetInputId ties the button to the text box, so the typed text arrives together
                // with the ReplyText arguments.
                var act = new AppNotificationButton(Xml("전송")).SetInputId(TextBoxId);
                foreach (var (key, value) in new ToastArgs(ToastAction.ReplyText, content.Tag, content.AppId, null).ToArguments())
                    act.AddArgument(key, value);
                builder.AddButton(act);
            }
            foreach (var choice in content.Choices)
            {
                var b = new AppNotificationButton(Xml(choice));
                // The choice is escaped for the button label but passed unescaped as an argument
                // value.
                foreach (var (key, value) in new ToastArgs(ToastAction.Reply, content.Tag, content.AppId, choice).ToArguments())
                    b.AddArgument(key, value);
                builder.AddButton(b);
            }

            var toast = builder.BuildNotification();
            if (content.HighPriority)
                toast.Priority = AppNotificationPriority.High;
            AppNotificationManager.Default.Show(toast);
        }
        catch (Exception ex) { CrashLog.Write("toast/Post", ex); }
    }

    /// <summary>
    /// SecurityElement.Escape returns null only for null input, and in that case the input is
    /// returned as it is.
    /// </summary>
    static string Xml(string value) => SecurityElement.Escape(value) ?? value;

    /// <summary>
    /// 안 읽은 운영사 응답 알림. 메시지 본문은 담지 않는다.
    /// </summary>
    public static void PostOperator(string appId, string channelName, int count, string latestMessageId)
    {
        try
        {
            // Tagging by app id lets a later post for the same app replace its earlier toast.
            var builder = new AppNotificationBuilder()
                .AddText($"「{channelName}」 새 응답 {count}건")
                .AddText("응답 현황에서 확인하세요")
                .SetTag(TelsaLor.Core.Operator.OperatorAlert.NotificationTag(appId));

            foreach (var (key, value) in new OperatorToastArgs(appId, latestMessageId).ToArguments())
                builder.AddArgument(key, value);

            AppNotificationManager.Default.Show(builder.BuildNotification());
        }
        catch (Exception ex) { CrashLog.Write("toast/PostOperator", ex); }
    }

    /// <summary>
    /// 갱신 알림. 소리 없이 띄운다.
    /// </summary>
    public static void PostUpdate(TelsaLor.Core.Update.AppRelease release)
    {
        try
        {
            // The fixed tag lets a newer update notice replace an older one.
            var builder = new AppNotificationBuilder()
                .AddText(TelsaLor.Core.Update.UpdateDecision.BannerTitle(release))
                .AddText(TelsaLor.Core.Update.UpdateDecision.ToastBody(release))
                .SetTag("app-update")
                .MuteAudio();

            foreach (var (key, value) in UpdateToast.Arguments(release.Url))
                builder.AddArgument(key, value);

            AppNotificationManager.Default.Show(builder.BuildNotification());
            CrashLog.Note("update/toast", $"build={release.Build}");
        }
        catch (Exception ex) { CrashLog.Write("toast/PostUpdate", ex); }
    }

    /// <summary>
    /// Because this is async void, callers cannot await the removal, and the catch keeps failures
    /// from escaping.
    /// </summary>
    public static async void Remove(string tag)
    {
        try
        {
            await AppNotificationManager.Default.RemoveByTagAsync(tag);
        }
        catch (Exception ex) { CrashLog.Write("toast/Remove", ex); }
    }
}
