using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using TelsaLor.Core.Local;

namespace TelsaLor.App.Icons;

/// <summary>
/// 디데이 심볼(<see cref="DDaySymbols.All"/>)의 글리프와 한글 이름. 경로는 20px 기준이다.
/// </summary>
public static class DDayIcons
{
    private static readonly Dictionary<string, (string Path, string Label)> Table = new(StringComparer.Ordinal)
    {
        ["calendar"] = ("F1 M4 3H16A2 2 0 0 1 18 5V15A2 2 0 0 1 16 17H4A2 2 0 0 1 2 15V5A2 2 0 0 1 4 3Z M3.5 7.5V15A0.5 0.5 0 0 0 4 15.5H16A0.5 0.5 0 0 0 16.5 15V7.5Z", "달력"),
        ["star.fill"] = ("M10 2.4L12 7.85L17.8 8.07L13.23 11.65L14.82 17.23L10 14L5.18 17.23L6.77 11.65L2.2 8.07L8 7.85Z", "별"),
        ["flag.fill"] = ("M4 2.5H5.5V17.5H4Z M5.5 3H16L13.5 7L16 11H5.5Z", "깃발"),
        ["heart.fill"] = ("M10 17.2L8.9 16.2C4.9 12.6 2.3 10.2 2.3 7.2C2.3 4.8 4.2 2.9 6.6 2.9C8 2.9 9.3 3.5 10 4.6C10.7 3.5 12 2.9 13.4 2.9C15.8 2.9 17.7 4.8 17.7 7.2C17.7 10.2 15.1 12.6 11.1 16.2Z", "하트"),
        ["gift.fill"] = ("M3 7H9.25V10H3Z M10.75 7H17V10H10.75Z M4 11H9.25V17H4Z M10.75 11H16V17H10.75Z M10 7C8 3 5 3.5 5.5 5.5C6 7 8.5 7 10 7Z M10 7C12 3 15 3.5 14.5 5.5C14 7 11.5 7 10 7Z", "선물"),
        ["birthday.cake.fill"] = ("M3 11H17V17H3Z M4 8H16V10.5H4Z M9.25 4.5H10.75V7.5H9.25Z M10 1.5C10.8 2.5 10.9 3.5 10 4C9.1 3.5 9.2 2.5 10 1.5Z", "케이크"),
        ["graduationcap.fill"] = ("M10 3L19 7.5L10 12L1 7.5Z M5 10.2V13.5C5 15 7.5 16.5 10 16.5C12.5 16.5 15 15 15 13.5V10.2L10 12.7Z M17 8.5H18V14H17Z", "졸업"),
        ["airplane"] = ("M10 1.5C10.8 1.5 11.3 2.3 11.3 3.2V7.5L18 11.5V13.2L11.3 11.2V15L13.3 16.5V18L10 17L6.7 18V16.5L8.7 15V11.2L2 13.2V11.5L8.7 7.5V3.2C8.7 2.3 9.2 1.5 10 1.5Z", "비행기"),
        ["briefcase.fill"] = ("F1 M7 3.5H13A1 1 0 0 1 14 4.5V6H17A1 1 0 0 1 18 7V16A1 1 0 0 1 17 17H3A1 1 0 0 1 2 16V7A1 1 0 0 1 3 6H6V4.5A1 1 0 0 1 7 3.5Z M7.5 5V6H12.5V5Z", "업무"),
        ["creditcard.fill"] = ("F1 M3.5 4H16.5A1.5 1.5 0 0 1 18 5.5V14.5A1.5 1.5 0 0 1 16.5 16H3.5A1.5 1.5 0 0 1 2 14.5V5.5A1.5 1.5 0 0 1 3.5 4Z M2 7V9H18V7Z M4.5 12V13.5H8V12Z", "카드"),
        ["cart.fill"] = ("M1.5 2.5H4.6L5 4.5H18L15.9 12.5H6.6L6.9 14H16V15.5H5.7L3.4 4H1.5Z M7 16A1.5 1.5 0 1 1 7 19A1.5 1.5 0 1 1 7 16Z M14.5 16A1.5 1.5 0 1 1 14.5 19A1.5 1.5 0 1 1 14.5 16Z", "장보기"),
        ["house.fill"] = ("M10 2L18.5 9.5H16V17H12V12.5H8V17H4V9.5H1.5Z", "집"),
        ["pawprint.fill"] = ("M3.4 8A1.6 2 0 1 0 6.6 8A1.6 2 0 1 0 3.4 8Z M6.7 4.8A1.6 2.1 0 1 0 9.9 4.8A1.6 2.1 0 1 0 6.7 4.8Z M10.1 4.8A1.6 2.1 0 1 0 13.3 4.8A1.6 2.1 0 1 0 10.1 4.8Z M13.4 8A1.6 2 0 1 0 16.6 8A1.6 2 0 1 0 13.4 8Z M10 9.5C12.5 9.5 15 12.5 15 14.8C15 16.5 13.5 17 12.3 17C11.3 17 10.8 16.5 10 16.5C9.2 16.5 8.7 17 7.7 17C6.5 17 5 16.5 5 14.8C5 12.5 7.5 9.5 10 9.5Z", "반려동물"),
        ["book.fill"] = ("M2 4C4.5 3.5 7.5 3.8 9.25 5.2V16.5C7.5 15.3 4.5 15 2 15.5Z M18 4C15.5 3.5 12.5 3.8 10.75 5.2V16.5C12.5 15.3 15.5 15 18 15.5Z", "책"),
        ["cross.case.fill"] = ("F1 M7 3.5H13A1 1 0 0 1 14 4.5V6H17A1 1 0 0 1 18 7V16A1 1 0 0 1 17 17H3A1 1 0 0 1 2 16V7A1 1 0 0 1 3 6H6V4.5A1 1 0 0 1 7 3.5Z M7.5 5V6H12.5V5Z M9.1 8.5V10.6H7V12.4H9.1V14.5H10.9V12.4H13V10.6H10.9V8.5Z", "병원"),
        ["party.popper.fill"] = ("M2.5 17.5L6.5 6.5L13.5 13.5Z M11 2.5H12.5V5H11Z M15 5L16 6L14 8L13 7Z M15 9H17.5V10.5H15Z M8.5 3A1 1 0 1 1 8.5 5A1 1 0 1 1 8.5 3Z M16.5 13A1 1 0 1 1 16.5 15A1 1 0 1 1 16.5 13Z", "축하"),
    };

    /// <summary>
    /// 심볼의 글리프. 모르는 이름이나 null은 기본 달력으로 그린다.
    /// Geometry는 요소 하나에만 붙일 수 있으므로 부를 때마다 새로 만든다.
    /// </summary>
    public static Geometry Geometry(string? symbol)
    {
        var path = Table.TryGetValue(symbol ?? DDaySymbols.Default, out var e) ? e.Path : Table[DDaySymbols.Default].Path;
        return (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), path);
    }

    /// <summary>글리프에 붙는 한글 이름(자동화 이름·툴팁). 모르는 이름은 달력.</summary>
    public static string LabelFor(string symbol)
        => Table.TryGetValue(symbol, out var e) ? e.Label : Table[DDaySymbols.Default].Label;
}
