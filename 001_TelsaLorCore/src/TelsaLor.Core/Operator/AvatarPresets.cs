using System.Collections.Generic;

namespace TelsaLor.Core.Operator;

/// <summary>Accent background options: eight presets covering transparent,
/// a neutral white and six soft two-stop backgrounds. The default is the warm peach (index
/// 2, the Console bubble family).</summary>
public sealed record AvatarBackground(string Key, string From, string To, bool Transparent = false);

/// <summary>Curated illustration subjects (micah vendor set, unmodified). See ADR-0020 §Amendment.</summary>
public sealed record AvatarIllustration(string Key, string Label);

/// <summary>The avatar's fixed catalogues, so SDK/CLI/MCP can enumerate +
/// validate their keys (overall-plan cross-cutting "SDK enum 상수 제공").</summary>
public static class AvatarPresets
{
    /// <summary>Stored output size in pixels.</summary>
    public const int TargetPx = 128;
    /// <summary>The ADR-0020 size cap on the data URL.</summary>
    public const int MaxDataUrlLength = 65536;
    /// <summary>Icon inset in pixels on the TargetPx canvas; none when filling.</summary>
    public static double Inset(bool fill) => fill ? 0.0 : 14.08;

    /// <summary>Eight background presets in the locked display order: transparent, white,
    /// then six soft pastels. The default is index 2 (dawn, the Console bubble family).</summary>
    public static IReadOnlyList<AvatarBackground> Backgrounds { get; } =
    [
        new AvatarBackground("transparent", "", "", Transparent: true),
        new AvatarBackground("white", "#FFFFFF", "#FFFFFF"),
        new AvatarBackground("dawn", "#FFC7A8", "#FB9C6F"),
        new AvatarBackground("blue", "#BBD8FF", "#8FBAFF"),
        new AvatarBackground("green", "#BBEECB", "#8CDDA6"),
        new AvatarBackground("violet", "#DBD0FC", "#C1AEFA"),
        new AvatarBackground("slate", "#DCE3EC", "#B4BFCD"),
        new AvatarBackground("amber", "#FDE9B4", "#F8D680"),
    ];

    /// <summary>The 16 illustrations in display order (micah vendor set, unmodified).</summary>
    public static IReadOnlyList<AvatarIllustration> Illustrations { get; } =
    [
        new AvatarIllustration("star", "별"),
        new AvatarIllustration("heart", "하트"),
        new AvatarIllustration("chat", "말풍선"),
        new AvatarIllustration("mail", "메일"),
        new AvatarIllustration("money", "머니백"),
        new AvatarIllustration("package", "택배"),
        new AvatarIllustration("gift", "선물"),
        new AvatarIllustration("party", "파티"),
        new AvatarIllustration("trophy", "트로피"),
        new AvatarIllustration("rocket", "로켓"),
        new AvatarIllustration("fire", "불꽃"),
        new AvatarIllustration("bulb", "전구"),
        new AvatarIllustration("sparkles", "반짝"),
        new AvatarIllustration("sun", "해"),
        new AvatarIllustration("grad", "졸업"),
        new AvatarIllustration("handshake", "악수"),
    ];

    /// <summary>
    /// The default is picked by position, not by key. Backgrounds[2] is "dawn" only while the list
    /// order holds, so inserting or moving an entry ahead of it silently changes the default. The
    /// list has eight fixed entries, so index 2 stays in range. The returned object is the one held
    /// in the list, so comparing against it by reference or by record value gives the same result.
    /// </summary>
    public static AvatarBackground DefaultBackground => Backgrounds[2];
}
