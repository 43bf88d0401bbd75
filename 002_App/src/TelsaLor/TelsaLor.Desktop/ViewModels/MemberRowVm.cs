/*
 * Builds one member-list row from a subscriber and the channel store, working out its display
 * fields, push flag, release-request presence and selection state once, in From. All properties
 * are init-only, so a row is a snapshot. Changes to the store's selection or release requests
 * appear only after From builds a new row.
 */
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;

namespace TelsaLor.App.ViewModels;

/// <summary>会員一覧の 1 行。行ごとの導出（表示名・代理行・種別・頭文字・色・
/// 通知 on/off・リリース要求有無・選択モード）を 1 度だけ計算して flat に
/// 保持し、描画コールバックは所有データの構築と所有状態の再読だけにする。
/// スナップショット（行の Data はこの VM）で与える。</summary>
public sealed class MemberRowVm
{
    public required ConsoleSubscriber Sub { get; init; }
    /// <summary>
    /// Reads through Sub on each access instead of storing its own copy.
    /// </summary>
    public string SubscriptionId => Sub.SubscriptionId;
    public required string Name { get; init; }
    public required bool IsAnonymous { get; init; }
    /// <summary>続柄つき表示（代理行で有効）か worker か。行・詳細の見出しの差分根拠。</summary>
    public required string Subtitle { get; init; }
    public required string Initial { get; init; }
    public required string AvatarColor { get; init; }

    public required bool PushEnabled { get; init; }
    public required bool HasRelease { get; init; }
    public required bool Selecting { get; init; }
    public required bool Selected { get; init; }

    /// <summary>会員 1 件から行データを作る。リリース要求の有無と選択状態だけ
    /// 表示層が持つ（中身は形式・リリース操作の担当）。</summary>
    public static MemberRowVm From(ConsoleSubscriber sub, MyChannelStore store)
    {
        // Computed once so that Name and Initial come from the same string.
        var displayName = MyChannelLogic.DisplayName(sub);
        return new MemberRowVm
        {
            Sub = sub,
            Name = displayName,
            IsAnonymous = MemberRowText.IsAnonymous(sub),
            Subtitle = MemberRowText.Subtitle(sub),
            Initial = Avatar.InitialOf(displayName),
            AvatarColor = Avatar.ColorFor(sub.SubscriptionId),
            PushEnabled = sub.PushEnabled,
            HasRelease = store.ReleaseRequestFor(sub) is not null,
            Selecting = store.Selecting,
            Selected = store.SelectedSubs.Contains(sub.SubscriptionId),
        };
    }
}
