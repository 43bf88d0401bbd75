namespace TelsaLor.Core.Developer;

/// <summary>개발자 허브·문서의 주소.</summary>
public static class DeveloperLinks
{
    public sealed record Doc(string? Slug, string Title, string Subtitle)
    {
        /// <summary>슬러그가 없는 첫 문서는 quickstart로 부른다.</summary>
        public string Id => Slug ?? "quickstart";
    }

    /// <summary>문서 목록.</summary>
    public static IReadOnlyList<Doc> Docs { get; } =
    [
        new(null,           "5분 만에 첫 알림", "빠른 시작"),
        new("subscribe",    "구독 링크·QR",     "고객을 연결하는 법"),
        new("send",         "발송 API",         "필드·대상 지정"),
        new("images",       "이미지 첨부",      "업로드·링크"),
        new("scheduled",    "예약 발송",        "운영자 앱 전용"),
        new("status",       "전달 상태",        "읽음·응답 확인")
    ];

    public const string Production = "https://www.telsalor.example";

    /// <summary>envOverride가 http(s) 절대 주소면 그것을, 아니면 운영 주소를 쓴다.</summary>
    public static Uri WebBase(string? envOverride)
        => Uri.TryCreate(envOverride?.Trim(), UriKind.Absolute, out var u) && u.Scheme is "http" or "https"
          ? u
          : new Uri(Production);

    /// <summary>문서 주소는 서버 주소의 authority에 /docs/{slug}와 선택적 ?embed=1을 붙인 것이다.</summary>
    public static Uri DocUrl(Uri webBase, string? slug, bool embed = true)
    {
        var u = webBase.GetLeftPart(UriPartial.Authority) + "/docs" + (slug is null ? "" : "/" + slug);
        return new Uri(embed ? u + "?embed=1" : u);
    }

    /// <summary>연동 가이드의 마크다운 원본 주소.</summary>
    public static Uri GuideUrl(Uri webBase) => new(webBase.GetLeftPart(UriPartial.Authority) + "/telsalor-integration.md");

    /// <summary>문서 시트의 이탈 감지 — 같은 호스트·포트의 /docs 또는 /docs/ 아래만 안으로 본다. 접두 /docs만 보면 /docs-evil 같은 형제 경로도 통과한다.</summary>
    public static bool IsInsideDocs(Uri url, Uri webBase)
        => string.Equals(url.Host, webBase.Host, StringComparison.OrdinalIgnoreCase) && url.Port == webBase.Port
           && (url.AbsolutePath == "/docs" || url.AbsolutePath.StartsWith("/docs/", StringComparison.Ordinal));
}
