using System.Diagnostics.CodeAnalysis;

namespace TelsaLor.Core.Notifications;

/// <summary>리마인더 알림(토스트)이 실어 보내는 클릭 인수 — Kind/ItemId로만 왕복합니다.</summary>
public sealed record ReminderToastArgs(ReminderKind Kind, string ItemId)
{
    const string KindKey = "kind";
    const string TodoKey = "todo";
    const string DDayKey = "dday";

    /// <summary>토스트가 실어 보낸 인수를 도메인 타입으로 복원합니다.
    /// kind가 todo/dday 중 하나이고 자기 이름의 item이 있어야 성공합니다. 그 밖의
    /// 클릭은 실패로 돌려 조용히 무시합니다.</summary>
    public static bool TryParse(IDictionary<string, string> args,
                                [NotNullWhen(true)] out ReminderToastArgs? parsed)
    {
        parsed = null;
        if (!args.TryGetValue(KindKey, out var kindValue)) return false;
        var (itemKey, kind) = kindValue switch
        {
            TodoKey => (TodoKey, ReminderKind.Todo),
            DDayKey => (DDayKey, ReminderKind.DDay),
            _ => ((string?)null, ReminderKind.Todo),
        };
        if (itemKey is null || !args.TryGetValue(itemKey, out var itemId) || string.IsNullOrEmpty(itemId)) return false;
        parsed = new ReminderToastArgs(kind, itemId);
        return true;
    }
}
