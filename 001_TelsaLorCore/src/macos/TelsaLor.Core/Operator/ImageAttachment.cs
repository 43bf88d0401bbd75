namespace TelsaLor.Core.Operator;

// Image-attachment limits, pasted-URL normalization and attachment state.
// Pure & UI-free.
public static class ImageAttachment
{
    // Images are scaled to at most 1600px, JPEG quality 0.8 with a 0.6
    // fallback, at most 2 MB.
    public const int MaxPixel = 1600;
    public const double Quality = 0.8;
    public const double FallbackQuality = 0.6;
    public const int MaxBytes = 2 * 1024 * 1024;

    // Normalizes a user-provided/pasted image URL: http(s)-only, trimmed,
    // absolute with a host. null → not usable.
    public static string? NormalizedLink(string raw)
    {
        var t = raw.Trim();
        if (!(t.StartsWith("http://", StringComparison.Ordinal) ||
              t.StartsWith("https://", StringComparison.Ordinal))) return null;
        if (!Uri.TryCreate(t, UriKind.Absolute, out var u) || string.IsNullOrEmpty(u.Host)) return null;
        return t;
    }
}

/// An image prepared for upload: JPEG bytes, pixel size and display name.
public sealed record Prepared(byte[] Jpeg, int PixelWidth, int PixelHeight, string DisplayName)
{
    public int Kilobytes => Math.Max(1, Jpeg.Length / 1024);
}

/// Image-attachment state. `Uploading` and `Ready` carry the prepared image.
public sealed record AttachmentState(AttachmentKind Kind, Prepared? Prepared = null,
                                     string? Url = null, string? Error = null)
{
    public static AttachmentState Empty { get; } = new(AttachmentKind.Empty);
    public static AttachmentState Preparing { get; } = new(AttachmentKind.Preparing);
    public static AttachmentState Uploading(Prepared p) => new(AttachmentKind.Uploading, Prepared: p);
    public static AttachmentState Ready(Prepared p, string url) => new(AttachmentKind.Ready, Prepared: p, Url: url);
    public static AttachmentState Failed(string message) => new(AttachmentKind.Failed, Error: message);
    public static AttachmentState Linked(string url) => new(AttachmentKind.Linked, Url: url);

    public bool CanSend => Kind is not (AttachmentKind.Preparing or AttachmentKind.Uploading);

    public string? ImageUrl => Kind is AttachmentKind.Ready or AttachmentKind.Linked ? Url : null;

    public bool IsEmpty => Kind == AttachmentKind.Empty;
}
