using System.Collections.Generic;

namespace TelsaLor.Core.Developer;

/// <summary>実行モード (CLAUDE.md §2.11)</summary>
public enum DevScenarioId { Web, Desktop, Monitoring, Script }

/// <summary>詳細ページの大きなフロー図の 1 枡 (<c>.step</c>)。</summary>
public sealed record DevFlowBox(string Label, string Detail, bool Computed = false);

/// <summary>つくり方ページのタブ 1 枚 (<c>.tp-tabs</c> / <c>.tp-panel</c>)。</summary>
public sealed record DevToolTab(string Name, string Language, string Code, string? Note = null);

/// <summary>ドキュメント画面のモック (CLAUDE.md §3.5.2)。Kind は website の MockKind に対応する。</summary>
public sealed record DevScenarioMock(string Kind, string? Label = null, bool Playing = false);

/// <summary>
/// 実行モード固有のプレビュー通知 (リファレンスの per-value SCEN)。
/// 各フィールドは template-preview と同名・同義 (ExpiresIn は "2m15s" / "1h30m" / "" 表記、空は非表示)。
/// Kind は split / numbers / timers / progress / log / cat。Tone は空 / ok / warn / err / info。
/// </summary>
public sealed record DevPreviewNoti(
    string Id,
    string Kind,
    string? Tone,
    string Title,
    string Body,
    string? Time,
    string? ExpiresIn,
    bool? Dismiss);

/// <summary>実行モード 1 つ分の表示内容と生成コード。</summary>
public sealed record DevScenario(
    DevScenarioId Id,
    string Title,
    string Icon,
    string TileSubtitle,
    IReadOnlyList<string> TileFlow,
    DevPreviewNoti TileSample,
    string Headline,
    string Lede,
    string Warning,
    IReadOnlyList<DevFlowBox> Flow,
    string PrepTitle,
    IReadOnlyList<string> Prep,
    IReadOnlyList<DevToolTab> Tabs,
    string ExtraTitle,
    string ExtraCode,
    DevScenarioMock Mock,
    string PreviewClock,
    string PreviewDate,
    IReadOnlyList<DevPreviewNoti> Previews,
    IReadOnlyList<string> Notes,
    IReadOnlyList<string> DocSlugs);

/// <summary>4 つの実行モード—表示内容と生成コードをまとめて持つ。モード追加は表を 1 つ足すだけ (CLAUDE.md §2.11)。</summary>
public static class DevScenarios
{
    /// <summary>CLASS 命名用の raw 値 (<c>dt--flow-&lt;raw&gt;</c> など)。</summary>
    public static string Raw(this DevScenarioId id) => id.ToString().ToLowerInvariant();

    public static IReadOnlyList<DevScenarioId> All { get; } =
        [DevScenarioId.Web, DevScenarioId.Desktop, DevScenarioId.Monitoring, DevScenarioId.Script];
}
