using CommunityToolkit.Mvvm.ComponentModel;

namespace TelsaLor.App.ViewModels;

/// <summary>
/// 좌측 네비 항목 종류.
/// </summary>
public enum NavKind
{
    None = 0,
    Dday,           // D-day
    Todo,           // 할일
    Calendar,       // 캘린더
    Developer,      // 개발자
    MyChannel,      // MY 채널
    Subscription,   // 구독
    Settings,       // 설정
}
