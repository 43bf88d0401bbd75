/*
 * Turns a flat list of local messages into dated feed sections of thread cards. Messages are
 * grouped by thread, and each group is sorted oldest to newest. Groups are ordered by their latest
 * turn, newest first, and each one becomes a card paired with that latest time. That time then
 * picks the section label. GroupBy keeps first-appearance order, so newer sections come before
 * older ones.
 */
using System.Globalization;
using TelsaLor.Core.Local;

namespace TelsaLor.App.ViewModels;

public static class FeedBuilder
{
    // 스레드 단위 피드 — 스레드마다 한 장. 첫 메시지가 카드 본문이 되고, 이어지는 턴과 내 답은 말풍선으로 쌓인다.
    // 채널이 종료되었으면(ended) 어떤 장에도 답할 수 없다.
    public static IReadOnlyList<FeedSection> Build(IReadOnlyList<LocalMessage> messages, DateTimeOffset now, bool ended = false)
    {
        // A message with a null ThreadId is grouped under its own MessageId, so it becomes a
        // one-turn card. The MessageId tie-break keeps turns with equal timestamps in a stable
        // order.
        var cards = messages
            .GroupBy(m => m.ThreadId ?? m.MessageId, StringComparer.Ordinal)
            .Select(g => g.OrderBy(m => m.CreatedAt).ThenBy(m => m.MessageId, StringComparer.Ordinal).ToList())
            .OrderByDescending(turns => turns[^1].CreatedAt)
            .Select(turns => ToCard(turns, now, ended))
            .ToList();

        // Both the section day and today are taken in local time, so labels follow the user's
        // calendar rather than UTC.
        var today = now.ToLocalTime().Date;
        return cards
            .GroupBy(c => SectionLabel(c.Item2.ToLocalTime().Date, today))
            .Select(g => new FeedSection(g.Key, g.Select(x => x.Item1).ToList()))
            .ToList();
    }

    private static (FeedCard, DateTimeOffset) ToCard(List<LocalMessage> turns, DateTimeOffset now, bool ended)
    {
        // The root is the turn whose MessageId equals its ThreadId, or an unthreaded message. If
        // the local set lacks the root, the earliest turn stands in for it.
        var first = turns.FirstOrDefault(t => t.ThreadId is null || t.MessageId == t.ThreadId) ?? turns[0];
        var last = turns[^1];
        // Only the last turn decides whether a reply is open. It must be an "ask" whose ReplyState
        // is still "none".
        var isOpenAsk = last.Kind == "ask" && last.ReplyState == "none";
        var replyAllowed = isOpenAsk && !ended;
        var choices = last.Choices is { Count: > 0 }
            ? last.Choices.Select(c => new FeedChoice(
                c,
                string.Equals(c, last.MyReply, StringComparison.Ordinal),
                last.MessageId,
                ended)).ToList()
            : new List<FeedChoice>();

        var bubbles = new List<FeedBubble>();
        foreach (var m in turns)
        {
            // The root body is already the card body, so it is skipped here. Each turn's own reply
            // bubble follows that turn's body.
            if (m.MessageId != first.MessageId && !string.IsNullOrEmpty(m.Body)) bubbles.Add(new FeedBubble(m.Body, false));
            if (!string.IsNullOrEmpty(m.MyReply)) bubbles.Add(new FeedBubble(m.MyReply, true));
        }

        var isThread = turns.Any(t => t.Kind == "ask");
        return (new FeedCard(
            first.MessageId,
            isThread,
            KindBadge.For(isThread, first.Priority, last.ReplyState),
            first.Title ?? first.AppName,
            first.Body,
            FormatTime(first.CreatedAt),
            choices,
            bubbles,
            first.Image,
            !string.IsNullOrEmpty(first.Image),
            ImageExpiryCaption.TextFor(first.ImageExpiresAt, now) ?? "",
            replyAllowed,
            replyAllowed ? last.MessageId : null,
            !ended && AskReply.WantsFreeText(last),
            ended && isOpenAsk ? "종료된 채널에는 답할 수 없습니다." : AskReply.Notice(last) ?? "",
            AskReply.OnceCaption(last.ExpiresAt)), last.CreatedAt);
    }

    /// <summary>
    /// For example, if today is the 5th and the day is the 3rd, the gap is 2 days and the label
    /// falls to "M월 d일". A day after today gives a negative gap and also takes the date label.
    /// </summary>
    private static string SectionLabel(DateTime day, DateTime today) => (today - day).Days switch
    {
        0 => "오늘",
        1 => "어제",
        _ => day.ToString("M월 d일", CultureInfo.GetCultureInfo("ko-KR")),
    };

    private static string FormatTime(DateTimeOffset at) =>
        at.ToLocalTime().ToString("tt h:mm", CultureInfo.GetCultureInfo("ko-KR"));
}
