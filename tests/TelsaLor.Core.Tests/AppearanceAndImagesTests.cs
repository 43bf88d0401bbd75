using TelsaLor.Core.Appearance;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Tests;

/// <summary>강조색 저장 형태, 첨부 이미지 캐시와 실패 분류, 채널 아이콘의 받기 규칙.</summary>
public class AppearanceAndImagesTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), $"telsalor-images-{Guid.NewGuid():N}");

    public void Dispose()
    {
        if (Directory.Exists(_dir)) Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public void Accent_choice_comes_back_from_its_stored_form()
    {
        Assert.Same(AccentPalette.System, AccentPalette.Parse(AccentPalette.System.Stored));
        Assert.Same(AccentPalette.System, AccentPalette.Parse(""));
        Assert.Same(AccentPalette.System, AccentPalette.Parse("#12G456"));

        var blue = AccentPalette.Parse("blue");
        Assert.Equal((AccentKind.Preset, "blue", "블루", "#2563EB", "#5B8DF6"),
            (blue.Kind, blue.Stored, blue.Name, blue.Light.Hex, blue.Dark.Hex));
        Assert.Equal(blue, AccentPalette.Parse(blue.Stored));

        var custom = AccentPalette.Custom(new Rgb(0x14, 0xB8, 0xA6));
        Assert.Equal((AccentKind.Custom, "#14B8A6", "#14B8A6"), (custom.Kind, custom.Stored, custom.Light.Hex));
        Assert.Equal(new Rgb(0x14, 0xB8, 0xA6).Mix(Rgb.White, 0.25), custom.Dark);
        Assert.Equal(custom, AccentPalette.Parse(custom.Stored));
    }

    [Fact]
    public void Image_cache_stores_sweeps_orphans_and_drops_the_oldest_over_the_cap()
    {
        var cache = new ImageCache(_dir);
        Assert.False(cache.Has("m1"));
        cache.SweepOrphans(new HashSet<string>());   // 폴더가 아직 없어도 조용히 지나간다
        cache.Store("m1", new byte[100]);
        cache.Store("m2", new byte[100]);
        cache.Store("m3", new byte[100]);
        Assert.Equal(100, File.ReadAllBytes(cache.PathFor("m1")).Length);
        Assert.NotEqual(cache.PathFor("m1"), cache.PathFor("m2"));

        cache.SweepOrphans(new HashSet<string> { "m1", "m3" });
        Assert.Equal((true, false, true), (cache.Has("m1"), cache.Has("m2"), cache.Has("m3")));

        File.SetLastWriteTimeUtc(cache.PathFor("m3"), DateTime.UtcNow.AddDays(-1));
        cache.EnforceCap(150);
        Assert.Equal((true, false), (cache.Has("m1"), cache.Has("m3")));
        Assert.Equal(100, cache.TotalBytes());
        cache.EnforceCap(100);
        Assert.True(cache.Has("m1"));
    }

    [Fact]
    public void Image_fetch_failure_is_gone_only_for_410()
    {
        Assert.Equal(ImageFetchFailure.Gone, ImageFetch.Classify(410));
        Assert.Equal(ImageFetchFailure.Transient, ImageFetch.Classify(404));
        Assert.Equal(("보관 기간이 지났습니다", "이미지를 불러오지 못했습니다"),
            (ImageFetch.Text(ImageFetchFailure.Gone), ImageFetch.Text(ImageFetchFailure.Transient)));
    }

    [Fact]
    public void Avatar_icon_is_fetched_only_for_image_data_and_web_addresses()
    {
        Assert.True(AvatarSource.CanFetch("data:image/png;base64,AAAA"));
        Assert.True(AvatarSource.CanFetch("HTTPS://cdn.example/a.png"));
        Assert.True(AvatarSource.CanFetch("http://cdn.example/a.png"));
        Assert.False(AvatarSource.CanFetch(null));
        Assert.False(AvatarSource.CanFetch("🔔"));
        Assert.False(AvatarSource.CanFetch("data:text/plain;base64,AAAA"));
        Assert.False(AvatarSource.CanFetch("ftp://cdn.example/a.png"));

        var key = AvatarSource.CacheKey("https://cdn.example/a.png");
        Assert.Matches("^[0-9a-f]{16}$", key);
        Assert.Equal(key, AvatarSource.CacheKey("https://cdn.example/a.png"));
        Assert.NotEqual(key, AvatarSource.CacheKey("https://cdn.example/b.png"));
        Assert.Equal("https://api.example/v1/applications/app1/icon", AvatarSource.IconUrl("https://api.example/", "app1"));
    }
}
