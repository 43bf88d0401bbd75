using System.Runtime.InteropServices;

namespace TelsaLor.App.Services;

/// <summary>설치 구분: 개발 빌드는 이름 뒤에 "-dev"를 붙여 배포판과 설정·자격증명을 나눈다.</summary>
public static class AppIdentity
{
#if DEBUG
    public const string Suffix = "-dev";
#else
    public const string Suffix = "";
#endif

    private const int AppModelErrorNoPackage = 15700;

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int length, char[]? fullName);

    /// <summary>MSIX 패키지 정체성으로 실행 중인지.</summary>
    public static bool IsPackaged { get; } = IsRunningPackaged();

    private static bool IsRunningPackaged()
    {
        var length = 0;
        return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
    }
}

/// <summary>앱 데이터 위치: %LocalAppData%\TelsaLor{Suffix}.</summary>
public static class AppPaths
{
    public static string DataDir { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelsaLor" + AppIdentity.Suffix);

    /// <summary>LocalSettings가 쓰는 설정 파일(평문 JSON).</summary>
    public static string SettingsFile => Path.Combine(DataDir, "settings.json");
}
