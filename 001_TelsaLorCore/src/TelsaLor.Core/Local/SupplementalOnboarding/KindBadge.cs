/*
 * Picks a card's badge kind from whether it is an ask, its priority and its reply state.
 */
namespace TelsaLor.Core.Local;

/// <summary>카드 종류 배지(정본 §6).</summary>
public static class KindBadge
{
    public static CardKind For(bool isAsk, string? priority, string? replyState)
    {
        if (!isAsk)
            return priority == "high" ? CardKind.NoticeHigh : CardKind.Notice;
        // Asks ignore priority, and a null or unrecognised reply state falls back to Ask.
        return replyState switch
        {
            "answered" => CardKind.Answered,
            "expired" => CardKind.Expired,
            _ => CardKind.Ask,
        };
    }
}
