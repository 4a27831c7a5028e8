/*
 * Struct describing a region by id, count, flags, rectangle, layer and order, plus a PixelCounts
 * array that stays null until assigned.
 */
using ImageGear.Core;

#nullable disable
namespace App.Core;

internal struct RegionBounds
{
    public int Id;
    public int Count;
    public int Flags;
    public ImGearRectangle Bounds;
    public int Layer;
    public int Order;
    public PixelCounts[] Children;
}
