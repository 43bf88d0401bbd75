namespace TelsaLor.Core.Local;

public static class Avatar
{
    /// <summary>연한 파스텔 팔레트.</summary>
    public static IReadOnlyList<string> Palette { get; } =
        ["#FDE7D9", "#DCE8F7", "#E4F1E4", "#F3E6F5", "#FBEFD3", "#E0E7F5"];

    /// <summary>앱 식별자가 같으면 같은 색 — 세션을 넘겨도 흔들리지 않으려고 난수가 아닙니다.</summary>
    public static string ColorFor(string appId)
    {
        uint hash = 17;
        foreach (var ch in appId) unchecked { hash = hash * 31 + ch; }
        return Palette[(int)(hash % (uint)Palette.Count)];
    }

    /// <summary>앱 이름의 첫 글자 — 비면 물음표.</summary>
    public static string InitialOf(string? appName) =>
        string.IsNullOrEmpty(appName) ? "?" : appName[..1];
}
