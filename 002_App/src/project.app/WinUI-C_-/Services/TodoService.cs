using TelsaLor.Core.Local;

namespace TelsaLor.App.Services;

/// 할 일 앱 경계 — 저장 뒤 리마인더를 OS에 재예약. 예약 작업은 백그라운드로 올려 UI를 막지 않는다.
public static class TodoService
{
    private static readonly object Gate = new();
    private static Task _pending = Task.CompletedTask;

    public static IReadOnlyList<LocalTodo> All() => AppServices.Store.Todos();

    public static void Save(LocalTodo todo)
    {
        AppServices.Store.UpsertTodo(todo, DateTimeOffset.UtcNow);
        Reschedule();
    }

    public static void Delete(string id)
    {
        AppServices.Store.DeleteTodo(id, DateTimeOffset.UtcNow);
        Reschedule();
    }

    /// 완료 ↔ 미완료. 완료하면 완료 시각을 남기고, 되돌리면 지운다.
    public static void ToggleDone(LocalTodo todo)
    {
        var done = !todo.Done;
        Save(todo with { Done = done, CompletedAt = done ? DateTimeOffset.UtcNow : null });
    }

    /// 리마인더를 재계산해 OS에 건다. 호출부는 UI 스레드에서 불러도 된다 — OS 예약 작업은 워커로 넘긴다.
    public static void Reschedule()
    {
        var snapshot = All();
        lock (Gate)
            _pending = _pending.ContinueWith(_ => TodoReminders.Reschedule(snapshot, DateTimeOffset.UtcNow), TaskScheduler.Default);
    }
}
