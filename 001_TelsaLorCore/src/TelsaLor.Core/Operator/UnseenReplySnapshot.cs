/*
 * Adds recipients who replied but have no ack to the previous set, compared ordinally; this method
 * never removes ids.
 */
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>답을 보냈지만 아직 확인되지 않은 수신자 식별자를 이전 목록에 더합니다.</summary>
public static class UnseenReplySnapshot
{
    public static IReadOnlySet<string> Merge(IReadOnlySet<string> previous,
                                             IReadOnlyList<ConsoleRecipient> recipients)
    {
        // Copies previous, so the caller's set stays unchanged.
        var unseen = new HashSet<string>(previous, StringComparer.Ordinal);
        foreach (var r in recipients)
        {
            if (r.RepliedAt is not null && r.AckAt is null)
                unseen.Add(r.Id);
        }
        return unseen;
    }
}
