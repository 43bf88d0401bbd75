using System.Text.Json;

namespace TelsaLor.Core.Update;

/// <summary>배포된 새 버전 하나: 표시 버전, 빌드 번호, 내려받을 주소, 바뀐 점.</summary>
public sealed record AppRelease(string Version, int Build, string Url, string? Notes = null);

/// <summary>갱신 안내 문구와 판단: 배포 정보 읽기, 안내할지, 수동 확인의 결과.</summary>
public static class UpdateDecision
{
    /// <summary>배포 정보를 받는 경로(API 기준 주소 아래, GET). 본문은 {version, build, url, notes}.</summary>
    public const string ManifestPath = "v1/releases/latest";

    /// <summary>배포 정보 JSON을 읽는다. version·build·url 중 하나라도 없거나 형식이 틀리면 null.</summary>
    public static AppRelease? Parse(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object) return null;
            var version = Text(root, "version");
            var url = Text(root, "url");
            if (version is null || url is null
                || !root.TryGetProperty("build", out var b) || !b.TryGetInt32(out var build))
                return null;
            return new AppRelease(version, build, url, Text(root, "notes"));
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException)
        {
            return null;
        }

        static string? Text(JsonElement o, string name)
            => o.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() is { Length: > 0 } s ? s : null;
    }

    /// <summary>설치된 빌드보다 새 빌드이고, 「나중에」로 넘긴 빌드가 아니면 안내한다.</summary>
    public static bool ShouldOffer(AppRelease release, int installedBuild, int? dismissedBuild)
        => release.Build > installedBuild && release.Build != dismissedBuild;

    /// <summary>수동 확인의 결과: 배포 정보를 못 받았으면 Failed, 새 빌드면 Available, 아니면 UpToDate.
    /// 넘긴 빌드라도 직접 확인하면 있다고 알린다.</summary>
    public static ManualCheckKind ManualCheck(AppRelease? release, int installedBuild)
        => release is null ? ManualCheckKind.Failed
            : release.Build > installedBuild ? ManualCheckKind.Available
            : ManualCheckKind.UpToDate;

    /// <summary>갱신 막대와 알림의 제목.</summary>
    public static string BannerTitle(AppRelease release) => $"새 버전 {release.Version}이(가) 나왔습니다.";

    /// <summary>알림 본문.</summary>
    public static string ToastBody(AppRelease release) => "눌러서 내려받으세요.";

    /// <summary>설정의 「업데이트 확인」 결과 문구.</summary>
    public static string ManualCheckMessage(ManualCheckKind kind, AppRelease? release, string installedVersion, int installedBuild)
        => kind switch
        {
            ManualCheckKind.Available when release is not null =>
                $"새 버전 {release.Version}(빌드 {release.Build})이(가) 있습니다. 지금 버전은 {installedVersion}(빌드 {installedBuild})입니다.",
            ManualCheckKind.Failed => "업데이트를 확인하지 못했습니다. 잠시 뒤 다시 시도해 주세요.",
            _ => $"최신 버전입니다. ({installedVersion}, 빌드 {installedBuild})",
        };
}
