/*
 * Base for image scalers. The constructor captures both images' sizes, the source's channel count
 * and bytes per channel, and the source-to-target ratios. Run calls Prepare once and then
 * ProcessRow for each target row from top to bottom; both hooks do nothing here and are meant to
 * be overridden.
 */
using ImageGear.Core;

namespace Imaging
{
	internal class ScalerBase
	{
		protected ImGearDIB source;

		protected ImGearDIB target;

		protected int sourceWidth;

		protected int sourceHeight;

		protected int targetWidth;

		protected int targetHeight;

		protected double scaleX;

		protected double scaleY;

		protected int channelCount;

		protected int count;

		protected int bytesPerChannel;

		protected int[] sourceRowTables;

		protected int[] targetRowTables;

		public ScalerBase(ImGearDIB source, ImGearDIB result)
		{
			this.source = source;
			target = result;
			sourceWidth = source.Width;
			sourceHeight = source.Height;
			targetWidth = result.Width;
			targetHeight = result.Height;
			channelCount = source.ChannelCount;
			// Bits are rounded up to whole bytes: 12 bits per channel gives 2.
			bytesPerChannel = (source.BitsPerChannel + 7) / 8;
			// Ratios are source over target, so 2.0 means halving. Because the division is in
			// double, a zero target size gives infinity, or NaN when the source size is also zero,
			// rather than an exception.
			scaleX = (double)sourceWidth / (double)targetWidth;
			scaleY = (double)sourceHeight / (double)targetHeight;
		}

		public void Run()
		{
			Prepare();
			for (int i = 0; i < targetHeight; i++)
			{
				ProcessRow(i);
			}
		}

		protected virtual void ProcessRow(int resultY)
		{
		}

		protected virtual void Prepare()
		{
		}
	}
}
