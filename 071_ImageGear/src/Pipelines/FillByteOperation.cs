/*
 * Writes the fill value as a byte into count pixels. It starts at Offset plus StartOffset and
 * moves by Step each time, with higher bits of the value cut off.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class FillByteOperation : FillOperation
	{
		public FillByteOperation(int step, int startOffset, uint value)
			: base(step, startOffset, value)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			byte[] data = (byte[])pixels.Content;
			int index = pixels.Offset + StartOffset;
			while (count-- != 0)
			{
				data[index] = (byte)fillValue;
				index += Step;
			}
		}
	}
}
