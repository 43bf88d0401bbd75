// TelsaLor API 서버의 로컬 대역 — 새 버전 배포 정보(앱의 업데이트 확인이 읽는 것).
// 배포 정보는 JSON 파일 하나({"version", "build", "url", "notes"})를 그대로 내보낸다.
// 파일 경로: 인자 --release-manifest <경로> 또는 환경 변수 TELSALOR_RELEASE_MANIFEST.
// 둘 다 없거나 파일이 없으면 404다(앱은 확인 실패로 본다). 파일은 요청마다 다시 읽는다.
using TelsaLor.Core.Update;
using static TelsaLor.Server.Http;

namespace TelsaLor.Server;

internal static class ReleaseManifest
{
    public static void Map(WebApplication app)
    {
        var path = app.Configuration["release-manifest"] is { Length: > 0 } arg ? arg
            : app.Configuration["TELSALOR_RELEASE_MANIFEST"];

        app.MapGet(UpdateDecision.ManifestPath, () => string.IsNullOrEmpty(path) || !File.Exists(path)
            ? Error(new ApiError(404, "not_found", "배포 정보가 없습니다."))
            : Results.Text(File.ReadAllText(path), "application/json"));
    }
}
