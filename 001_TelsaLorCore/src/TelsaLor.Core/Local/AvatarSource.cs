/*
 * Accepts icon strings that are data-image URIs or http/https addresses (case-insensitive), and
 * builds their hashed cache key and the API icon URL.
 */
namespace TelsaLor.Core.Local;

public static class AvatarSource
{
    public static bool CanFetch(string? appIcon) => appIcon is not null && (
        appIcon.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) ||
        appIcon.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
        appIcon.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

    public static string CacheKey(string appIcon) => Local.CacheKey.For(appIcon);
    /// <summary>
    /// TrimEnd prevents a double slash when apiBase ends in '/'.
    /// </summary>
    public static string IconUrl(string apiBase, string appId) => $"{apiBase.TrimEnd('/')}/v1/applications/{appId}/icon";
}
