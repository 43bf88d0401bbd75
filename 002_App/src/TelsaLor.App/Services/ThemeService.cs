using Microsoft.UI;
using Microsoft.UI.Xaml;

namespace TelsaLor.App.Services;

/// <summary>
/// 테마 모드 (시스템 / 라이트 / 다크).
/// </summary>
public enum ThemeMode
{
    System = 0,
    Light = 1,
    Dark = 2,
}

/// <summary>
/// 오늘 sticky 스킨 3종.
/// </summary>
public enum TodayStickySkin
{
    Glass = 0,
    Paper = 1,
    Accent = 2,
}
