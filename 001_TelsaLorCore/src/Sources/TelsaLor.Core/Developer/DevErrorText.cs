/*
 * Turns a status and optional code into a failure message, and flags plan-limit failures.
 */
namespace TelsaLor.Core.Developer;

/// <summary>개발자 화면의 실패 문구 — 왜 실패했는지와 다음 행동.</summary>
public static class DevErrorText
{
    /// <summary>
    /// Arms match top to bottom: 429 with quota_exceeded beats plain 429; unmatched cases show the
    /// code, else the status.
    /// </summary>
    public static string Message(int status, string? code) => (status, code) switch
    {
        (403, "plan_expired")      => "무료 체험이 끝났습니다. 요금제를 고르면 다시 보낼 수 있습니다.",
        (429, "quota_exceeded")    => "발송 한도에 도달했습니다. 요금제를 올리거나 한도가 풀릴 때까지 기다리십시오.",
        (429, _)                   => "요청이 너무 잦습니다. 잠시 후 다시 시도하십시오.",
        (404, _)                   => "채널을 찾지 못했습니다.",
        (>= 500, _)                => "서버에 문제가 있습니다. 잠시 후 다시 시도하십시오.",
        _                          => "요청을 처리하지 못했습니다. (" + (code ?? status.ToString()) + ")"
    };

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so only the two plan pairs return true.
    /// </summary>
    public static bool IsPlan(int status, string? code)
        => status == 403 && code == "plan_expired" || status == 429 && code == "quota_exceeded";
}
