using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace TelsaLor.App.Pages;

/// <summary>
/// 아직 화면이 없는 페이지의 자리표시 화면. 받은 텍스트를 그대로 보여주는 수준이며 동작은 없다.
/// </summary>
public sealed partial class PlaceholderPage : Page
{
    public PlaceholderPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        MessageText.Text = e.Parameter as string ?? "";
    }
}
