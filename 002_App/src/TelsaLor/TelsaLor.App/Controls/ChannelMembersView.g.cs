using System;
using System.Linq;
using Microsoft.UI.Xaml;

namespace TelsaLor.App.Controls
{
    // XAML: Controls/ChannelMembersView.xaml
    public sealed partial class ChannelMembersView : global::Microsoft.UI.Xaml.Controls.UserControl
    {
    TelsaLor.Core.Operator.MyChannelStore _store;
    Microsoft.UI.Xaml.Controls.Flyout _memberFlyout;
    TelsaLor.Core.Api.ConsoleSubscriber _flyoutSub;
    Microsoft.UI.Xaml.Controls.TextBox _nameBox;
    Microsoft.UI.Xaml.Controls.TextBox _noteBox;
    Microsoft.UI.Xaml.Controls.Button _saveButton;
    Microsoft.UI.Xaml.Controls.Border _flyoutAvatar;
    Microsoft.UI.Xaml.Controls.TextBlock _flyoutInitial;
    Microsoft.UI.Xaml.Controls.TextBlock _flyoutName;
    Microsoft.UI.Xaml.Controls.TextBlock _flyoutStatus;
    string _query = "";

    public ChannelMembersView()
    {
        InitializeComponent();
    }

    /// <summary>스토어를 연결한다(생성자에는 데이터를 만들지 않는다).</summary>
    public void Bind(TelsaLor.Core.Operator.MyChannelStore store) => _store = store;
    /// <summary>구성원 화면에 들어오면 화면 데이터를 새로 받는다.</summary>
    public void Enter() => _ = _store.RefreshOpenScreenAsync();

    /// <summary>오류·목록·선택바·초대 버튼을 스토어에 맞게 갱신한다.</summary>
    public void Render()
    {
        var s = _store;
        ErrorText.Text = s.ErrorMessage ?? "";
        ErrorText.Visibility = s.ErrorMessage == null ? Visibility.Collapsed : Visibility.Visible;
        var shown = TelsaLor.Core.Operator.MembersFilter.Apply(s.Subscribers, _query);
        CountText.Text = $"{s.Subscribers.Count}명";
        InvitationButton.IsEnabled = s.Channel != null;
        SelectModeButton.Content = s.Selecting ? "완료" : "선택";
        Rows.ItemsSource = shown.Select(sub => TelsaLor.App.ViewModels.MemberRowVm.From(sub, s)).ToList();
        var empty = shown.Count == 0;
        EmptyPanel.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
        ListCard.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;

        SelectionBar.Visibility = s.Selecting ? Visibility.Visible : Visibility.Collapsed;
        SelectedCountText.Text = $"{s.SelectedSubs.Count}명 선택됨";
        SendToSelectedButton.IsEnabled = s.SelectedSubs.Count > 0;
    }

    public static Microsoft.UI.Xaml.Visibility Vis(bool v) => v ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Visibility VisNot(bool v) => v ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
    public static Microsoft.UI.Xaml.Media.Brush PastelBrush(string hex) => TelsaLor.App.Services.AvatarBrushes.Pastel(hex);
    public static Microsoft.UI.Xaml.Media.Brush NameBrush(bool anonymous) => (Microsoft.UI.Xaml.Media.Brush)TelsaLor.App.Services.ThemeRes.Current[anonymous ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];
    public static Microsoft.UI.Xaml.Media.Brush PushBrush(bool on) => on
        ? new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 34, 197, 94))
        : new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(102, 128, 128, 128));
    public static string PushTip(bool on) => on ? "알림 켜짐" : "알림 꺼짐(수신 불가일 수 있음)";
    void OnSearchChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e) { _query = SearchBox.Text; Render(); }
    void OnToggleSelectMode(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) => _store.Selecting = !_store.Selecting;
    void OnSelectAll(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        => _store.SelectAll(TelsaLor.Core.Operator.MembersFilter.Apply(_store.Subscribers, _query).Select(s => s.SubscriptionId));

    async void OnInvitation(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var ch = _store.Channel;
        if (ch != null)
        {
            await TelsaLor.App.Dialogs.InvitationDialog.ShowAsync(XamlRoot, ch);
        }
    }

    void OnRowClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if ((sender as Microsoft.UI.Xaml.FrameworkElement)?.DataContext is not TelsaLor.App.ViewModels.MemberRowVm row)
        {
            return;
        }
        if (_store.Selecting)
        {
            _store.ToggleSelected(row.SubscriptionId);
            return;
        }
        ShowMemberFlyout((Microsoft.UI.Xaml.FrameworkElement)sender, row.Sub);
    }

    async void OnApproveReleaseMenu(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if ((sender as Microsoft.UI.Xaml.FrameworkElement)?.Tag is TelsaLor.Core.Api.ConsoleSubscriber sub
            && _store.ReleaseRequestFor(sub) is { } req)
        {
            await _store.ApproveReleaseAsync(req);
        }
    }

    async void OnDismissReleaseMenu(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if ((sender as Microsoft.UI.Xaml.FrameworkElement)?.Tag is TelsaLor.Core.Api.ConsoleSubscriber sub
            && _store.ReleaseRequestFor(sub) is { } req)
        {
            await _store.DismissReleaseAsync(req);
        }
    }

    void ShowMemberFlyout(Microsoft.UI.Xaml.FrameworkElement anchor, TelsaLor.Core.Api.ConsoleSubscriber sub)
    {
        if (_memberFlyout == null)
        {
            _memberFlyout = BuildMemberFlyout();
        }
        _flyoutSub = sub;
        _nameBox.Text = sub.OwnerDisplayName ?? "";
        _noteBox.Text = sub.OwnerNote ?? "";
        var rowVm = TelsaLor.App.ViewModels.MemberRowVm.From(sub, _store);
        _flyoutAvatar.Background = TelsaLor.App.Services.AvatarBrushes.Pastel(rowVm.AvatarColor);
        _flyoutInitial.Text = rowVm.Initial;
        _flyoutName.Text = rowVm.Name;
        _flyoutStatus.Text = (sub.ExternalId ?? "아이디 미입력") + " · " + (rowVm.PushEnabled ? "알림 켜짐" : "알림 꺼짐");
        UpdateSaveEnabled();
        _memberFlyout.ShowAt(anchor, new Microsoft.UI.Xaml.Controls.Primitives.FlyoutShowOptions { Placement = Microsoft.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.Bottom });
    }

    Microsoft.UI.Xaml.Controls.Flyout BuildMemberFlyout()
    {
        var panel = new Microsoft.UI.Xaml.Controls.StackPanel { Width = 280, Spacing = 8 };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(panel, "MemberFlyout");

        _flyoutInitial = new Microsoft.UI.Xaml.Controls.TextBlock { HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Center, VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center, FontSize = 13, Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 63, 63, 70)) };
        _flyoutAvatar = new Microsoft.UI.Xaml.Controls.Border
        {
            Width = 30,
            Height = 30,
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(7.5),
            VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center,
            Child = _flyoutInitial
        };
        _flyoutName = new Microsoft.UI.Xaml.Controls.TextBlock { FontWeight = Microsoft.UI.Text.FontWeights.Bold, TextTrimming = Microsoft.UI.Xaml.TextTrimming.CharacterEllipsis };
        _flyoutStatus = new Microsoft.UI.Xaml.Controls.TextBlock { FontSize = 12, Foreground = (Microsoft.UI.Xaml.Media.Brush)TelsaLor.App.Services.ThemeRes.Current["TextFillColorSecondaryBrush"], TextTrimming = Microsoft.UI.Xaml.TextTrimming.CharacterEllipsis };
        var meta = new Microsoft.UI.Xaml.Controls.StackPanel { Spacing = 1, VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center };
        meta.Children.Add(_flyoutName);
        meta.Children.Add(_flyoutStatus);
        var header = new Microsoft.UI.Xaml.Controls.Grid { ColumnSpacing = 8 };
        header.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = Microsoft.UI.Xaml.GridLength.Auto });
        header.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = new Microsoft.UI.Xaml.GridLength(1, Microsoft.UI.Xaml.GridUnitType.Star) });
        Microsoft.UI.Xaml.Controls.Grid.SetColumn(meta, 1);
        header.Children.Add(_flyoutAvatar);
        header.Children.Add(meta);

        _nameBox = new Microsoft.UI.Xaml.Controls.TextBox { Header = "이름", PlaceholderText = "예: 김민준 어머니", MaxLength = 80 };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(_nameBox, "MemberNameBox");
        _nameBox.TextChanged += (_, _) => UpdateSaveEnabled();
        _noteBox = new Microsoft.UI.Xaml.Controls.TextBox { Header = "메모", PlaceholderText = "예: 회비 담당", MaxLength = 200 };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(_noteBox, "MemberNoteBox");
        _noteBox.TextChanged += (_, _) => UpdateSaveEnabled();

        var sendButton = new Microsoft.UI.Xaml.Controls.Button
        {
            Content = TelsaLor.App.Icons.IconLabel.Create("M2.1545 1.316C1.941 1.2092 1.6853 1.2334 1.4956 1.3783C1.3059 1.5232 1.2153 1.7635 1.2622 1.9976L3.0157 8.0597C3.0825 8.2906 3.2758 8.4627 3.5129 8.5024L10.625 9.6936C10.96 9.7606 10.96 10.2394 10.625 10.3064L3.5129 11.4975C3.2758 11.5372 3.0825 11.7094 3.0157 11.9403L1.2622 18.0024C1.2153 18.2365 1.3059 18.4767 1.4956 18.6217C1.6853 18.7666 1.941 18.7907 2.1545 18.684L18.4045 10.559C18.6163 10.4532 18.75 10.2367 18.75 10C18.75 9.7633 18.6163 9.5468 18.4045 9.441L2.1545 1.316Z", "메시지 보내기", 14),
            Padding = new Microsoft.UI.Xaml.Thickness(10, 4, 10, 4),
            Style = (Microsoft.UI.Xaml.Style)TelsaLor.App.Services.ThemeRes.Current["AccentButtonStyle"]
        };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(sendButton, "SendMessageButton");
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(sendButton, "메시지 보내기");
        sendButton.Click += OnSendMessage;
        var removeButton = new Microsoft.UI.Xaml.Controls.Button { Content = "내보내기", Padding = new Microsoft.UI.Xaml.Thickness(10, 4, 10, 4) };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(removeButton, "RemoveMemberButton");
        removeButton.Click += OnRemoveMember;
        _saveButton = new Microsoft.UI.Xaml.Controls.Button { Content = "저장", Padding = new Microsoft.UI.Xaml.Thickness(10, 4, 10, 4), HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Right };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(_saveButton, "SaveMemberButton");
        _saveButton.Click += OnSaveMember;
        var actions = new Microsoft.UI.Xaml.Controls.Grid { ColumnSpacing = 6, Margin = new Microsoft.UI.Xaml.Thickness(0, 4, 0, 0) };
        actions.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = Microsoft.UI.Xaml.GridLength.Auto });
        actions.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = Microsoft.UI.Xaml.GridLength.Auto });
        actions.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = new Microsoft.UI.Xaml.GridLength(1, Microsoft.UI.Xaml.GridUnitType.Star) });
        Microsoft.UI.Xaml.Controls.Grid.SetColumn(removeButton, 1);
        Microsoft.UI.Xaml.Controls.Grid.SetColumn(_saveButton, 2);
        actions.Children.Add(sendButton);
        actions.Children.Add(removeButton);
        actions.Children.Add(_saveButton);

        panel.Children.Add(header);
        panel.Children.Add(_nameBox);
        panel.Children.Add(_noteBox);
        panel.Children.Add(actions);
        return new Microsoft.UI.Xaml.Controls.Flyout { Content = panel };
    }

    void UpdateSaveEnabled()
    {
        if (_flyoutSub is { } s)
        {
            _saveButton.IsEnabled = _nameBox.Text != (s.OwnerDisplayName ?? "") || _noteBox.Text != (s.OwnerNote ?? "");
        }
    }

    void OnSendMessage(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_flyoutSub is not { } s)
        {
            return;
        }
        _memberFlyout?.Hide();
        _store.OpenComposer(new[] { s });
    }

    void OnSendToSelected(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // 선택된 구성원을 받는 사람으로 메시지 화면에 들어간다.
        var targets = _store.Subscribers.Where(s => _store.SelectedSubs.Contains(s.SubscriptionId)).ToList();
        if (targets.Count > 0)
        {
            _store.OpenComposer(targets);
        }
    }

    async void OnSaveMember(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_flyoutSub is not { } s)
        {
            return;
        }
        _memberFlyout?.Hide();
        await _store.SaveMemberFieldsAsync(s, _nameBox.Text, _noteBox.Text);
    }

    async void OnRemoveMember(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_flyoutSub is not { } sub)
        {
            return;
        }
        _memberFlyout?.Hide();
        var dlg = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "이 구성원을 내보낼까요?",
            Content = "구성원에게 해제 사실이 알림으로 전달되고, 이후에는 알림을 받지 않습니다.",
            PrimaryButtonText = "내보내기",
            CloseButtonText = "취소",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close
        };
        if (await TelsaLor.App.Services.DialogHost.ShowAsync(dlg) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            await _store.RemoveMemberAsync(sub);
        }
    }
    private void OnScrollerSizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
    {
        // 본문 폭은 스크롤 영역 폭을 따르되 최대 820px로 제한한다.
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 820));
    }
    }
}
