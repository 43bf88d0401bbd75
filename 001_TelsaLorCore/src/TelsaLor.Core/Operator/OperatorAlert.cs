using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>Pure decisions behind the counter-alert: tags, count maps, and which changes are new arrivals.</summary>
public static class OperatorAlert
{
    /// <summary>Tags are per-application so a later counter-alert for another app never silently replaces this one.</summary>
    public static string NotificationTag(string appId) => "oprep-" + appId;

    /// <summary>Current state as <c>applicationId</c> to unseen count.</summary>
    public static IReadOnlyDictionary<string, int> Counts(IReadOnlyList<OperatorUnseenChannel> channels)
    {
        var map = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (var c in channels) map[c.ApplicationId] = c.Count;
        return map;
    }

    /// <summary>Current state as <c>messageId</c> to unseen count — keeps per-thread counts even when one channel holds several threads.</summary>
    public static IReadOnlyDictionary<string, int> MessageCounts(IReadOnlyList<OperatorUnseenChannel> channels)
    {
        var map = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (var c in channels)
            foreach (var m in c.Messages) map[m.MessageId] = m.Count;
        return map;
    }

    /// <summary>
    /// Channels whose unseen count rose since the last observation. Nothing alerts on the first observation —
    /// pre-existing unseen replies must not fire a scorched-earth alert the moment a session appears.
    /// </summary>
    public static IReadOnlyList<OperatorUnseenChannel> NewlyArrived(
        bool primed, IReadOnlyDictionary<string, int> previous, IReadOnlyList<OperatorUnseenChannel> current)
    {
        if (!primed) return Array.Empty<OperatorUnseenChannel>();
        return current.Where(c => c.Count > (previous.TryGetValue(c.ApplicationId, out var p) ? p : 0)).ToList();
    }

    /// <summary>Route target for a click: the channel with the most recent reply activity.</summary>
    public static (string ApplicationId, string MessageId)? LatestTarget(IReadOnlyList<OperatorUnseenChannel> channels)
    {
        OperatorUnseenChannel? best = null;
        foreach (var c in channels)
            if (best is null || c.LatestAt > best.LatestAt) best = c;
        return best is null ? null : (best.ApplicationId, best.LatestMessageId);
    }
}
