/*
 * Hosts the settings page. On each navigation it copies stored settings into the controls,
 * subscribes to store and theme events, and then sets _loaded. The change handlers check _loaded,
 * so the values assigned while loading are not written back. The accent section is rebuilt from
 * AccentService.Current after every change, and _accentRendering mutes the radio events that its
 * own assignments raise. The subscription list is rebuilt from the inbox whenever the store
 * reports a change, and both event handlers are removed when the page is left.
 */
using System;
using System.Linq;
using TelsaLor.App.Services;
using TelsaLor.App.Dialogs;
using TelsaLor.Core.Local;
using TelsaLor.Core.Update;
using TelsaLor.App.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage.Pickers;
using WinRT.Interop;
using System.Runtime.InteropServices;

namespace TelsaLor.App.Pages;

public sealed partial class SettingsPage : Page
{
    /// <summary>
    /// Key for the external ID in LocalSettings: OnNavigatedTo reads it and OnExternalIdChanged
    /// writes it, so both must use this same key.
    /// </summary>
    const string ExternalIdKey = "myExternalID";
    /// <summary>
    /// Comes from the navigation parameter and stays null when that parameter is not an
    /// UpdateChecker, in which case OnCheckUpdate returns at once.
    /// </summary>
    UpdateChecker? _updateChecker;
    /// <summary>
    /// Stays false while OnNavigatedTo assigns control values, so the Toggled and SelectionChanged
    /// events those assignments raise do not save what was just read.
    /// </summary>
    bool _loaded;
    /// <summary>
    /// True only while RenderAccent sets the two radio buttons, so OnAccentModeChecked ignores the
    /// Checked events those assignments raise.
    /// </summary>
    bool _accentRendering;

    public SettingsPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        _updateChecker = e.Parameter as UpdateChecker;
        StartupToggle.IsOn = StartupRegistration.IsEnabled;
        DeveloperSectionToggle.IsOn = DeveloperSettings.ShowSection;
        // Index 0 is System, 1 Light and 2 Dark, and OnThemeChanged maps back the same way; any
        // other mode shows as 0.
        ThemeCombo.SelectedIndex = ThemeService.Current switch
        {
            ThemeMode.Light => 1,
            ThemeMode.Dark => 2,
            _ => 0,
        };
        ExternalIdBox.Text = LocalSettings.GetString(ExternalIdKey) ?? "";
        UpdateDescription.Text = $"현재 버전 {UpdateChecker.InstalledVersion} (빌드 {UpdateChecker.InstalledBuild})";
        // The list is filled once here, then kept current through OnStoreChanged; OnNavigatedFrom
        // removes this handler, so each visit attaches exactly one.
        ReloadSubscriptions();
        AppServices.Store.Changed += OnStoreChanged;
        RenderAccent();
        StickyAutoShowToggle.IsOn = TodayStickySettings.AutoShow;
        StickyOnTopToggle.IsOn = TodayStickySettings.AlwaysOnTop;
        // Combo items must be in the same order as the TodayStickySkin values, because the index
        // is cast straight from the enum and OnStickySkinChanged casts it back.
        StickySkinCombo.SelectedIndex = (int)TodayStickySettings.Skin;
        // Any week start other than Monday shows as index 0, which OnCalendarWeekStartChanged
        // saves as Sunday.
        CalendarWeekStartCombo.SelectedIndex = CalendarSettings.WeekStart switch
        {
            TelsaLor.Core.Local.CalendarWeekStart.Monday => 1,
            _ => 0,
        };
        ActualThemeChanged += OnActualThemeChanged;
        // Set last, so every assignment above happens while the handlers still ignore changes.
        _loaded = true;
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        // Detaching both handlers keeps store and theme events from reaching this page after it is
        // left.
        AppServices.Store.Changed -= OnStoreChanged;
        ActualThemeChanged -= OnActualThemeChanged;
    }

    void OnActualThemeChanged(FrameworkElement sender, object args) => RenderAccent();

    /// <summary>
    /// Swatches are rebuilt on every call because their fill and check colour depend on
    /// ActualTheme; OnActualThemeChanged and SelectAccent both call this.
    /// </summary>
    void RenderAccent()
    {
        var choice = AccentService.Current;
        _accentRendering = true;
        AccentSystemRadio.IsChecked = choice.Kind == TelsaLor.Core.Appearance.AccentKind.System;
        AccentManualRadio.IsChecked = choice.Kind != TelsaLor.Core.Appearance.AccentKind.System;
        _accentRendering = false;
        // With the System accent the palette stays clickable but is dimmed to half opacity.
        AccentPalettePanel.Opacity = choice.Kind == TelsaLor.Core.Appearance.AccentKind.System ? 0.5 : 1d;
        AccentCurrentText.Text = choice.Kind == TelsaLor.Core.Appearance.AccentKind.System ? "Windows 강조색 (기본)" : choice.Name;
        // A swatch counts as selected only when the choice is a Preset whose Stored value equals
        // that preset's Key, so a Custom choice marks none.
        AccentSwatches.Children.Clear();
        foreach (var p in TelsaLor.Core.Appearance.AccentPalette.Presets)
            AccentSwatches.Children.Add(Swatch(p, choice.Kind == TelsaLor.Core.Appearance.AccentKind.Preset && choice.Stored == p.Key));
    }

    FrameworkElement Swatch(TelsaLor.Core.Appearance.AccentPreset p, bool selected)
    {
        // The same brush serves as the normal, pointer-over and pressed background, so the button
        // never changes colour on hover.
        var fill = new SolidColorBrush(AccentService.Fill(p, ActualTheme));
        var btn = new Button
        {
            Width = 40, Height = 40, Padding = new Thickness(0), CornerRadius = new CornerRadius(4),
            BorderThickness = new Thickness(0),
            Background = fill,
            Content = selected ? new FontIcon
            {
                Glyph = "\uE73E", FontSize = 14,
                Foreground = new SolidColorBrush(AccentService.ToColor(TelsaLor.Core.Appearance.AccentPalette.OnAccent(ActualTheme == ElementTheme.Dark ? p.Dark : p.Light))),
            } : null,
        };
        // 호버/누름도 같은 채움색 — 앱의 나머지 도형과 한 톤으로 보이게.
        foreach (var state in new[] { "ButtonBackgroundPointerOver", "ButtonBackgroundPressed" })
            btn.Resources[state] = fill;
        // The automation id is built from the preset key, so each swatch gets a stable, distinct
        // id, while the name and tooltip use the display name.
        AutomationProperties.SetAutomationId(btn, "Accent-" + p.Key);
        AutomationProperties.SetName(btn, p.Name);
        AutomationProperties.SetItemStatus(btn, selected ? "선택됨" : "");
        ToolTipService.SetToolTip(btn, p.Name);
        // Clicking parses the preset key back into an AccentChoice and goes through SelectAccent,
        // like every other accent change.
        btn.Click += (_, _) => SelectAccent(TelsaLor.Core.Appearance.AccentPalette.Parse(p.Key));
        // 선택된 스와치 둘레를 TextPrimaryBrush의 두꺼운 선으로 둘러 강조한다.
        return new Border
        {
            Padding = new Thickness(2), CornerRadius = new CornerRadius(6), BorderThickness = new Thickness(2),
            BorderBrush = selected ? (Brush)ThemeRes.Current["TextFillColorPrimaryBrush"] : new SolidColorBrush(Microsoft.UI.Colors.Transparent),
            Child = btn,
        };
    }

    /// <summary>
    /// The choice is stored and the resources are updated before the window, tray and sticky are
    /// refreshed, so those refreshes run with the new accent; the tray step is skipped when
    /// App.Tray is null.
    /// </summary>
    void SelectAccent(TelsaLor.Core.Appearance.AccentChoice choice)
    {
        AccentService.Current = choice;
        AccentService.ApplyResources();
        ThemeService.Refresh(App.Window);
        App.Tray?.RefreshTheme();
        TodayStickyService.Reapply();
        RenderAccent();
    }

    void OnAccentModeChecked(object sender, RoutedEventArgs e)
    {
        // Skips the event while the page is loading or while RenderAccent is setting the radios.
        if (!_loaded || _accentRendering) return;
        if (sender == AccentSystemRadio) { SelectAccent(TelsaLor.Core.Appearance.AccentPalette.System); return; }
        // Choosing manual mode changes the accent only when it is currently System, and then picks
        // the first preset; an existing preset or custom choice is kept.
        if (AccentService.Current.Kind == TelsaLor.Core.Appearance.AccentKind.System)
            SelectAccent(TelsaLor.Core.Appearance.AccentPalette.Parse(TelsaLor.Core.Appearance.AccentPalette.Presets[0].Key));
    }

    async void OnAccentCustomClick(object sender, RoutedEventArgs e)
    {
        var current = AccentService.Current;
        // The picker starts at the current Light colour, or at this fixed RGB when the accent
        // follows the system.
        var rgb = current.Kind == TelsaLor.Core.Appearance.AccentKind.System
            ? new TelsaLor.Core.Appearance.Rgb(0x14, 0xB8, 0xA6)
            : current.Light;

        var picker = new Microsoft.UI.Xaml.Controls.ColorPicker
        {
            Color = AccentService.ToColor(rgb),
            IsAlphaEnabled = false,
            IsMoreButtonVisible = false,
            IsColorChannelTextInputVisible = false,
            IsHexInputVisible = true,
        };
        AutomationProperties.SetAutomationId(picker, "AccentColorPicker");

        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "사용자 지정 색",
            Content = picker,
            PrimaryButtonText = "완료",
            CloseButtonText = "취소",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary,
        };

        // Only the primary button applies the colour; cancelling leaves the accent unchanged. Only
        // R, G and B are copied, since alpha is turned off.
        if (await DialogHost.ShowAsync(dialog) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            var c = picker.Color;
            SelectAccent(TelsaLor.Core.Appearance.AccentPalette.Custom(new TelsaLor.Core.Appearance.Rgb(c.R, c.G, c.B)));
        }
    }

    /// <summary>
    /// The rebuild is queued on the page's dispatcher instead of running on whatever thread raised
    /// Changed.
    /// </summary>
    void OnStoreChanged(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(ReloadSubscriptions);

    /// <summary>
    /// A new list of SubscriptionRow objects replaces ItemsSource on every call, and the
    /// empty-state text shows only when there are no subscriptions.
    /// </summary>
    void ReloadSubscriptions()
    {
        var subscriptions = AppServices.Inbox.Subscriptions();
        SubscriptionList.ItemsSource = subscriptions.Select(s => new SubscriptionRow
        {
            SubscriptionId = s.SubscriptionId,
            AppId = s.AppId,
            Name = s.AppName,
            Caption = CaptionFor(s),
            Initial = Avatar.InitialOf(s.AppName),
            AvatarColor = Avatar.ColorFor(s.AppId),
            Icon = AvatarImages.TryGet(s.AppId),
        }).ToList();
        NoSubscriptionsText.Visibility =
            subscriptions.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>보조 줄 — 종료된 채널이면 사유, 외부 앱이면 app_description 또는 "내 아이디: X", 자체 앱이면 "연결됨".</summary>
    static string CaptionFor(LocalSubscription s) =>
        EndedChannel.IsEnded(s) ? $"채널 종료 · {EndedChannel.ReasonText(s)}"
        : !string.IsNullOrEmpty(s.AppDescription) ? s.AppDescription!
        : !string.IsNullOrEmpty(s.ExternalId) ? $"내 아이디: {s.ExternalId} · 연결됨"
        : s.ExternalBound ? "연결됨"
        : "구독 코드로 연결됨";

    async void OnUnsubscribeClick(object sender, RoutedEventArgs e)
    {
        // Works only when the clicked element's DataContext is a row; otherwise nothing happens.
        if ((sender as FrameworkElement)?.DataContext is not SubscriptionRow row) return;
        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "구독을 해지할까요?",
            Content = $"«{row.Name}» 채널의 알림을 더 이상 받지 않습니다. 다시 받으려면 구독 코드를 새로 입력해야 합니다.",
            PrimaryButtonText = "해지",
            CloseButtonText = "취소",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
        };
        // Close is the default button, so pressing Enter or dismissing the dialog keeps the
        // subscription.
        if (await DialogHost.ShowAsync(dialog) != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary) return;
        // A failure is only written to CrashLog. This method never reloads the list itself; any
        // refresh comes through OnStoreChanged.
        try { await AppServices.Inbox.UnsubscribeAsync(row.SubscriptionId); }
        catch (Exception ex) { CrashLog.Write("SettingsPage.Unsubscribe", ex); }
    }

    // Compiled x:Bind functions — «앱이 보낸 아이콘» 방식.
    // 아이콘 원본이 있으면 그림 자체를 꽉 채워 그린다(AvatarBrushes.Image).
    public static Brush AvatarBrush(ImageSource? icon, string? hex) =>
        icon is not null ? AvatarBrushes.Image(icon) : AvatarBrushes.Pastel(hex);

    /// <summary>
    /// Hides the initial letter when an icon exists, matching AvatarBrush, which then paints the
    /// icon instead of the pastel colour.
    /// </summary>
    public static Visibility InitialVis(ImageSource? icon) => icon is not null ? Visibility.Collapsed : Visibility.Visible;

    void OnThemeChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_loaded) return;
        // Index 1 maps to Light and 2 to Dark; 0, or any other index, maps to System.
        ThemeService.Current = ThemeCombo.SelectedIndex switch
        {
            1 => ThemeMode.Light,
            2 => ThemeMode.Dark,
            _ => ThemeMode.System,
        };
        ThemeService.Apply(App.Window);
        // The sticky is reapplied after the window, so it picks up the new theme too.
        TodayStickyService.Reapply();
    }

    void OnStickyAutoShowToggled(object sender, RoutedEventArgs e)
    {
        if (_loaded) TodayStickySettings.AutoShow = StickyAutoShowToggle.IsOn;
    }

    void OnStickyOnTopToggled(object sender, RoutedEventArgs e)
    {
        if (!_loaded) return;
        TodayStickySettings.AlwaysOnTop = StickyOnTopToggle.IsOn;
        TodayStickyService.Reapply();
    }

    void OnCalendarWeekStartChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_loaded) return;
        // SelectedIndex is -1 when nothing is selected, and that case is not saved.
        if (CalendarWeekStartCombo.SelectedIndex < 0) return;
        CalendarSettings.WeekStart = CalendarWeekStartCombo.SelectedIndex == 1
            ? TelsaLor.Core.Local.CalendarWeekStart.Monday
            : TelsaLor.Core.Local.CalendarWeekStart.Sunday;
    }

    void OnStickySkinChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_loaded) return;
        if (StickySkinCombo.SelectedIndex < 0) return;
        // The index is cast straight to the enum; for example, index 2 is saved as the
        // TodayStickySkin value 2.
        TodayStickySettings.Skin = (TodayStickySkin)StickySkinCombo.SelectedIndex;
        TodayStickyService.Reapply();
    }

    void OnStickyShowClick(object sender, RoutedEventArgs e) => TodayStickyService.Show();

    void OnDeveloperSectionToggled(object sender, RoutedEventArgs e)
    {
        if (!_loaded) return;
        // Skips the write when the toggle already matches the stored value.
        if (DeveloperSectionToggle.IsOn == DeveloperSettings.ShowSection) return;
        DeveloperSettings.ShowSection = DeveloperSectionToggle.IsOn;
    }

    void OnStartupToggled(object sender, RoutedEventArgs e)
    {
        if (!_loaded) return;
        try
        {
            // Enable or Disable is called from the toggle's new state.
            if (StartupToggle.IsOn) StartupRegistration.Enable();
            else StartupRegistration.Disable();
        }
        catch (Exception ex)
        {
            CrashLog.Write("startup/toggle", ex);
            // On failure the switch goes back to what StartupRegistration.IsEnabled reports, so it
            // does not show a state that was never applied.
            StartupToggle.IsOn = StartupRegistration.IsEnabled; // 실제 상태로 되돌림
        }
    }

    void OnExternalIdChanged(object sender, TextChangedEventArgs e)
    {
        // Saved on every text change after trimming, so "  abc " is stored as "abc" and a cleared
        // box stores an empty string.
        if (_loaded) LocalSettings.Set(ExternalIdKey, ExternalIdBox.Text.Trim());
    }

    async void OnContact(object sender, RoutedEventArgs e) =>
        await ContactDialog.ShowAsync(XamlRoot);

    async void OnCheckUpdate(object sender, RoutedEventArgs e)
    {
        if (_updateChecker == null) return;
        // The button stays disabled during the await, so a second click cannot start another check
        // until this one returns.
        CheckUpdateButton.IsEnabled = false;
        var (kind, release) = await _updateChecker.CheckNowAsync();
        CheckUpdateButton.IsEnabled = true;
        // The message is built from the result kind, the release and the installed version and
        // build, and it replaces the version line set in OnNavigatedTo.
        UpdateDescription.Text = UpdateDecision.ManualCheckMessage(
            kind, release, UpdateChecker.InstalledVersion, UpdateChecker.InstalledBuild);
    }

    /// <summary>
    /// Each backup dialog returns a message to show, or null, which closes the bar.
    /// </summary>
    async void OnBackupExport(object sender, RoutedEventArgs e) =>
        ShowBackupMessage(await BackupExportDialog.ShowAsync(XamlRoot));

    async void OnBackupImport(object sender, RoutedEventArgs e) =>
        ShowBackupMessage(await BackupImportDialog.ShowAsync(XamlRoot));

    void ShowBackupMessage(string? message)
    {
        // A null message closes the bar, so an older message does not stay on screen.
        if (message == null) { BackupBar.IsOpen = false; return; }
        BackupBar.Message = message;
        BackupBar.IsOpen = true;
    }

}
