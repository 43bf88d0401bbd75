/*
 * Maps a local message to toast content. The tag is the message id and an empty title falls back
 * to the app name; unanswered asks get choice buttons, or a text box if they have no choices.
 */
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Notifications;

/// <summary>알림 한 건을 토스트 버튼으로 옮긴 값. 아직 답하지 않은 질문이면
/// 선택지 버튼이나 답변 칸을 둡니다.</summary>
public sealed record ToastContent(string Tag, string AppId, string Title, string Body,
                                  IReadOnlyList<string> Choices, bool HighPriority, bool WantsText)
{
    /// <summary>버튼은 최대 5개까지만 둡니다.</summary>
    public const int MaxChoices = 5;

    public static ToastContent For(LocalMessage m)
    {
        var tag = m.MessageId;
        var app = m.AppId;
        var title = string.IsNullOrEmpty(m.Title) ? m.AppName : m.Title!;
        var body = m.Body;
        // A message with eight choices gets the first five; non-ask or already answered messages
        // get none.
        var choices = Answerable(m) ? m.Choices!.Take(MaxChoices).ToList() : new List<string>();
        var priority = m.Priority == "high";
        var wantsText = Open(m) && m.Choices is not { Count: > 0 };
        return new ToastContent(tag, app, title, body, choices, priority, wantsText);
    }

    static bool Answerable(LocalMessage m) => Open(m) && m.Choices is { Count: > 0 };
    static bool Open(LocalMessage m) => m.Kind == "ask" && m.ReplyState == "none";
}
