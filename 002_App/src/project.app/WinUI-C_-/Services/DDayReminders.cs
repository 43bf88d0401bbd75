/*
 * Turns the D-day list into Windows scheduled toast notifications. Reschedule clears this app's
 * group, then adds one toast per reminder from DDayCalc.PlannedReminders, tagged with the reminder
 * id and set to fire at its FireAt time. Payload supplies the toast XML with title, body and
 * arguments naming the D-day. ScheduledTags reads the same group back. Failures in either public
 * method are written to CrashLog rather than thrown.
 */
using TelsaLor.Core.Local;
using Microsoft.Windows.AppNotifications.Builder;

namespace TelsaLor.App.Services;

/// D-day 리마인더 적용. OS가 예약을 보유 — 앱이 꺼져도 울리고, 알림센터에서 사용자가 끌 수 있다. 매번 가진 목록으로 그 그룹을 통째 재설정한다.
public static class DDayReminders
{
    public const string Group = "telsalor-dday";

    public static void Reschedule(IReadOnlyList<LocalDDay> items, DateTimeOffset now)
    {
        try
        {
            var notifier = ToastNotifiers.Create();
            // Removing first keeps reminders for deleted or edited D-days from surviving, and
            // matching on Group leaves other scheduled toasts alone.
            ClearOurs(notifier);
            foreach (var r in DDayCalc.PlannedReminders(items, now, DDayCalc.DefaultBudget, DDayCalc.DefaultRollingK))
            {
                var doc = new Windows.Data.Xml.Dom.XmlDocument();
                doc.LoadXml(Payload(r));
                notifier.AddToSchedule(
                    new Windows.UI.Notifications.ScheduledToastNotification(doc, r.FireAt) { Tag = r.Id, Group = Group });
            }
        }
        catch (Exception e)
        {
            // An exception partway through leaves the schedule as far as it got, possibly already
            // emptied.
            CrashLog.Write("dday/reschedule", e);
        }
    }

    /// 예약된 그룹 태그들(자가검증 확인용).
    public static IReadOnlyList<string> ScheduledTags()
    {
        try
        {
            return ToastNotifiers.Create().GetScheduledToastNotifications()
                .Where(s => s.Group == Group).Select(s => s.Tag).ToList();
        }
        catch (Exception e) { CrashLog.Write("dday/scheduled", e); return Array.Empty<string>(); }
    }

    private static void ClearOurs(Windows.UI.Notifications.ToastNotifier notifier)
    {
        foreach (var s in notifier.GetScheduledToastNotifications().Where(s => s.Group == Group))
            notifier.RemoveFromSchedule(s);
    }

    private static string Payload(DDayReminder r) => new AppNotificationBuilder()
        .AddText(r.Title)
        .AddText(r.Body)
        .AddArgument("kind", "dday")
        .AddArgument("dday", r.DDayId)
        .BuildNotification().Payload;
}
