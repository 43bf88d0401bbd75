/*
 * Defines an immutable record that holds one run mode's display text, flow, tool tabs, mock and
 * previews. A static class turns each mode id into its lowercase enum name for CSS class names, so
 * Monitoring becomes monitoring, and lists the modes.
 */
using System.Collections.Generic;

namespace TelsaLor.Core.Developer;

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

    /// <summary>
    /// Holds the four modes in the order Web, Desktop, Monitoring, Script. It is built once when
    /// the class initializes and shared by every caller.
    /// </summary>
    public static IReadOnlyList<DevScenarioId> All { get; } =
        [DevScenarioId.Web, DevScenarioId.Desktop, DevScenarioId.Monitoring, DevScenarioId.Script];
}
