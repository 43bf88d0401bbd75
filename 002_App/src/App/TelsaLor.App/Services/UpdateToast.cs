using System.Diagnostics.CodeAnalysis;

namespace TelsaLor.App.Services;

/// <summary>갱신 알림(토스트)이 실어 보내는 클릭 인수: 내려받을 주소 하나.</summary>
public static class UpdateToast
{
    const string ActionKey = "action";
    const string ActionValue = "update";
    const string UrlKey = "url";

    public static IDictionary<string, string> Arguments(string url) => new Dictionary<string, string>
    {
        [ActionKey] = ActionValue,
        [UrlKey] = url,
    };

    public static bool TryParse(IDictionary<string, string> args, [NotNullWhen(true)] out string? url)
    {
        url = null;
        if (!args.TryGetValue(ActionKey, out var a) || a != ActionValue) return false;
        if (!args.TryGetValue(UrlKey, out var u) || string.IsNullOrEmpty(u)) return false;
        url = u;
        return true;
    }
}
