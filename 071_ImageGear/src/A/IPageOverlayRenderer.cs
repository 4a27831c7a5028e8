/*
 * Draws and hit-tests two overlay layers on a displayed page, content and selection. Every method
 * takes the same view, page display, surface, x/y offset, selected flag and scale. The draw
 * methods also take a context object, a preview flag and an opacity.
 */
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
	internal interface IPageOverlayRenderer
	{
		void DrawContent(IImGearScrollableView view, ImGearPageDisplay pageDisplay, IDrawingSurface surface, int offsetX, int offsetY, bool selected, object context, double scale, bool preview, double opacity);

		void DrawSelection(IImGearScrollableView view, ImGearPageDisplay pageDisplay, IDrawingSurface surface, int offsetX, int offsetY, bool selected, object context, double scale, bool preview, double opacity);

		/// <summary>
		/// The hit tests take a point in doubles instead of a context, preview flag or opacity, and
		/// return an int.
		/// </summary>
		int HitTestContent(ImGearDoublePoint point, IImGearScrollableView view, ImGearPageDisplay pageDisplay, IDrawingSurface surface, int offsetX, int offsetY, bool selected, double scale);

		int HitTestSelection(ImGearDoublePoint point, IImGearScrollableView view, ImGearPageDisplay pageDisplay, IDrawingSurface surface, int offsetX, int offsetY, bool selected, double scale);
	}
}
