using System;
using System.Linq;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.Core.Developer;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;

namespace TelsaLor.App.Pages;

/// <summary>
/// 개발자 탭 — 채널의 API 키, 사용 사례·단계·언어별 연동 코드, 예시 둘러보기, 문서 시트.
/// 키의 상태는 <see cref="DeveloperKeyStore"/>가, 고른 사례·단계·언어는 <see cref="DeveloperSettings"/>가 갖는다.
/// </summary>
public sealed partial class DeveloperPage : Page
{
    static DeveloperKeyStore Keys => AppServices.Developer;

    // 문서 주소 — TELSALOR_WEB이 http(s) 절대 주소면 그곳, 아니면 운영 주소.
    readonly Uri _webBase = DeveloperLinks.WebBase(Environment.GetEnvironmentVariable("TELSALOR_WEB"));
    volatile bool _viewing;
    bool _reveal;
    bool _rendering;
    object? _renderedChannels;
    DevScenarioId _scenario = DevScenarioId.Web;
    string? _scenarioTab;
    DeveloperLinks.Doc? _doc;

    public DeveloperPage()
    {
        InitializeComponent();
        foreach (var lang in SnippetLanguages.All) LanguagePicker.Items.Add(lang.DisplayName());
        DocsView.NavigationStarting += OnDocsNavigationStarting;
        DocsView.CoreWebView2Initialized += (view, _) =>
        {
            if (view.CoreWebView2 is { } core) core.NewWindowRequested += OnDocsNewWindowRequested;
        };
        foreach (var doc in DeveloperLinks.Docs)
        {
            var link = new HyperlinkButton { Content = $"{doc.Title} · {doc.Subtitle}" };
            link.Click += (_, _) => OpenDoc(doc);
            DocsPanel.Children.Add(link);
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        _viewing = true;
        Keys.IsViewing = () => _viewing;
        Keys.Changed += OnKeysChanged;
        Keys.LoginRequired += OnLoginRequired;
        AppServices.Account.Changed += OnAccountChanged;
        Keys.OnAppear();
        RenderGuide();
        RenderKey();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        _viewing = false;
        Keys.Changed -= OnKeysChanged;
        Keys.LoginRequired -= OnLoginRequired;
        AppServices.Account.Changed -= OnAccountChanged;
        // 화면을 떠나면 원값을 들고 있지 않는다.
        _reveal = false;
        Keys.DropKey();
    }

    // 스토어 이벤트는 UI 스레드에서 온다고 보장하지 않는다.
    void OnKeysChanged(object? sender, EventArgs e) => DispatcherQueue.TryEnqueue(() =>
    {
        if (Keys.Key is null) _reveal = false;
        RenderKey();
        RenderSnippet();
    });

    void OnAccountChanged(object? sender, EventArgs e) => DispatcherQueue.TryEnqueue(() =>
    {
        // 채널 목록이 바뀌어 고른 채널이 사라졌으면 첫 채널로 옮긴다.
        if (Keys.ValidChannelId != Keys.SelectedChannelId) Keys.SelectedChannelId = Keys.ValidChannelId;
        RenderKey();
    });

    void OnLoginRequired(object? sender, EventArgs e) => DispatcherQueue.TryEnqueue(async () =>
    {
        if (_viewing) await LoginAsync();
    });

    async Task LoginAsync()
    {
        if (XamlRoot is null) return;
        if (await AccountFlow.RunAsync(XamlRoot, AccountDialogOutcome.WantsLogin) == AccountDialogOutcome.Done)
            Keys.OnAppear();
    }

    async void OnLoginClick(object sender, RoutedEventArgs e) => await LoginAsync();

    // ── API 키 ──────────────────────────────────────────────────

    void RenderKey()
    {
        var account = AppServices.Account;
        var loggedIn = account.LoggedIn;
        LoggedOutPanel.Visibility = loggedIn ? Visibility.Collapsed : Visibility.Visible;
        KeyCard.Visibility = loggedIn ? Visibility.Visible : Visibility.Collapsed;
        if (!loggedIn) return;

        var channels = account.Channels;
        _rendering = true;
        if (!ReferenceEquals(_renderedChannels, channels))
        {
            _renderedChannels = channels;
            ChannelPicker.Items.Clear();
            foreach (var c in channels) ChannelPicker.Items.Add(new ComboBoxItem { Content = c.Name, Tag = c.Id });
        }
        ChannelPicker.SelectedItem = ChannelPicker.Items.OfType<ComboBoxItem>()
            .FirstOrDefault(i => (string)i.Tag == Keys.SelectedChannelId);
        _rendering = false;

        var hasChannel = Keys.ValidChannelId is not null;
        NoChannelText.Visibility = channels.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        KeyRow.Visibility = hasChannel ? Visibility.Visible : Visibility.Collapsed;

        var state = Keys.State;
        var loading = state == DevKeyState.Loading;
        KeyText.Text = Keys.DisplayKey(_reveal);
        KeyBusy.IsActive = loading;
        KeyBusy.Visibility = loading ? Visibility.Visible : Visibility.Collapsed;
        RevealButton.Content = _reveal ? "숨기기" : "보기";
        var usable = hasChannel && !loading && state != DevKeyState.NeedsRotation;
        RevealButton.IsEnabled = usable;
        CopyKeyButton.IsEnabled = usable;

        if (state == DevKeyState.NeedsRotation)
        {
            KeyNotice.Severity = InfoBarSeverity.Warning;
            KeyNotice.Message = "이 키는 다시 볼 수 없습니다. 웹 콘솔에서 키를 새로 발급하세요.";
            KeyNoticeAction.Visibility = Visibility.Collapsed;
            KeyNotice.IsOpen = true;
        }
        else if (Keys.Notice is { } notice)
        {
            KeyNotice.Severity = Keys.NoticeIsPlan ? InfoBarSeverity.Warning : InfoBarSeverity.Error;
            KeyNotice.Message = notice;
            KeyNoticeAction.Content = Keys.NoticeIsPlan ? "요금제 보기" : "다시 시도";
            KeyNoticeAction.Visibility = Visibility.Visible;
            KeyNotice.IsOpen = true;
        }
        else KeyNotice.IsOpen = false;
    }

    void OnChannelChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || ChannelPicker.SelectedItem is not ComboBoxItem { Tag: string id }) return;
        _reveal = false;
        Keys.SelectedChannelId = id;
    }

    async void OnRevealClick(object sender, RoutedEventArgs e)
    {
        if (_reveal)
        {
            _reveal = false;
        }
        else
        {
            await Keys.EnsureKeyAsync();
            _reveal = Keys.Key is not null;
        }
        RenderKey();
        RenderSnippet();
    }

    async void OnCopyKeyClick(object sender, RoutedEventArgs e)
    {
        await Keys.EnsureKeyAsync();
        if (Keys.Key is not { } key) return;
        CopyText(key);
        CopyKeyButton.Content = "복사됨";
        await Task.Delay(1500);
        CopyKeyButton.Content = "복사";
    }

    async void OnKeyNoticeAction(object sender, RoutedEventArgs e)
    {
        if (Keys.NoticeIsPlan) await UpgradeLink.OpenAsync();
        else await Keys.EnsureKeyAsync();
    }

    // ── 사용 사례 · 단계 · 언어 · 코드 ──────────────────────────────

    void RenderGuide()
    {
        _rendering = true;
        LanguagePicker.SelectedIndex = SnippetLanguages.All.ToList().IndexOf(DeveloperSettings.Language);
        _rendering = false;
        RenderUseCases();
        RenderSteps();
        RenderSnippet();
        RenderScenarios();
    }

    void RenderUseCases()
    {
        var current = DeveloperSettings.UseCase;
        UseCasePanel.Children.Clear();
        foreach (var uc in DevUseCase.All)
        {
            var content = new StackPanel { Spacing = 2 };
            content.Children.Add(new TextBlock { Text = uc.Title, FontWeight = FontWeights.SemiBold });
            content.Children.Add(new TextBlock
            {
                Text = uc.SampleTitle + " · " + (uc.IsAsk ? "답 받기" : "알림"),
                FontSize = 12,
                Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
            });
            var button = new ToggleButton { Content = content, IsChecked = uc.Id == current.Id, MinWidth = 150 };
            button.Click += (_, _) =>
            {
                DeveloperSettings.UseCase = uc;
                RenderUseCases();
                RenderSteps();
                RenderSnippet();
            };
            UseCasePanel.Children.Add(button);
        }
    }

    void RenderSteps()
    {
        var expanded = DeveloperSettings.ExpandedStep;
        StepsPanel.Children.Clear();
        foreach (var step in IntegrationSteps.All)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            row.Children.Add(new TextBlock { Text = ((char)('①' + step.Number() - 1)).ToString(), FontWeight = FontWeights.SemiBold });
            row.Children.Add(new TextBlock { Text = step.Title(), FontWeight = FontWeights.SemiBold });
            row.Children.Add(new TextBlock
            {
                Text = step.Hint(),
                Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
            });
            var button = new ToggleButton
            {
                Content = row,
                IsChecked = step == expanded,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };
            button.Click += (_, _) =>
            {
                DeveloperSettings.ExpandedStep = step;
                RenderSteps();
                RenderSnippet();
            };
            StepsPanel.Children.Add(button);
        }
    }

    void RenderSnippet()
    {
        var step = DeveloperSettings.ExpandedStep;
        var uc = DeveloperSettings.UseCase;
        PlacementText.Text = step.Placement(uc);
        // 코드는 키를 환경변수에서 읽는다 — 그 값으로 넣을 키를 함께 보인다.
        EnvText.Text = "TELSALOR_API_KEY=" + Keys.DisplayKey(_reveal);
        CodeText.Text = DeveloperSnippets.Code(DeveloperSettings.Language, step, uc, AppServices.BaseUrl);
    }

    void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || LanguagePicker.SelectedIndex < 0) return;
        DeveloperSettings.Language = SnippetLanguages.All[LanguagePicker.SelectedIndex];
        RenderSnippet();
        RenderScenarios();
    }

    void OnCopyCodeClick(object sender, RoutedEventArgs e) => CopyText(CodeText.Text);

    // ── 예시 둘러보기 ────────────────────────────────────────────

    void RenderScenarios()
    {
        var all = DeveloperScenarios.All(AppServices.BaseUrl, DeveloperSettings.Language);
        ScenarioTiles.Children.Clear();
        foreach (var s in all)
        {
            var content = new StackPanel { Spacing = 2, MaxWidth = 260 };
            content.Children.Add(new TextBlock { Text = s.Title, FontWeight = FontWeights.SemiBold });
            content.Children.Add(new TextBlock { Text = s.TileSubtitle, FontSize = 12, TextWrapping = TextWrapping.Wrap });
            content.Children.Add(new TextBlock
            {
                Text = string.Join(" → ", s.TileFlow),
                FontSize = 12,
                TextWrapping = TextWrapping.Wrap,
                Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
            });
            var tile = new ToggleButton { Content = content, IsChecked = s.Id == _scenario, VerticalAlignment = VerticalAlignment.Stretch };
            tile.Click += (_, _) =>
            {
                _scenario = s.Id;
                _scenarioTab = null;
                RenderScenarios();
            };
            ScenarioTiles.Children.Add(tile);
        }
        RenderScenario(all.First(s => s.Id == _scenario));
    }

    void RenderScenario(DevScenario s)
    {
        var secondary = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"];
        var panel = ScenarioPanel.Children;
        panel.Clear();
        panel.Add(new TextBlock { Text = s.Headline, FontSize = 20, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        panel.Add(new TextBlock { Text = s.Lede, TextWrapping = TextWrapping.Wrap });
        if (s.Warning is { } warning)
            panel.Add(new InfoBar { Severity = InfoBarSeverity.Warning, Message = warning, IsOpen = true, IsClosable = false });

        // 흐름도
        var flow = new WrapPanel { HorizontalSpacing = 6, VerticalSpacing = 6 };
        for (var i = 0; i < s.Flow.Count; i++)
        {
            var box = s.Flow[i];
            if (i > 0) flow.Children.Add(new TextBlock { Text = "→", VerticalAlignment = VerticalAlignment.Center, Foreground = secondary });
            var inner = new StackPanel { Spacing = 2 };
            inner.Children.Add(new TextBlock { Text = box.Title, FontWeight = FontWeights.SemiBold });
            var detail = new TextBlock { Text = box.Detail, FontSize = 12, Foreground = secondary };
            if (box.Lit) detail.FontFamily = new FontFamily("Consolas");
            inner.Children.Add(detail);
            flow.Children.Add(new Border
            {
                Child = inner,
                Padding = new Thickness(10, 6, 10, 6),
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(box.Lit ? 2 : 1),
                BorderBrush = (Brush)ThemeRes.Current[box.Lit ? "AccentFillColorDefaultBrush" : "CardStrokeColorDefaultBrush"],
                Background = (Brush)ThemeRes.Current[box.Recv ? "SubtleFillColorSecondaryBrush" : "CardBackgroundFillColorDefaultBrush"],
            });
        }
        panel.Add(flow);

        // 준비
        panel.Add(new TextBlock { Text = s.PrepTitle, FontWeight = FontWeights.SemiBold });
        for (var i = 0; i < s.Prep.Count; i++)
            panel.Add(new TextBlock { Text = $"{i + 1}. {s.Prep[i]}", TextWrapping = TextWrapping.Wrap });

        // 코드 탭
        var tab = s.Tabs.FirstOrDefault(t => t.Id == _scenarioTab) ?? s.Tabs[0];
        var tabs = new WrapPanel { HorizontalSpacing = 6, VerticalSpacing = 6 };
        foreach (var t in s.Tabs)
        {
            var button = new ToggleButton { Content = t.Title, IsChecked = t.Id == tab.Id };
            button.Click += (_, _) =>
            {
                _scenarioTab = t.Id;
                RenderScenario(s);
            };
            tabs.Children.Add(button);
        }
        panel.Add(tabs);
        panel.Add(CodeBlock(tab.Code));
        panel.Add(new TextBlock { Text = tab.Note, TextWrapping = TextWrapping.Wrap, Foreground = secondary });

        if (s.ExtraTitle is { } extraTitle && s.ExtraCode is { } extraCode)
        {
            panel.Add(new TextBlock { Text = extraTitle, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
            panel.Add(CodeBlock(extraCode));
        }

        // 받는 쪽 미리보기
        panel.Add(new TextBlock { Text = $"{s.PreviewDate} {s.PreviewClock}", Foreground = secondary });
        foreach (var noti in s.Previews) panel.Add(PreviewCard(noti));

        foreach (var note in s.Notes)
            panel.Add(new TextBlock { Text = "· " + note, TextWrapping = TextWrapping.Wrap });

        // 관련 문서
        var docs = new WrapPanel { HorizontalSpacing = 6, VerticalSpacing = 6 };
        foreach (var slug in s.DocSlugs)
        {
            if (DeveloperLinks.Docs.FirstOrDefault(d => d.Slug == slug) is not { } doc) continue;
            var link = new HyperlinkButton { Content = doc.Title };
            link.Click += (_, _) => OpenDoc(doc);
            docs.Children.Add(link);
        }
        panel.Add(docs);
    }

    static Border CodeBlock(string code) => new()
    {
        Padding = new Thickness(12),
        CornerRadius = new CornerRadius(6),
        Background = (Brush)ThemeRes.Current["SolidBackgroundFillColorBaseBrush"],
        Child = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            HorizontalScrollMode = ScrollMode.Auto,
            VerticalScrollMode = ScrollMode.Disabled,
            Content = new TextBlock
            {
                Text = code, FontFamily = new FontFamily("Consolas"), FontSize = 13, IsTextSelectionEnabled = true,
            },
        },
    };

    static Border PreviewCard(DevPreviewNoti noti)
    {
        var secondary = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"];
        var body = new StackPanel { Spacing = 2 };
        body.Children.Add(new TextBlock { Text = $"{noti.App} · {noti.Time}", FontSize = 12, Foreground = secondary });
        body.Children.Add(new TextBlock { Text = noti.Title, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        body.Children.Add(new TextBlock { Text = noti.Body, TextWrapping = TextWrapping.Wrap });
        if (noti.Choices.Count > 0)
        {
            var choices = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Margin = new Thickness(0, 4, 0, 0) };
            foreach (var c in noti.Choices)
                choices.Children.Add(new Border
                {
                    Padding = new Thickness(10, 3, 10, 3),
                    CornerRadius = new CornerRadius(10),
                    BorderThickness = new Thickness(1),
                    BorderBrush = (Brush)ThemeRes.Current["CardStrokeColorDefaultBrush"],
                    Child = new TextBlock { Text = c, FontSize = 12 },
                });
            body.Children.Add(choices);
        }
        return new Border
        {
            Child = body,
            MaxWidth = 420,
            HorizontalAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(12, 8, 12, 8),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            BorderBrush = (Brush)ThemeRes.Current["CardStrokeColorDefaultBrush"],
            Background = (Brush)ThemeRes.Current["CardBackgroundFillColorDefaultBrush"],
        };
    }

    // ── 문서 시트 ───────────────────────────────────────────────

    void OpenDoc(DeveloperLinks.Doc doc)
    {
        _doc = doc;
        DocsTitle.Text = doc.Title;
        DocsSheet.Visibility = Visibility.Visible;
        DocsView.Source = DeveloperLinks.DocUrl(_webBase, doc.Slug);
    }

    // 문서 밖으로 나가는 링크는 시트에서 열지 않고 브라우저로 넘긴다.
    void OnDocsNavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        if (!Uri.TryCreate(args.Uri, UriKind.Absolute, out var uri) || DeveloperLinks.IsInsideDocs(uri, _webBase)) return;
        args.Cancel = true;
        OpenInBrowser(uri);
    }

    void OnDocsNewWindowRequested(CoreWebView2 sender, CoreWebView2NewWindowRequestedEventArgs args)
    {
        args.Handled = true;
        if (!Uri.TryCreate(args.Uri, UriKind.Absolute, out var uri)) return;
        if (DeveloperLinks.IsInsideDocs(uri, _webBase)) DocsView.Source = uri;
        else OpenInBrowser(uri);
    }

    static void OpenInBrowser(Uri uri)
    {
        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) _ = Launcher.LaunchUriAsync(uri);
    }

    void OnDocsInBrowserClick(object sender, RoutedEventArgs e)
    {
        if (_doc is { } doc) OpenInBrowser(DeveloperLinks.DocUrl(_webBase, doc.Slug, embed: false));
    }

    void OnDocsCloseClick(object sender, RoutedEventArgs e) => DocsSheet.Visibility = Visibility.Collapsed;

    static void CopyText(string text)
    {
        var package = new DataPackage();
        package.SetText(text);
        Clipboard.SetContent(package);
    }
}
