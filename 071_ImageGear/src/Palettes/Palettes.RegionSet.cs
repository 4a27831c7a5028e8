/*
 * Groups four PixelRegion slots, all null after construction, so callers must check each one
 * before use.
 */
namespace Palettes
{
	internal class RegionSet
	{
		// Fields
		public PixelRegion Primary;
		public PixelRegion Secondary;
		public PixelRegion Tertiary;
		public PixelRegion Quaternary;

		// Constructors
		public RegionSet()
		{
      this.Primary = null;
      this.Secondary = null;
      this.Tertiary = null;
      this.Quaternary = null;
        }
    }
}
