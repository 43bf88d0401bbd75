/*
 * Lists the locally stored D-days as an upcoming section and a past section, with a hero card for
 * the first upcoming entry, and rebuilds all of it from DDayService on every Reload. Reload runs
 * on navigation, on each store Changed event and on each search edit. Row, hero and menu handlers
 * keep only an Id in Tag or DataContext and read the record again before editing or deleting. The
 * public static helpers map row flags to brushes, opacity, padding and visibility.
 */
using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Icons;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Pages;

public sealed partial class DDayPage : Page
{
    /// <summary>
    /// Null and empty both mean no filter, so the first Reload lists every D-day.
    /// </summary>
    string? _query = "";
    /// <summary>
    /// Id taken from the navigation parameter; it marks matching rows as highlighted and is cleared
    /// when the page is left.
    /// </summary>
    string? _highlightId;

    public DDayPage() => InitializeComponent();

    protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // A parameter that is not a string gives null, meaning no row is highlighted.
        _highlightId = e.Parameter as string;
        Reload();
        // Paired with the unsubscribe in OnNavigatedFrom; without it every visit would add another
        // handler and Reload would run once per earlier visit.
        AppServices.Store.Changed += OnStoreChanged;
    }

    protected override void OnNavigatedFrom(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        _highlightId = null;
        AppServices.Store.Changed -= OnStoreChanged;
    }

    /// <summary>
    /// Queuing on the page's DispatcherQueue keeps Reload, which touches UI elements, on the UI
    /// thread whichever thread raises Changed.
    /// </summary>
    void OnStoreChanged(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(Reload);

    void Reload()
    {
        var all = DDayService.All();
        var now = DateTimeOffset.Now;
        // The title match ignores case, so the query "trip" keeps a D-day titled "Trip".
        var visible = string.IsNullOrEmpty(_query)
            ? all
            : all.Where(d => d.Title.Contains(_query, StringComparison.OrdinalIgnoreCase)).ToList();

        // 지난 것은 숨기지 않고 따로 둔다
        var groups = DDayCalc.Partition(visible, now);
        var sections = new List<DDayGroup>();
        // Add skips empty lists, so there can be zero, one or two sections, with upcoming always
        // first.
        Add(sections, "예정", groups.Upcoming, now, _highlightId);
        Add(sections, "지남", groups.Past, now, _highlightId);
        Groups.ItemsSource = sections;
        // The hero uses the filtered list, so a search that matches no upcoming item hides it.
        ShowHero(groups.Upcoming.FirstOrDefault(), now);

        // Nearest is taken from the unfiltered list, so the subtitle does not change with the
        // search.
        var nearest = DDayCalc.Nearest(all, now);
        SubtitleText.Text = nearest == null
            ? "이 기기에 저장"
            : $"{DDayCalc.Label(DDayCalc.Days(DDayCalc.NextOccurrence(nearest, now), now))} · {nearest.Title}";

        // With both sections empty, the text tells "no D-days at all" apart from "nothing matches
        // the search".
        EmptyPanel.Visibility = sections.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        EmptyText.Text = all.Count == 0 ? "디데이가 없습니다. 「디데이 추가」로 시작하세요." : "검색과 맞는 디데이가 없습니다.";
    }

    void ShowHero(LocalDDay? nearest, DateTimeOffset now)
    {
        if (nearest == null) { HeroCard.Visibility = Visibility.Collapsed; return; }
        var row = DDayRow.From(nearest, now);

        HeroCard.Visibility = Visibility.Visible;
        // Each Tag holds the Id, which Find uses to look the record up in the edit, delete and
        // double-tap handlers.
        HeroCard.Tag = row.Id;
        HeroEditMenu.Tag = row.Id;
        HeroDeleteMenu.Tag = row.Id;
        HeroDayLabel.Text = row.DayLabel;
        HeroTitle.Text = row.Title;
        HeroOrdinalText.Text = row.OrdinalText;
        HeroOrdinal.Visibility = VisText(row.OrdinalText);
        HeroMeta.Text = row.MetaText;
        HeroRepeatText.Text = row.RepeatText;
        HeroRepeat.Visibility = VisText(row.RepeatText);
        HeroReminderText.Text = row.ReminderText;
        HeroReminder.Visibility = Vis(row.HasReminder);
        HeroIcon.Data = DDayIcons.Geometry(row.Symbol);
    }

    static void Add(List<DDayGroup> into, string label, IReadOnlyList<LocalDDay> items, DateTimeOffset now, string? highlightId)
    {
        // Skipping an empty list keeps a section header from showing with no rows under it.
        if (items.Count == 0) return;
        into.Add(new DDayGroup
        {
            Label = label,
            Rows = items.Select(d => DDayRow.From(d, now, highlightId)).ToList(),
        });
    }

    void OnRowLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement el)
        {
            var context = el.DataContext;
            // Scrolls the highlighted row into view as soon as its element loads.
            if (context is not null && IsHighlightedRow(context)) el.StartBringIntoView();
        }
    }

    static bool IsHighlightedRow(object context) => context is DDayRow row && row.IsHighlighted;

    static LocalDDay? Find(object? sender)
    {
        // Gives null when the Tag holds no string or when no stored D-day has that Id any more.
        var id = (sender as FrameworkElement)?.Tag as string;
        return id == null ? null : DDayService.All().FirstOrDefault(d => d.Id == id);
    }

    static LocalDDay? FindRow(object? sender)
    {
        // Reads the current record from the store by Id so the dialog edits stored data rather
        // than the row snapshot.
        if ((sender as FrameworkElement)?.DataContext is not DDayRow row) return null;
        return DDayService.All().FirstOrDefault(d => d.Id == row.Id);
    }

    async void OnRowDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        var existing = FindRow(sender);
        if (existing != null)
            await DDayEditDialog.ShowAsync(XamlRoot, existing);
    }

    async void OnHeroDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        var existing = Find(sender);
        if (existing != null)
            await DDayEditDialog.ShowAsync(XamlRoot, existing);
    }

    void OnRowPointerEntered(object sender, PointerRoutedEventArgs e) => RowHover.SetVisible(sender, true);
    void OnRowPointerExited(object sender, PointerRoutedEventArgs e) => RowHover.SetVisible(sender, false);

    async void OnAdd(object sender, RoutedEventArgs e) =>
        await DDayEditDialog.ShowAsync(XamlRoot);

    async void OnEdit(object sender, RoutedEventArgs e)
    {
        var existing = Find(sender);
        if (existing != null)
            await DDayEditDialog.ShowAsync(XamlRoot, existing);
    }

    async void OnDelete(object sender, RoutedEventArgs e)
    {
        var dday = Find(sender);
        if (dday == null) return;
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "디데이를 지울까요?",
            Content = $"«{dday.Title}»을(를) 목록에서 지웁니다. 되돌릴 수 없습니다.",
            PrimaryButtonText = "삭제",
            CloseButtonText = "취소",
            DefaultButton = ContentDialogButton.Close,
        };
        // The default button is Close, so confirming by default cancels, and the record is deleted
        // only on the primary button.
        if (await DialogHost.ShowAsync(dialog) == ContentDialogResult.Primary)
            DDayService.Delete(dday.Id);
    }

    void OnSearchChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Chosen suggestions are ignored, while other text changes reload. Trim turns "  trip "
        // into "trip" and an all-space query into "", which shows everything.
        if (args.Reason != AutoSuggestionBoxTextChangeReason.SuggestionChosen)
        {
            _query = sender.Text.Trim();
            Reload();
        }
    }

    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;
    public static Visibility VisNot(bool value) => value ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Highlight wins over today: a highlighted row for today still gets the accent border.
    /// </summary>
    public static Brush RowBorder(bool today, bool highlighted) =>
        (Brush)ThemeRes.Current[highlighted ? "AccentFillColorDefaultBrush"
            : today ? "DDayHeroBorderBrush" : "CardStrokeColorDefaultBrush"];

    public static Brush RowBackground(bool today) =>
        (Brush)ThemeRes.Current[today ? "DDayHeroBackgroundBrush" : "CardBackgroundFillColorDefaultBrush"];

    /// <summary>
    /// Past rows are drawn at 60% opacity.
    /// </summary>
    public static double RowOpacity(bool past) => past ? 0.6 : 1.0;

    /// <summary>
    /// Today gets an accent-filled count with 8 by 4 padding from CountPadding; other days get a
    /// transparent background and no padding.
    /// </summary>
    public static Brush CountBackground(bool today) =>
        today ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"] : new SolidColorBrush(Colors.Transparent);

    public static Thickness CountPadding(bool today) =>
        today ? new Thickness(8, 4, 8, 4) : new Thickness(0);

    public static Brush SymbolBrush(bool past) =>
        (Brush)ThemeRes.Current[past ? "TextFillColorSecondaryBrush" : "AccentTextFillColorPrimaryBrush"];

    public static Brush PastelBrush(string appId) => AvatarBrushes.Pastel(Avatar.ColorFor(appId));

    public static Visibility VisText(string? text) => string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;

    public static Microsoft.UI.Xaml.Media.Geometry? SymbolIcon(string? symbol) => DDayIcons.Geometry(symbol);
    /// <summary>
    /// Past titles use the secondary text brush, the same one SymbolBrush uses for past symbols.
    /// </summary>
    public static Brush TitleBrush(bool past) =>
        (Brush)ThemeRes.Current[past ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];

    // 대비는 기능이라 해제되거나 낯선 강조 색으로 바뀌면 안 된다. 오늘의 숫자는 토큰에서만 잡는다.
    public static Brush DayBrush(bool today, bool past) =>
        (Brush)ThemeRes.Current[today ? "TextOnAccentFillColorPrimaryBrush"
            : past ? "TextFillColorSecondaryBrush" : "AccentTextFillColorPrimaryBrush"];
}
