namespace TelsaLor.Core.Operator;

/// <summary>
/// A finished QR symbol: a <see cref="Size"/>×<see cref="Size"/> grid of dark modules, quiet zone not included.
/// </summary>
public sealed class QrMatrix
{
    private readonly bool[,] _modules;

    internal QrMatrix(int version, int mask, bool[,] modules)
    {
        Version = version;
        Mask = mask;
        _modules = modules;
        Size = modules.GetLength(0);
    }

    /// <summary>Modules per side — 21 for version 1, rising by four per version.</summary>
    public int Size { get; }
    /// <summary>Symbol version (1..40).</summary>
    public int Version { get; }
    /// <summary>The data mask applied to the data region, 0..7.</summary>
    public int Mask { get; }

    /// <summary>True for a dark module. Out-of-bounds reads as light, which is handy for the quiet zone.</summary>
    public bool this[int x, int y] => x >= 0 && y >= 0 && x < Size && y < Size && _modules[y, x];

    /// <summary>The raw grid, [row, column], dark = true.</summary>
    public bool[,] Modules => _modules;
}
