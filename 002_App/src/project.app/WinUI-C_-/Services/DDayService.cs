using TelsaLor.Core.Local;

namespace TelsaLor.App.Services;

/// D-day 앱 경계 — 저장 뒤 리마인더를 OS에 재예약. 예약 작업은 백그라운드로 올려 UI를 막지 않는다.
public static class DDayService
{
    private static readonly object Gate = new();
    private static Task _pending = Task.CompletedTask;

    public static IReadOnlyList<LocalDDay> All() => AppServices.Store.DDays();

    public static void Save(LocalDDay dday)
    {
        AppServices.Store.UpsertDDay(dday, DateTimeOffset.UtcNow);
        Reschedule();
    }

    public static void Delete(string id)
    {
        AppServices.Store.DeleteDDay(id, DateTimeOffset.UtcNow);
        Reschedule();
    }

    /// 리마인더를 재계산해 OS에 건다. 호출부는 UI 스레드에서 불러도 된다 — OS 예약 작업은 워커로 넘긴다.
    public static void Reschedule()
    {
        // The list is read on the calling thread, so each queued run uses the data as of its own
        // save.
        var snapshot = All();
        lock (Gate)
            _pending = _pending.ContinueWith(_ => DDayReminders.Reschedule(snapshot, DateTimeOffset.UtcNow), TaskScheduler.Default);
    }
}
