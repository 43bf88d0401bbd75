namespace TelsaLor.App.Services;

using TelsaLor.Core.Operator;

using Windows.System;

/// <summary>웹 콘솔의 요금제 업그레이드 안내 페이지를 브라우저로 연다. TELSALOR_CONSOLE이 콘솔 주소를 바꾼다.</summary>
public static class UpgradeLink
{
    public static async Task OpenAsync()
        => await Launcher.LaunchUriAsync(ConsoleWebBase.Upgrade(Environment.GetEnvironmentVariable("TELSALOR_CONSOLE")));
}
