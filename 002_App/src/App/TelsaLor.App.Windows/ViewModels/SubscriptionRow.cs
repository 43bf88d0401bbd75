using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.ViewModels;

/// <summary>설정 화면의 구독 목록 한 줄.</summary>
public sealed class SubscriptionRow
{
    public string SubscriptionId { get; init; } = "";
    public string AppId { get; init; } = "";
    public string Name { get; init; } = "";
    public string Caption { get; init; } = "";
    public string Initial { get; init; } = "";
    public string AvatarColor { get; init; } = "";
    public ImageSource? Icon { get; init; }
}
