using TelsaLor.App.Services;

namespace TelsaLor.Core.Tests;

/// <summary>앱의 운영자 응답 알림 클릭 인수의 왕복과 거절.</summary>
public sealed class AppToastArgsTests
{
    private static Dictionary<string, string> Args(string pairs) =>
        pairs.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => p[1]);

    [Fact]
    public void Operator_toast_args_round_trip()
    {
        var args = new OperatorToastArgs("app1", "m1");
        Assert.True(OperatorToastArgs.TryParse(args.ToArguments(), out var parsed));
        Assert.Equal(args, parsed);
    }

    [Theory]
    [InlineData("action=open;app=app1;mid=m1")]     // 메시지 알림의 클릭
    [InlineData("action=oprep;app=app1")]           // 응답 id 없음
    [InlineData("action=oprep;mid=m1;app=")]        // 빈 채널
    public void Operator_toast_args_refuse_other_clicks(string pairs) =>
        Assert.False(OperatorToastArgs.TryParse(Args(pairs), out _));
}
