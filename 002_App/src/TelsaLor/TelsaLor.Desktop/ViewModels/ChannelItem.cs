/*
 * View model for one channel row: its identity and text are fixed at construction, while four
 * generated observable properties raise PropertyChanged so the bound row updates in place.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace TelsaLor.App.ViewModels;

/// <summary>左ナビのチャンネル行。Icon / Badge / IsSelected / IsShown は通知・補充・
/// 削除時に in-place で変わる（flat な所有状態）。ChannelItemTemplate は init 済みの
/// 基礎プロパティを描画し、他の全描画は IsShown（空欄の残置が混線源になるため
/// 通知/補充/削除は IsShown を先に畳む）とイベントを受けて行う。</summary>
public partial class ChannelItem : ObservableObject
{
    public required string SubscriptionId { get; init; }
    public required string Id { get; init; }
    public required string Name { get; init; }
    public string Description { get; init; } = "";
    public required string Initial { get; init; }
    public required string AvatarColor { get; init; }
    /// <summary>
    /// Automation IDs are computed from Id on each read; Id "abc" yields "desc-abc", so distinct
    /// rows need distinct Ids to get distinct UI-test handles.
    /// </summary>
    public string DescriptionAutomationId => $"desc-{Id}";
    public string InitialAutomationId => $"initial-{Id}";
    public string BadgeAutomationId => $"badge-{Id}";
    public bool IsEnded { get; init; } = false;
    public string EndedChipAutomationId => $"ended-{Id}";
    /// <summary>終了理由の表示（空 = テキストのみ）。文言は Core の ChannelEndText。</summary>
    public string EndedReasonText { get; init; } = "";

    /// <summary>
    /// The toolkit source generator implements these partial properties, raising change
    /// notifications only when the value actually changes.
    /// </summary>
    [ObservableProperty]
    public partial ImageSource? Icon { get; set; } = null;
    [ObservableProperty]
    public partial int Badge { get; set; } = 0;
    [ObservableProperty]
    public partial bool IsSelected { get; set; } = false;
    /// <summary>
    /// Defaults to true so a newly built row is visible.
    /// </summary>
    [ObservableProperty]
    public partial bool IsShown { get; set; } = true;
}
