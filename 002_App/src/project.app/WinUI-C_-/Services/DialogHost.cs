using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Services;

/// ContentDialog 표시 중앙화. 한 번에 하나만 띄운다.
public static class DialogHost
{
    private static bool _open;

    public static async Task<ContentDialogResult> ShowAsync(ContentDialog dialog)
    {
        if (_open) return ContentDialogResult.None;   // 중복 표시 방지
        _open = true;
        // 다이얼로그가 달린 창의 XamlRoot 테마를 따른다.
        if (dialog.XamlRoot?.Content is FrameworkElement root) dialog.RequestedTheme = root.RequestedTheme;
        try
        {
            return await dialog.ShowAsync();
        }
        finally
        {
            _open = false;
        }
    }
}
