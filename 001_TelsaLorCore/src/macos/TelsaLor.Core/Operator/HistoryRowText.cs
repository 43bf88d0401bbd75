namespace TelsaLor.Core.Operator;

/// <summary>
/// Text pair for a history row. The title is optional: when it is present and
/// non-empty it is the primary line and the body preview becomes the secondary
/// line; otherwise the body preview is the primary line.
/// </summary>
public static class HistoryRowText
{
    public static string Primary(string? title, string bodyPreview) => NonEmpty(title) ?? bodyPreview;

    public static string? Secondary(string? title, string bodyPreview) =>
        NonEmpty(title) is null ? null : NonEmpty(bodyPreview);

    private static string? NonEmpty(string? s) =>
        string.IsNullOrWhiteSpace(s) ? null : s;
}
