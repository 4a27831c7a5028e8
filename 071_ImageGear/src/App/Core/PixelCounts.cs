/*
 * Struct of five integers, offset, width, height, depth and stride, all zero by default.
 */
#nullable disable
namespace App.Core;

internal struct PixelCounts
{
    public int Offset;
    public int Width;
    public int Height;
    public int Depth;
    public int Stride;
}
