using Windows.ApplicationModel.Contacts;
using Windows.Foundation;

using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;

using Microsoft.UI.Content;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Controls;

/// <summary>
/// 운영자 전송 기록 항목의 우클릭 메뉴 — 기록된 내용으로 새 메시지를 작성하는 길을 연다.
/// </summary>
internal static class HistoryRowMenu
{
    /// <summary>메뉴 항목 문구.</summary>
    public const string ResendText = "이 내용으로 새 메시지";

    /// <summary>항목 문맥 메뉴를 지정한 위치에 띄운다.</summary>
    public static void Show(UIElement target, Point at, Action onResend)
    {
        var menu = new MenuFlyout();
        var resend = new MenuFlyoutItem { Text = "이 내용으로 새 메시지" };
        AutomationProperties.SetAutomationId(resend, "ResendMenuItem");
        resend.Click += (_, _) => onResend();
        menu.Items.Add(resend);
        menu.ShowAt(target, at);
    }
}
