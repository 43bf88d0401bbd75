namespace TelsaLor.Core.Update;

/// <summary>배포된 새 버전 하나: 표시 버전, 빌드 번호, 내려받을 주소, 바뀐 점.</summary>
public sealed record AppRelease(string Version, int Build, string Url, string? Notes = null);

/// <summary>갱신 안내 문구.</summary>
public static class UpdateDecision
{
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
