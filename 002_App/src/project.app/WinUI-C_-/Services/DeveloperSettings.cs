using TelsaLor.Core.Developer;

namespace TelsaLor.App.Services;

/// 개발자 섹션의 사용자 선택(켜짐/꺼짐·언어·펼친 단계)을 로컬 설정에 둔다 — 계정·서버와 무관한 기기 선호.
public static class DeveloperSettings
{
    private const string ShowSectionKey = "showDeveloperSection";
    private const string LanguageKey = "devSnippetLanguage";
    private const string ExpandedStepKey = "devExpandedStep";
    private const string UseCaseKey = "devUseCase";

    /// 개발자 섹션 표시. 기본은 켜짐 — 관리자도 뒤지지 않고 보이게 해 묻히던 문제를 푼다.
    public static bool ShowSection
    {
        get => LocalSettings.GetInt(ShowSectionKey) != 0;
        set
        {
            LocalSettings.Set(ShowSectionKey, value ? 1 : 0);
            Changed?.Invoke(null, EventArgs.Empty);
        }
    }

    /// 표시 언어.
    public static SnippetLanguage Language
    {
        get => SnippetLanguages.Parse(LocalSettings.GetString(LanguageKey));
        set => LocalSettings.Set(LanguageKey, SnippetLanguages.Raw(value));
    }

    /// 펼쳐 둔 단계.
    public static IntegrationStep ExpandedStep
    {
        get => IntegrationSteps.Parse(LocalSettings.GetInt(ExpandedStepKey));
        set => LocalSettings.Set(ExpandedStepKey, (int)value);
    }

    /// 고른 사용 사례 조합.
    public static DevUseCase UseCase
    {
        get => DevUseCase.ById(LocalSettings.GetString(UseCaseKey));
        set => LocalSettings.Set(UseCaseKey, value.Id);
    }

    /// 표시 설정이 바뀌면. 다른 화면을 바로 갱신한다.
    public static event EventHandler? Changed;
}
