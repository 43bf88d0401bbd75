namespace TelsaLor.App.Services;

using System.Collections.Concurrent;
using System.Net.Http;

using TelsaLor.Core.Local;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

/// <summary>
/// 메시지 첨부 이미지(<see cref="AvatarImages"/>의 메시지판). 디스크 캐시(<see cref="ImageCache"/>)에 있으면
/// 그것을, 없으면 내려받아 캐시에 둔 뒤 보여 준다. 받지 못하면 그 사유(<see cref="ImageFetch.Classify"/>)를
/// 기억해 두고, 다시 시도할 때까지 또 받지 않는다.
/// </summary>
public static class AttachmentImages
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
    private static readonly Dictionary<string, ImageSource> Ready = [];
    private static readonly ConcurrentDictionary<string, ImageFetchFailure> Failed = new();
    private static readonly ConcurrentDictionary<string, byte> InFlight = new();
    private static readonly ConcurrentDictionary<string, string> Urls = new();

    private static DispatcherQueue? _ui;
    private static ImageCache? _cache;

    /// <summary>그림이 준비되거나 받기에 실패했을 때(UI 스레드).</summary>
    public static event EventHandler? Changed;

    public static void Initialize(DispatcherQueue ui, ImageCache cache)
    {
        _ui = ui;
        _cache = cache;
    }

    /// <summary>메시지의 그림을 준비한다. 이미 있거나, 받는 중이거나, 실패를 기억하고 있으면 아무것도 하지 않는다.</summary>
    public static void Ensure(string messageId, string? url)
    {
        if (string.IsNullOrEmpty(url) || _cache is null)
            return;
        Urls[messageId] = url;
        if (Ready.ContainsKey(messageId) || Failed.ContainsKey(messageId))
            return;
        if (!InFlight.TryAdd(messageId, 0))
            return;
        _ = LoadAsync(_cache, messageId, url);
    }

    /// <summary>준비된 그림, 아직이면 null.</summary>
    public static ImageSource? TryGet(string messageId) =>
        Ready.TryGetValue(messageId, out var source) ? source : null;

    /// <summary>받지 못한 사유. 받는 중이거나 준비됐으면 null.</summary>
    public static ImageFetchFailure? FailureOf(string messageId) =>
        Failed.TryGetValue(messageId, out var failure) ? failure : null;

    /// <summary>실패를 잊고 다시 받는다.</summary>
    public static void Retry(string messageId)
    {
        if (!Failed.TryRemove(messageId, out _))
            return;
        Raise();
        if (Urls.TryGetValue(messageId, out var url))
            Ensure(messageId, url);
    }

    /// <summary>살아 있는 메시지의 그림만 남기고 캐시를 상한 아래로 줄인다(백그라운드).</summary>
    public static void Maintain(ISet<string> liveIds)
    {
        if (_cache is not { } cache)
            return;
        _ = Task.Run(() =>
        {
            try
            {
                cache.SweepOrphans(liveIds);
                cache.EnforceCap(ImageCache.DefaultCapBytes);
            }
            catch (Exception ex)
            {
                CrashLog.Write("attachment/maintain", ex);
            }
        });
    }

    private static async Task LoadAsync(ImageCache cache, string messageId, string url)
    {
        try
        {
            if (!cache.Has(messageId))
            {
                using HttpResponseMessage response = await Http.GetAsync(url).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    Fail(messageId, (int)response.StatusCode);
                    return;
                }
                byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (bytes.Length == 0)
                {
                    Fail(messageId, null);
                    return;
                }
                cache.Store(messageId, bytes);
            }
            string path = cache.PathFor(messageId);
            _ = _ui?.TryEnqueue(() =>
            {
                try
                {
                    Ready[messageId] = new BitmapImage { UriSource = new Uri(path) };
                    Changed?.Invoke(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Failed[messageId] = ImageFetchFailure.Transient;
                    CrashLog.Write("attachment/decode", ex);
                    Changed?.Invoke(null, EventArgs.Empty);
                }
            });
        }
        catch (Exception ex)
        {
            // 닿지 못함(시간 초과·연결 실패) — 일시 장애.
            CrashLog.Write("attachment/fetch", ex);
            Fail(messageId, null);
        }
        finally
        {
            _ = InFlight.TryRemove(messageId, out _);
        }
    }

    private static void Fail(string messageId, int? status)
    {
        Failed[messageId] = ImageFetch.Classify(status);
        Raise();
    }

    private static void Raise() => _ = _ui?.TryEnqueue(() => Changed?.Invoke(null, EventArgs.Empty));
}
