/*
 * Wraps a lazily created settings file in static accessors that catch every exception, write it to
 * the crash log and fall back to null or a no-op, so a disk failure never reaches callers. The
 * last-seen store builds a per-app key and keeps each timestamp as round-trip text through those
 * same accessors.
 */
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;

namespace TelsaLor.App.Services;

/// 앱 설정 저장소(%LocalAppData%\EosNoti\settings.json, 평문). WinAppSDK 불필요.
public static class LocalSettings
{
    /// <summary>
    /// The file object is built on the first access to Value. If its constructor throws, Lazy keeps
    /// that exception and rethrows it on later accesses, and each accessor below catches it the
    /// same way.
    /// </summary>
    private static readonly Lazy<SettingsFile> Store = new(() => new SettingsFile(AppPaths.SettingsFile));

    // 디스크 오류가 앱을 죽이지 않게 방어
    public static string? GetString(string key)
    {
        try { return Store.Value.GetString(key); }
        catch (Exception e) { CrashLog.Write("settings/get", e); return null; }
    }

    /// <summary>
    /// A null result can come from a failed read as well as from whatever the file returns for the
    /// key.
    /// </summary>
    public static int? GetInt(string key)
    {
        try { return Store.Value.GetInt(key); }
        catch (Exception e) { CrashLog.Write("settings/get", e); return null; }
    }

    public static void Set(string key, string value)
    {
        try { Store.Value.Set(key, value); }
        catch (Exception e) { CrashLog.Write("settings/set", e); }
    }

    public static void Set(string key, int value)
    {
        try { Store.Value.Set(key, value); }
        catch (Exception e) { CrashLog.Write("settings/set", e); }
    }

    public static void Remove(string key)
    {
        try { Store.Value.Remove(key); }
        catch (Exception e) { CrashLog.Write("settings/remove", e); }
    }
}

/// 앱 전용 마지막 확인 시점 저장소. 키는 mychannel.lastseen.{appId}.
public sealed class LocalSettingsLastSeen : ILastSeenStore
{
    private static string Key(string appId) => "mychannel.lastseen." + appId;

    public DateTimeOffset? Get(string appId)
    {
        try
        {
            var raw = LocalSettings.GetString(Key(appId));
            // A missing or unparseable value yields null instead of throwing. RoundtripKind keeps
            // the offset written by Set.
            return raw != null && DateTimeOffset.TryParse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var parsed)
                ? parsed : null;
        }
        catch (Exception e) { CrashLog.Write("lastseen/get", e); return null; }
    }

    public void Set(string appId, DateTimeOffset at)
    {
        // The "o" format writes full precision with the offset, so Get's invariant-culture parse
        // restores the same instant.
        try { LocalSettings.Set(Key(appId), at.ToString("o", System.Globalization.CultureInfo.InvariantCulture)); }
        catch (Exception e) { CrashLog.Write("lastseen/set", e); }
    }
}
