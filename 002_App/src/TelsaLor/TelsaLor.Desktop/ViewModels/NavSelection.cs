namespace TelsaLor.App.ViewModels;

/// <summary>左ナビの選択: チャンネルなら識別子、それ以外（会員一覧・購入）は
/// 種別だけの flat な有界値。</summary>
public readonly record struct NavSelection(NavKind Kind, string? ChannelId = null);
