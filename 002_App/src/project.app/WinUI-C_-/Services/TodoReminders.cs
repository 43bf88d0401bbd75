using TelsaLor.Core.Local;
using Microsoft.Windows.AppNotifications.Builder;

namespace TelsaLor.App.Services;

/// 할 일 리마인더 적용. OS가 예약을 보유 — 앱이 꺼져도 울리고, 알림센터에서 사용자가 끌 수 있다. 매번 가진 목록으로 그 그룹을 통째 재설정한다.
public static class TodoReminders
{
    public const string Group = "telsalor-todo";

    public static void Reschedule(IReadOnlyList<LocalTodo> items, DateTimeOffset now)
    {
        try
        {
            var notifier = ToastNotifiers.Create();
            ClearOurs(notifier);
            foreach (var r in TodoCalc.PlannedReminders(items, now))
            {
                var doc = new Windows.Data.Xml.Dom.XmlDocument();
                doc.LoadXml(Payload(r));
                notifier.AddToSchedule(
                    new Windows.UI.Notifications.ScheduledToastNotification(doc, r.FireAt) { Tag = r.Id, Group = Group });
            }
        }
        catch (Exception e)
        {
            CrashLog.Write("todo/reschedule", e);
        }
    }

    private static void ClearOurs(Windows.UI.Notifications.ToastNotifier notifier)
    {
        foreach (var s in notifier.GetScheduledToastNotifications().Where(s => s.Group == Group))
            notifier.RemoveFromSchedule(s);
    }

    private static string Payload(TodoReminder r) => new AppNotificationBuilder()
        .AddText(r.Title)
        .AddText(r.Body)
        .AddArgument("kind", "todo")
        .AddArgument("todo", r.TodoId)
        .BuildNotification().Payload;
}
