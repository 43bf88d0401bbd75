/*
 * Fills a small preview of how a message will look to its recipient, writing the arguments of each
 * Update call into the control's named XAML elements. Update overwrites everything it sets, so
 * calling it again with new values refreshes the whole preview. Empty strings, a null thumbnail
 * and an empty choice list each fall back to a placeholder or hide their element.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Controls;

public sealed partial class RecipientPreview : UserControl
{
    public RecipientPreview() { InitializeComponent(); }

    /// <summary>
    /// Empty strings, not null, mark a missing value, because each string's Length is read
    /// directly.
    /// </summary>
    public void Update(string channelId, string channelName, string title, string body,
                       ImageSource? thumb, IReadOnlyList<string> choices)
    {
        ChannelText.Text = channelName.Length == 0 ? "채널" : channelName;
        // An empty name falls back to a fixed character, so InitialOf never receives an empty
        // string.
        AvatarInitial.Text = TelsaLor.Core.Local.Avatar.InitialOf(channelName.Length == 0 ? "채" : channelName);
        // An empty channelId skips the photo lookup and goes straight to the pastel color.
        var photo = channelId.Length > 0 ? TelsaLor.App.Services.AvatarImages.TryGet(channelId) : null;
        AvatarBorder.Background = photo != null
            ? TelsaLor.App.Services.AvatarBrushes.Image(photo)
            : TelsaLor.App.Services.AvatarBrushes.Pastel(TelsaLor.Core.Local.Avatar.ColorFor(channelId));
        // The initial is hidden when a photo fills the avatar, so it is not drawn over the image.
        AvatarInitial.Visibility = photo != null ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
        TitleText.Text = title;
        TitleText.Visibility = title.Length == 0
            ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
        BodyText.Text = body.Length == 0 ? "내용이 여기에 보입니다" : body;
        // Grey marks the placeholder text, and real body text is black.
        BodyText.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(
            body.Length == 0
                ? Windows.UI.Color.FromArgb(255, 113, 113, 122)   // ZincDim
                : Windows.UI.Color.FromArgb(255, 0, 0, 0));        // 검정 (플레이스홀더 아님을 강조)

        ThumbBrush.ImageSource = thumb;
        ThumbBorder.Visibility = thumb == null
            ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;

        // The choice cells are rebuilt on each call; without both clears, a third column would
        // remain after going from three choices to two.
        ChoicesGrid.Children.Clear();
        ChoicesGrid.ColumnDefinitions.Clear();
        ChoicesGrid.Visibility = choices.Count == 0
            ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
        for (int i = 0; i < choices.Count; i++)
        {
            ChoicesGrid.ColumnDefinitions.Add(new ColumnDefinition
                { Width = new GridLength(1, GridUnitType.Star) });
            var cell = new Border
            {
                CornerRadius = new CornerRadius(5),
                Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    Windows.UI.Color.FromArgb(255, 230, 230, 230)),
                Padding = new Microsoft.UI.Xaml.Thickness(2, 3, 2, 3),
                Child = new TextBlock
                {
                    Text = choices[i], FontSize = 9, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
                    Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                        Windows.UI.Color.FromArgb(255, 0, 0, 0)),
                    HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Center,
                    TextTrimming = Microsoft.UI.Xaml.TextTrimming.CharacterEllipsis,
                },
            };
            // Cell i goes in column i, and star widths split the row evenly, so two choices each
            // get half.
            Grid.SetColumn(cell, i);
            ChoicesGrid.Children.Add(cell);
        }
    }
}
