/*
 * Holds four edge coordinates and a long Offset; a new region has all edges at 0 and Offset at -1.
 */
namespace Palettes
{
	internal class PixelRegion
	{
		// Fields
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		public long Offset;

		// Constructors
		public PixelRegion()
		{
      this.Left = 0;
      this.Top = 0;
      this.Right = 0;
      this.Bottom = 0;
      this.Offset = -1L;
        }
    }
}
