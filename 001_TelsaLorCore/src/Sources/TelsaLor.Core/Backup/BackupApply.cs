using TelsaLor.Core.Local;
using System.Linq;

namespace TelsaLor.Core.Backup;

/// <summary>
/// Counts are tallied in Plan. Rows folded away by DedupeById appear in none of them.
/// </summary>
public sealed record BackupCounts(int Added = 0, int Updated = 0, int Skipped = 0, int Deleted = 0)
{
    /// <summary>추가·갱신·건너뜀의 합 — 삭제는 세지 않는다.</summary>
    public int Total => Added + Updated + Skipped;
}

/// <summary>
/// Deletes holds ids of local items to remove and is filled only in Replace mode.
/// </summary>
public sealed record BackupImportPlan<T>(IReadOnlyList<T> Upserts, IReadOnlyList<string> Deletes, BackupCounts Counts);

/// <summary>병합/바꾸기 순수 규칙.
/// id는 대소문자까지 그대로 키로 쓴다.</summary>
public static class BackupApply
{
    /// <summary>디코딩에서 탈락한 행 수(droppedAtDecode)는 Skipped에 더하고,
    /// 그 id들(droppedIdsAtDecode)은 바꾸기에서 지우지 않는다.</summary>
    public static BackupImportPlan<LocalDDay> DDays(IReadOnlyList<BackupDDay> incoming, IReadOnlyList<LocalDDay> current,
        IReadOnlyDictionary<string, DateTimeOffset> tombstones, BackupMode mode, DateTimeOffset now,
        int droppedAtDecode = 0, IReadOnlyList<string>? droppedIdsAtDecode = null)
    {
        // Conversion runs first so that failed rows join the skipped count and the unreadable set
        // before planning. The lambdas tell Plan how to read the id and timestamp and how to
        // restamp a record with a with-copy.
        var conv = Convert(incoming, d => d.ToDDay(), d => d.Id, droppedAtDecode, droppedIdsAtDecode);
        return Plan(conv.items, current, tombstones, mode, now, conv.skipped, conv.unreadable,
            d => d.Id, (d, at) => d with { UpdatedAt = at }, d => d.EffectiveUpdatedAt);
    }

    public static BackupImportPlan<LocalTodo> Todos(IReadOnlyList<BackupTodo> incoming, IReadOnlyList<LocalTodo> current,
        IReadOnlyDictionary<string, DateTimeOffset> tombstones, BackupMode mode, DateTimeOffset now,
        int droppedAtDecode = 0, IReadOnlyList<string>? droppedIdsAtDecode = null)
    {
        var conv = Convert(incoming, t => t.ToTodo(), t => t.Id, droppedAtDecode, droppedIdsAtDecode);
        return Plan(conv.items, current, tombstones, mode, now, conv.skipped, conv.unreadable,
            t => t.Id, (t, at) => t with { UpdatedAt = at }, t => t.EffectiveUpdatedAt);
    }

    /// <summary>들어온 항목으로 업서트·삭제·건수를 만든다. unreadable(디코딩·변환에서 탈락한 id)은 바꾸기에서도 지우지 않는다.</summary>
    static BackupImportPlan<T> Plan<T>(List<T> items, IReadOnlyList<T> current, IReadOnlyDictionary<string, DateTimeOffset> tombstones,
        BackupMode mode, DateTimeOffset now, int skipped, HashSet<string> unreadable, Func<T, string> id, Func<T, DateTimeOffset, T> stamp, Func<T, DateTimeOffset> updatedAt) where T : class
    {
        // Deduplication runs before counting. For rows a(old), b, a(new), only a(new) and b are
        // planned, with a kept in its first position.
        items = DedupeById(items, id);
        // current must hold ids that are unique under ordinal comparison, or ToDictionary throws.
        var byId = current.ToDictionary(id, x => x, StringComparer.Ordinal);
        var upserts = new List<T>(items.Count);
        var added = 0; var updated = 0;
        foreach (var item in items)
        {
            var key = id(item);
            if (mode == BackupMode.Merge)
            {
                // A tombstone at or after the row's timestamp wins, so a deletion at 10:00 skips a
                // row updated at 10:00. Replace mode never consults tombstones.
                if (tombstones.TryGetValue(key, out var deletedAt) && deletedAt >= updatedAt(item)) { skipped++; continue; }
                if (byId.TryGetValue(key, out var cur))
                {
                    if (updatedAt(item) <= updatedAt(cur)) { skipped++; continue; } // 로컬이 같거나 더 새 것(벽시계 타이는 로컬 우선 — 결정적)
                    updated++;
                }
                else added++;
                upserts.Add(item);
            }
            else
            {
                // Replace counts any existing id as updated, even when its content is unchanged.
                if (byId.ContainsKey(key)) updated++; else added++;
                upserts.Add(stamp(item, now)); // 바꾸기는 항목을 지금 들어온 새것으로 간주
            }
        }
        var deletes = new List<string>();
        if (mode == BackupMode.Replace)
        {
            // The comparison is ordinal, so an incoming "a1" does not keep a local "A1".
            var incomingIds = items.Select(id).ToHashSet(StringComparer.Ordinal);
            foreach (var cur in current)
            {
                var curId = id(cur);
                // 파일에 없는 것만 뺀다 — 읽지 못한 행(unreadable)은 "파일에서 제거됨"이 아니므로 지우지 않는다.
                if (!incomingIds.Contains(curId) && !unreadable.Contains(curId)) deletes.Add(curId);
            }
        }
        return new(upserts, deletes, new BackupCounts(Added: added, Updated: updated, Skipped: skipped, Deleted: deletes.Count));
    }

    /// <summary>같은 id의 여러 줄을 마지막 줄 하나로 접는다 — 자리는 첫 등장 위치를 지킨다.</summary>
    static List<T> DedupeById<T>(List<T> items, Func<T, string> id)
    {
        var order = new List<string>();
        var byId = new Dictionary<string, T>(StringComparer.Ordinal);
        foreach (var item in items)
        {
            var key = id(item);
            // Only the first sighting records the position. Later rows overwrite the stored value,
            // so the last row wins.
            if (!byId.ContainsKey(key)) order.Add(key);
            byId[key] = item;
        }
        return order.Select(k => byId[k]).ToList();
    }

    // 변환에 실패한 행은 건너뛴 수에 더하고 그 id를 읽지 못한 id로 모은다.
    static (List<T> items, int skipped, HashSet<string> unreadable) Convert<TDto, T>(IReadOnlyList<TDto> incoming, Func<TDto, T?> convert, Func<TDto, string> dtoId, int droppedAtDecode, IReadOnlyList<string>? droppedIdsAtDecode) where T : class
    {
        var skipped = droppedAtDecode;
        // Ids from decode failures and conversion failures are lowercased with the invariant
        // culture before they are stored.
        var unreadable = new HashSet<string>((droppedIdsAtDecode ?? Array.Empty<string>()).Select(Normalize), StringComparer.Ordinal);
        var items = new List<T>(incoming.Count);
        foreach (var dto in incoming)
        {
            var item = convert(dto);
            // A null conversion result counts as one skip, and its id is recorded as unreadable.
            if (item is null) { skipped += 1; unreadable.Add(Normalize(dtoId(dto))); }
            else items.Add(item);
        }
        return (items, skipped, unreadable);
    }

    static string Normalize(string id) => id.ToLowerInvariant();
}
