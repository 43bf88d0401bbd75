namespace TelsaLor.Core.Local;

/// <summary>오프라인 본문 폴백 이미지 실패 모델(스펙 `briraria-spec/offline-body-fallback.md`, 정본 §4).</summary>
public static class ImageFetch
{
    public const string GoneText = "보관 기간이 지났습니다";
    public const string TransientText = "이미지를 불러오지 못했습니다";
    public const string RetryText = "다시 시도";

    /// <summary>상태 코드로 분류한다(정본 §3-3): 410이면 보관 만료, 그 외와 코드가 없는(전송 실패)
    /// 경우는 일시 장애다.</summary>
    public static ImageFetchFailure Classify(int? statusCode)
        => statusCode == 410 ? ImageFetchFailure.Gone : ImageFetchFailure.Transient;

    public static string Text(ImageFetchFailure f)
        => f == ImageFetchFailure.Gone ? GoneText : TransientText;
}

/// <summary>다운로드 이미지의 만료 캡션(정본 §6).</summary>
public static class ImageExpiryCaption
{
    public enum Kind
    {
        Today,
        Tomorrow
    }

    /// <summary>만료까지 24시간 이내일 때 경계(오늘/내일, 로컬 자정)로 분류 — 그 외와 이미 만료된
    /// 경우는 캡션 없음(<paramref name="now"/>는 호출 시각).</summary>
    public static Kind? KindOf(DateTimeOffset? expiresAt, DateTimeOffset now)
    {
        if (expiresAt is not { } at)
            return null;
        var remaining = at - now;
        if (remaining <= TimeSpan.Zero || remaining > TimeSpan.FromHours(24))
            return null;
        var tomorrow = now.ToLocalTime().Date.AddDays(1);
        return at.ToLocalTime().DateTime < tomorrow ? Kind.Today : Kind.Tomorrow;
    }

    public static string Text(Kind kind)
        => kind == Kind.Today ? "오늘까지 볼 수 있습니다" : "내일까지 볼 수 있습니다";

    public static string? TextFor(DateTimeOffset? expiresAt, DateTimeOffset now)
        => KindOf(expiresAt, now) is { } k ? Text(k) : null;
}
