/*
 * Keeps channel icon images cached on disk and in memory for the UI. Prime takes the current
 * channel list, drops memory images whose cache key changed, starts a background load for each
 * channel not yet ready or failed, and sweeps disk files no longer referenced. LoadAsync reads the
 * file from disk or downloads it, then on the UI dispatcher builds a bitmap, stores it in Ready
 * and raises Changed so views call TryGet again. Failed remembers keys that could not be fetched
 * or decoded until ForgetFailure clears them, and InFlight stops one key from loading twice at
 * once. Initialize must run first to set the dispatcher, API base and cache directory.
 */
namespace TelsaLor.App.Services;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using TelsaLor.Core.Local;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

/// <summary>아이콘을 받아 둘 채널 하나: 채널 ID와 서버의 아이콘 값.</summary>
public sealed record AvatarRef(string AppId, string? Icon);

public static class AvatarImages
{
    /// <summary>
    /// One shared client for all downloads; a request past 15 seconds throws and ends in
    /// LoadAsync's catch, which marks the key failed.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };
    /// <summary>
    /// Keyed by app ID; the stored cache key lets Prime see when a channel's icon value has changed
    /// and drop the stale image.
    /// </summary>
    private static readonly Dictionary<string, (string Key, ImageSource Source)> Ready = [];
    /// <summary>
    /// Failed and InFlight are keyed by cache key and used as sets, so the byte value means
    /// nothing; they are concurrent because background continuations write them.
    /// </summary>
    private static readonly ConcurrentDictionary<string, byte> Failed = new();
    private static readonly ConcurrentDictionary<string, byte> InFlight = new();

    /// <summary>
    /// Until Initialize sets this, the null-conditional enqueue in LoadAsync skips the UI step, so
    /// a downloaded file never reaches Ready.
    /// </summary>
    private static DispatcherQueue? _ui;
    private static string _apiBase = "";
    private static string _dir = "";

    /// <summary>
    /// Raised on the UI thread after each new image is added to Ready; it carries no app ID, so
    /// listeners re-query.
    /// </summary>
    public static event EventHandler? Changed;

    private static string CacheDir => _dir;

    public static void Initialize(DispatcherQueue ui, string apiBase, string cacheDir)
    {
        _ui = ui;
        _apiBase = apiBase;
        _dir = cacheDir;
    }

    /// <summary>Null until the file is on disk — callers show <see cref="AvatarFallback"/>.</summary>
    public static ImageSource? TryGet(string appId) =>
        Ready.TryGetValue(appId, out var e) ? e.Source : null;

    /// <summary>Reconcile memory and the directory against the current channels.</summary>
    public static void Prime(IEnumerable<AvatarRef> channels)
    {
        // live is the set of cache keys whose files the sweep keeps; wanted maps each fetchable
        // app ID to its key.
        HashSet<string> live = new(StringComparer.Ordinal);
        Dictionary<string, string> wanted = new(StringComparer.Ordinal);
        foreach (AvatarRef c in channels)
        {
            if (!AvatarSource.CanFetch(c.Icon))
                continue;
            string key = AvatarSource.CacheKey(c.Icon);
            _ = live.Add(key);
            // A later entry with the same app ID overwrites the earlier one's key.
            wanted[c.AppId] = key;
        }

        // Drop a memory image whose key is gone.
        foreach (string appId in Ready.Where(e => !wanted.TryGetValue(e.Key, out string? k) || k != e.Value.Key).Select(e => e.Key).ToList())
            _ = Ready.Remove(appId);

        foreach ((string appId, string key) in wanted)
        {
            // Skipped if the image is already in memory, or if this key failed before and
            // ForgetFailure has not cleared it.
            if (Ready.ContainsKey(appId) || Failed.ContainsKey(key))
                continue;
            // TryAdd returns false when a load for this key is already running, so a second
            // channel sharing that key is skipped on this pass.
            if (!InFlight.TryAdd(key, 0))
                continue;
            // Not awaited; LoadAsync catches its own exceptions and clears InFlight itself.
            _ = LoadAsync(appId, key);
        }

        // Walks the cache directory; the set is already computed, so nothing waits on this.
        _ = Task.Run(() => Sweep(live));
    }

    /// <summary>Let a later, changed art try again after its bytes failed once.</summary>
    public static void ForgetFailure(string? icon)
    {
        // Clears the failure memo only for fetchable icons, so the next Prime tries that key
        // again.
        if (AvatarSource.CanFetch(icon))
            _ = Failed.TryRemove(AvatarSource.CacheKey(icon), out _);
    }

    private static async Task LoadAsync(string appId, string key)
    {
        try
        {
            // If the file is already on disk, the network is skipped and the image is built from
            // the cached file.
            string path = Path.Combine(CacheDir, $"{key}.png");
            if (!File.Exists(path))
            {
                // The download URL is built from the app ID, while the file is named by the cache
                // key.
                string url = AvatarSource.IconUrl(_apiBase, appId);
                using HttpResponseMessage response = await Http.GetAsync(url).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // A non-success status is remembered as a failure and nothing is written.
                    Failed[key] = 0;
                    return;
                }

                byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                // An empty body counts as a failure, so a zero-byte .png is never created.
                if (bytes.Length == 0)
                {
                    Failed[key] = 0;
                    return;
                }
                _ = Directory.CreateDirectory(CacheDir);
                // The bytes go to a .tmp file first and are then moved over the final name, so the
                // .png path only ever appears with its full contents.
                string tmp = path + ".tmp";
                await File.WriteAllBytesAsync(tmp, bytes).ConfigureAwait(false);
                File.Move(tmp, path, overwrite: true);
            }
            // The BitmapImage has to be created on the UI thread, so decoding and the Ready update
            // are queued there.
            _ = _ui?.TryEnqueue(() =>
            {
                try
                {
                    // DecodePixelWidth 128 makes the image decode at 128 pixels wide whatever the
                    // source size; the image is read from the local file by path.
                    BitmapImage bmp = new() { DecodePixelWidth = 128, UriSource = new Uri(path) };
                    Ready[appId] = (key, bmp);
                    Changed?.Invoke(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // A file taken in a half-written state — memoised so nothing retries.
                    Failed[key] = 0;
                    CrashLog.Write("avatar/decode", ex);
                }
            });
        }
        catch (Exception ex)
        {
            // Any network or file error is logged and the key marked failed, which blocks retries
            // until ForgetFailure.
            Failed[key] = 0;
            CrashLog.Write("avatar/fetch", ex);
        }
        finally
        {
            // Runs when the download or disk check and the enqueue finish, which can be before the
            // UI callback has built the bitmap.
            _ = InFlight.TryRemove(key, out _);
        }
    }

    /// <summary>
    /// Deletes every .png whose name without extension is not a live key; with live = {"a1"},
    /// "a1.png" stays and "b2.png" is removed. An error is logged and ends the sweep.
    /// </summary>
    private static void Sweep(HashSet<string> live)
    {
        try
        {
            if (!Directory.Exists(CacheDir))
                return;
            // ToList takes a snapshot of the listing before any file is deleted.
            foreach (string file in Directory.EnumerateFiles(CacheDir, "*.png").ToList())
            {
                if (!live.Contains(Path.GetFileNameWithoutExtension(file)))
                    File.Delete(file);
            }
        }
        catch (Exception ex)
        {
            CrashLog.Write("avatar/sweep", ex);
        }
    }
}
