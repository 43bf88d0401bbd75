using CommunityToolkit.Mvvm.ComponentModel;
using TelsaLor.Core.Backup;

namespace TelsaLor.App.ViewModels;

/// <summary>백업 대상 한 항목. 체크박스의 뷰모델.</summary>
public partial class BackupKindRow : ObservableObject
{
    public required BackupSectionKind Kind { get; init; }
    public required string Label { get; init; }

    /// <summary>UI 자동화 AutomationId. 종류별로 고유해 테스트에서 찾는다.</summary>
    public string AutomationId => "BackupKind" + Kind;
    public required bool CanSelect { get; init; }

    [ObservableProperty] public partial bool IsSelected { get; set; }
}
