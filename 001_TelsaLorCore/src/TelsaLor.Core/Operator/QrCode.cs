using QRCoder;

namespace TelsaLor.Core.Operator;

/// <summary>문자열을 QR 심볼로 만든다(QRCoder, 오류 정정 M). 여백(quiet zone)은 떼어 낸다.</summary>
public static class QrCode
{
    private const int QuietZone = 4;
    private const int FormatMask = 0b101010000010010;

    public static QrMatrix Encode(string text)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
        var rows = data.ModuleMatrix;
        var size = rows.Count - 2 * QuietZone;
        var modules = new bool[size, size];
        for (var y = 0; y < size; y++)
            for (var x = 0; x < size; x++)
                modules[y, x] = rows[y + QuietZone][x + QuietZone];
        return new QrMatrix(data.Version, ReadMask(modules), modules);
    }

    /// <summary>왼쪽 위 형식 정보 15비트(행 8의 0..5·7·8열, 열 8의 7..0행)에서 마스크 번호를 읽는다.</summary>
    private static int ReadMask(bool[,] m)
    {
        var bits = 0;
        void Take(int row, int col) => bits = (bits << 1) | (m[row, col] ? 1 : 0);
        for (var col = 0; col <= 5; col++) Take(8, col);
        Take(8, 7);
        Take(8, 8);
        Take(7, 8);
        for (var row = 5; row >= 0; row--) Take(row, 8);
        return ((bits ^ FormatMask) >> 10) & 0b111;
    }
}
