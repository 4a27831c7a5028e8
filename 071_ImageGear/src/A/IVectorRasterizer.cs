/*
 * Renders a vector page through render settings, or rasterizes it into a new raster page. The
 * rasterize overloads can take resolutions and a bit depth in either order, and the last one also
 * takes an origin and size.
 */
using ImageGear.Core;

namespace A
{
	internal interface IVectorRasterizer
	{
		void Render(ImGearVectorPage page, IRenderSettings settings);

		ImGearRasterPage Rasterize(ImGearVectorPage page);

		ImGearRasterPage Rasterize(ImGearVectorPage page, double resolutionX, double resolutionY, int bitDepth);

		ImGearRasterPage Rasterize(ImGearVectorPage page, int bitDepth, double resolutionX, double resolutionY);

		ImGearRasterPage Rasterize(ImGearVectorPage page, ImGearDoublePoint origin, ImGearSize size, double resolutionX, double resolutionY, int bitDepth);
	}
}
