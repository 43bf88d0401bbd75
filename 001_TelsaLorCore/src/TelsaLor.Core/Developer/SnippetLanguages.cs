using System.Collections.Generic;
using System.Linq;

namespace TelsaLor.Core.Developer;

/// <summary>코드 예시에 쓰는 언어. 표시명과 저장 값을 한곳에서 잡는다.</summary>
public static class SnippetLanguages
{
    /// <summary>드롭다운에 표시하는 이름(curl은 전부 소문자).</summary>
    public static string DisplayName(this SnippetLanguage lang) => lang switch
    {
        SnippetLanguage.Curl   => "curl",
        SnippetLanguage.Node   => "Node",
        SnippetLanguage.Python => "Python",
        SnippetLanguage.Java   => "Java",
        SnippetLanguage.Php    => "PHP",
        _                      => "Go",
    };

    /// <summary>저장에 쓰는 소문자 식별자(예: "node").</summary>
    public static string Raw(this SnippetLanguage lang) => lang.ToString().ToLowerInvariant();

    /// <summary>소문자 식별자를 언어로 되돌린다. 알 수 없는 값은 Node.</summary>
    public static SnippetLanguage Parse(string raw)
        => All.FirstOrDefault(l => l.Raw() == raw, SnippetLanguage.Node);

    public static IReadOnlyList<SnippetLanguage> All { get; } = System.Enum.GetValues<SnippetLanguage>();
}
