using TelsaLor.Core.Operator;

namespace TelsaLor.Core.Tests;

public class OperatorAssetsTests
{
    [Fact]
    public void Qr_of_a_subscribe_url_has_its_versions_size()
    {
        var qr = QrCode.Encode(MyChannelLogic.SubscribeUrl("ABCD1234"));
        Assert.Equal(17 + 4 * qr.Version, qr.Size);
        Assert.InRange(qr.Mask, 0, 7);
        // 왼쪽 위 찾기 패턴: 7×7 테두리는 어둡고 바로 안쪽 고리는 밝다.
        Assert.True(qr[0, 0] && qr[6, 6] && qr[0, 6]);
        Assert.False(qr[1, 1]);
        Assert.False(qr[-1, 0]);
    }

    [Fact]
    public void Emoji_palette_loads_from_the_embedded_resource()
    {
        var palette = EmojiPalette.Load();
        Assert.NotEmpty(palette.Categories);
        Assert.All(palette.Categories, c => Assert.NotEmpty(c.Emoji));
    }
}
