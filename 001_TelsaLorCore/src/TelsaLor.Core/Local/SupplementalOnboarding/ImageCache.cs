namespace TelsaLor.Core.Local;

/// <summary>메시지 이미지 디스크 캐시(Core) — 오프라인 fallback(스펙 §3-2).</summary>
public sealed class ImageCache
{
    public const long DefaultCapBytes = 200L * 1024 * 1024;

    private const string Extension = ".img";

    private readonly string _dir;

    public ImageCache(string directory) => _dir = directory;

    /// <summary>메시지 ID의 캐시 키(<see cref="CacheKey.For"/>)로 만든 파일 경로.</summary>
    public string PathFor(string messageId)
        => Path.Combine(_dir, CacheKey.For(messageId) + Extension);

    public bool Has(string messageId) => File.Exists(PathFor(messageId));

    /// <summary>원자적 저장: 쓰기 → 이동. 프로세스가 죽어도 <see cref="Has"/>의 진실성은 유지된다.</summary>
    public void Store(string messageId, byte[] bytes)
    {
        Directory.CreateDirectory(_dir);
        var path = PathFor(messageId);
        var tmp = path + ".tmp";
        File.WriteAllBytes(tmp, bytes);
        File.Move(tmp, path, overwrite: true);
    }

    /// <summary>고아 정리(스펙 §3-2): <paramref name="keepIds"/>에 없는 엔트리 삭제.</summary>
    public void SweepOrphans(ISet<string> keepIds)
    {
        var keepNames = new HashSet<string>(keepIds.Select(CacheKey.For), StringComparer.Ordinal);
        foreach (var file in Files())
        {
            if (!keepNames.Contains(Path.GetFileNameWithoutExtension(file)))
                TryDelete(file);
        }
    }

    /// <summary>용량 상한(스펙 §3-2): 총량이 <paramref name="maxBytes"/> 이하가 될 때까지 오래된 순으로
    /// 삭제.</summary>
    public void EnforceCap(long maxBytes)
    {
        var files = Files().Select(f => new FileInfo(f)).Where(f => f.Exists)
            .OrderBy(f => f.LastWriteTimeUtc).ToList();
        var total = files.Sum(f => f.Length);
        foreach (var f in files)
        {
            if (total <= maxBytes)
                break;
            var len = f.Length;
            TryDelete(f.FullName);
            total -= len;
        }
    }

    public long TotalBytes()
        => Files().Sum(f =>
        {
            try
            {
                return new FileInfo(f).Length;
            }
            catch (IOException)
            {
                return 0L;
            }
        });

    // 디렉토리가 없거나 열거 중 I/O 오류가 나면 빈 목록 — 캐시는 best-effort다.
    private IEnumerable<string> Files()
    {
        if (!Directory.Exists(_dir))
            return [];
        try
        {
            return Directory.EnumerateFiles(_dir, "*.img").ToList();
        }
        catch (IOException)
        {
            return [];
        }
    }

    private static void TryDelete(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
