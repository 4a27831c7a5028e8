/*
 * Holds one IImGearRectangle, built by either constructor and exposed read-only through Bounds.
 * The overload that takes a rectangle stores a new ImGearRectangle made from it, not the passed
 * instance.
 */
using ImageGear.Core;

namespace HistoryActions
{
	internal struct RectangleValue : Palettes.IRectangleSource
	{
		
		[System.Runtime.CompilerServices.SpecialName]
		public IImGearRectangle Bounds()
		{
			return this.bounds;
		}

		private IImGearRectangle bounds;

		public RectangleValue(int left, int top, int width, int height)
		{
			this.bounds = new ImGearRectangle(left, top, width, height);
		}

		public RectangleValue(ImGearRectangle rectangle)
		{
			this.bounds = new ImGearRectangle(rectangle);
		}
	}
}
