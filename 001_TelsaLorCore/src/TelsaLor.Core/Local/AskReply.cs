/*
 * Decides the reply UI for local messages: text can be sent only if it has non-whitespace
 * characters, unanswered asks with no choices take free text, and expired asks get a notice.
 */
using System.Globalization;

namespace TelsaLor.Core.Local;

public static class AskReply
{
    static readonly CultureInfo Korean = CultureInfo.GetCultureInfo("ko-KR");

    public static bool CanSend(string text) => !string.IsNullOrWhiteSpace(text);

    /// <summary>선택지가 없는 미응답 질문이면 자유 답변을 받습니다.</summary>
    public static bool WantsFreeText(LocalMessage m) =>
        m.Kind == "ask" && m.ReplyState == "none" && m.Choices is not { Count: > 0 };

    public static string? Notice(LocalMessage m) =>
        m.Kind == "ask" && m.ReplyState == "expired" ? "응답 기간이 만료되었습니다." : null;

    /// <summary>
    /// The date is formatted in ko-KR, so tt becomes the Korean AM/PM marker; with no expiry only
    /// the one-reply rule is shown.
    /// </summary>
    public static string OnceCaption(DateTimeOffset? expiresAt) =>
        expiresAt is { } e
            ? e.ToLocalTime().ToString("M월 d일 tt h:mm", Korean) + "까지 · 응답은 1회만 보낼 수 있습니다"
            : "응답은 1회만 보낼 수 있습니다";
}
