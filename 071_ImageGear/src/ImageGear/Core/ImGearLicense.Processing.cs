namespace ImageGear.Core
{
	// What the PDF library's SVG export (054) tells the licence: that an export runs. It only records it; the
	// feature and page checks stay as they are.
	public sealed partial class ImGearLicense
	{
		private static bool processing;

		internal static void SetProcessing(bool value)
		{
			processing = value;
		}
	}
}
