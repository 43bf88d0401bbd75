using TelsaLor.Core.Local;

namespace TelsaLor.Core.Tests;

public class LunarCalendarTests
{
    [Fact]
    public void Leap_second_month_2023_round_trips()
    {
        Assert.True(DDayCalc.HasLeapMonth(2023, 2));
        Assert.False(DDayCalc.HasLeapMonth(2023, 3));
        var solar = DDayCalc.SolarDate(2023, 2, 1, leap: true);
        Assert.Equal(new DateTime(2023, 3, 22), solar!.Value.Date);
        Assert.Equal("음력 윤2월 1일", DDayCalc.LunarLabel(solar.Value));
        // 윤달 뒤의 달은 한 칸 밀린 순번에서 읽는다: 음력 4월 8일 2023 = 2023-05-27.
        Assert.Equal(new DateTime(2023, 5, 27), DDayCalc.SolarDate(2023, 4, 8, leap: false)!.Value.Date);
    }

    [Fact]
    public void Dates_the_table_lacks_are_null()
    {
        Assert.Null(DDayCalc.SolarDate(2024, 2, 1, leap: true)); // 2024년엔 윤달이 없다
        var days = DDayCalc.LunarDaysInMonth(2024, 1, leap: false);
        Assert.InRange(days, 29, 30);
        Assert.Null(DDayCalc.SolarDate(2024, 1, days + 1, leap: false));
        Assert.False(KoreanLunarTable.InRange(3000));
    }
}
