/*
 * Exposes one method, Bounds, which returns an IImGearRectangle.
 */
using ImageGear.Core;

#nullable disable
namespace Palettes;

internal interface IRectangleSource
{
    IImGearRectangle Bounds();
}
