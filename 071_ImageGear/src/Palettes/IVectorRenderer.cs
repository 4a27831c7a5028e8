/*
 * Draws a vector page using IRectangleProperties options, or rasterizes it into a raster page. Two
 * overloads take the same scale and bit-depth values in opposite orders, so the argument types
 * decide which overload is called.
 */
using ImageGear.Core;

#nullable disable
namespace Palettes;

internal interface IVectorRenderer
{
    void Render(ImGearVectorPage page, IRectangleProperties options);

    ImGearRasterPage Rasterize(ImGearVectorPage page);

    ImGearRasterPage Rasterize(ImGearVectorPage page, double scaleX, double scaleY, int bitDepth);

    ImGearRasterPage Rasterize(ImGearVectorPage page, int bitDepth, double scaleX, double scaleY);

    ImGearRasterPage Rasterize(
      ImGearVectorPage page,
      ImGearDoublePoint origin,
      ImGearSize size,
      double scaleX,
      double scaleY,
      int bitDepth);
}
