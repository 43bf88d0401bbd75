/*
 * Builds the navigation pane for a ShellViewModel. Its click handlers either set
 * ViewModel.Selection or open dialogs and account flows. Static helper functions feed x:Bind with
 * visibility, brush and opacity values for badges, avatars and ended channels. Initialize must run
 * before anything reads ViewModel. It subscribes to view-model and theme changes, so Selection
 * changes refresh the bindings and PlanLabel changes restyle the plan badge.
 */
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using UserControl = Microsoft.UI.Xaml.Controls.UserControl;

namespace TelsaLor.App.Controls;

public sealed partial class NavPane : UserControl
{
    /// <summary>
    /// Holds null until Initialize assigns it, so handlers and bindings that read it depend on
    /// Initialize having run first.
    /// </summary>
    public ShellViewModel ViewModel { get; private set; } = null!;

    public NavPane()
    {
        InitializeComponent();
    }

    public void Initialize(ShellViewModel viewModel)
    {
        ViewModel = viewModel;
        // Each call to Initialize adds another handler here and on ActualThemeChanged, so the
        // method expects to be called once.
        ViewModel.PropertyChanged += (_, e) =>
        {
            // A Selection change re-evaluates every x:Bind binding, so functions such as
            // IsKindSelected see the new value.
            if (e.PropertyName == nameof(ShellViewModel.Selection)) Bindings.Update();
            else if (e.PropertyName == nameof(ShellViewModel.PlanLabel)) ApplyPlanBadge();
        };
        // The palette takes ActualTheme as input, so the badge colours are recomputed whenever the
        // theme switches.
        ActualThemeChanged += (_, _) => ApplyPlanBadge();
        // The bindings were first evaluated during InitializeComponent, before ViewModel was set,
        // so they are refreshed once here.
        Bindings.Update();
        ApplyPlanBadge();
    }

    private void ApplyPlanBadge()
    {
        var label = ViewModel.PlanLabel;
        // An empty label returns early and leaves whatever colours, decoration and tooltip were
        // applied last.
        if (label.Length == 0) return;

        PlanBadgeChip.Background = PlanBadgePalette.Background(label, ActualTheme);
        PlanBadgeText.Foreground = PlanBadgePalette.Foreground(label, ActualTheme);
        // Labels that PlanBadgePalette reports as expired are drawn struck through, and all other
        // labels are drawn plain.
        PlanBadgeText.TextDecorations = PlanBadgePalette.IsExpired(label)
            ? Windows.UI.Text.TextDecorations.Strikethrough
            : Windows.UI.Text.TextDecorations.None;
        // The tooltip and the automation name both embed the current label, so they are rebuilt on
        // every badge refresh.
        ToolTipService.SetToolTip(PlanBadgeButton, $"현재 요금제: {label}");
        AutomationProperties.SetName(PlanBadgeButton, $"현재 요금제: {label} — 요금제 안내 열기");
    }

    private async void OnPlanBadgeClick(object sender, RoutedEventArgs e)
        => await UpgradeLink.OpenAsync();

    /// <summary>
    /// Used only by the three-argument AvatarBrush, for ended rows that have no icon.
    /// </summary>
    private const string EndedAvatarHex = "#D4D4D8";   // zinc-300

    // x:Bind function parts — keep visibility/colour logic in one place and
    // expose it in plain types.
    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;
    public static Visibility VisNot(bool value) => value ? Visibility.Collapsed : Visibility.Visible;
    /// <summary>
    /// Any count of zero or below hides the badge, so negative counts are hidden too.
    /// </summary>
    public static Visibility BadgeVis(int badge) => badge > 0 ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>Show the fallback text only when the badge is zero but the text isn't empty.</summary>
    public static Visibility VisWhenZero(int badge, string text)
        => badge == 0 && !string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>Count overload — show the count only when the badge is zero but the count is positive.</summary>
    public static Visibility VisWhenZero(int badge, int count)
        => badge == 0 && count > 0 ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// Also used by VisTextUnlessEnded for rows that are not ended.
    /// </summary>
    public static Visibility VisText(string text) => string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;

    public Visibility IsKindSelected(NavSelection selection, string kind)
        => selection.Kind.ToString() == kind ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Row background brushes — compute a new brush per invocation rather than
    /// sharing one instance between rows.
    /// </summary>
    public static Brush RowBackground(bool isSelected)
        => new SolidColorBrush(isSelected ? Windows.UI.Color.FromArgb(20, 128, 128, 128) : Microsoft.UI.Colors.Transparent);

    // 아이콘이 있으면 이미지 브러시, 없으면 색상 팔레트 브러시.
    public static Brush AvatarBrush(ImageSource? icon, string hex)
        => icon is not null ? AvatarBrushes.Image(icon) : AvatarBrushes.Pastel(hex);
    /// <summary>
    /// Shows the initials exactly when AvatarBrush falls back to a colour brush because there is no
    /// icon.
    /// </summary>
    public static Visibility InitialVis(ImageSource? icon) => icon is null ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>Ended rows without an icon fall back to a zinc-300 avatar.</summary>
    public static Brush AvatarBrush(ImageSource? icon, string hex, bool ended)
        => ended.Equals(true) && icon is null
            ? AvatarBrushes.Pastel(EndedAvatarHex)
            : AvatarBrush(icon, hex);

    /// <summary>Hide the description row on ended channels.</summary>
    public static Visibility VisTextUnlessEnded(string text, bool ended)
        => ended ? Visibility.Collapsed : VisText(text);

    /// <summary>Ended rows fade the avatar so they read as dimmed at a glance.</summary>
    public static double EndedAvatarOpacity(bool ended) => ended ? 0.6 : 1.0;

    /// <summary>Ended rows fade the title slightly.</summary>
    public static double EndedTextOpacity(bool ended) => ended ? 0.62 : 1.0;

    /// <summary>Live unread badge, hidden on ended rows.</summary>
    public static Visibility LiveBadgeVis(int badge, bool ended)
        => badge > 0 && !ended ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>Muted unread badge, shown only on ended rows.</summary>
    public static Visibility EndedBadgeVis(int badge, bool ended)
        => badge > 0 && ended ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Setting Selection raises PropertyChanged, which the Initialize handler turns into a
    /// Bindings.Update.
    /// </summary>
    private void OnDdayClick(object sender, RoutedEventArgs e)
        => ViewModel.Selection = new NavSelection(NavKind.Dday);

    private void OnTodoClick(object sender, RoutedEventArgs e)
        => ViewModel.Selection = new NavSelection(NavKind.Todo);

    private void OnCalendarClick(object sender, RoutedEventArgs e)
        => ViewModel.Selection = new NavSelection(NavKind.Calendar);

    private void OnDeveloperClick(object sender, RoutedEventArgs e)
        => ViewModel.Selection = new NavSelection(NavKind.Developer);

    private void OnSettingsClick(object sender, RoutedEventArgs e)
        => ViewModel.Selection = new NavSelection(NavKind.Settings);

    private void OnChannelRowClick(object sender, RoutedEventArgs e)
    {
        // Clicks whose sender carries no ChannelItem as DataContext are ignored.
        if ((sender as FrameworkElement)?.DataContext is not ChannelItem item) return;
        // Membership in MyChannels decides the kind; any other channel, including one in neither
        // list, is selected as a Subscription.
        var kind = ViewModel.MyChannels.Contains(item) ? NavKind.MyChannel : NavKind.Subscription;
        ViewModel.Selection = new NavSelection(kind, item.Id);
    }

    private async void OnAddCodeClick(object sender, RoutedEventArgs e)
        => await AddCodeDialog.ShowAsync(XamlRoot);

    private async void OnLoginClick(object sender, RoutedEventArgs e)
        => await AccountFlow.RunAsync(XamlRoot, AccountDialogOutcome.WantsLogin, null);

    private async void OnLogoutClick(object sender, RoutedEventArgs e)
    {
        // The exception is caught and logged, because an exception escaping an async void handler
        // would be raised on the UI thread.
        try { await AppServices.Account.LogoutAsync(); }
        catch (System.Exception ex) { CrashLog.Write("account/logout", ex); }
    }

    private async void OnCreateChannelClick(object sender, RoutedEventArgs e)
    {
        var channelId = await ChannelCreateDialog.ShowAsync(XamlRoot);
        // A null result leaves the selection as it was; otherwise the new channel is selected
        // under MyChannel.
        if (channelId is not null)
            ViewModel.Selection = new NavSelection(NavKind.MyChannel, channelId);
    }

    private void OnSearchTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Text placed in the box by choosing a suggestion does not re-filter the list; typed or
        // programmatic edits do.
        if (args.Reason != AutoSuggestionBoxTextChangeReason.SuggestionChosen)
            ViewModel.FilterChannels(sender.Text);
    }
}
