/*
 * Writes the fill value's low 16 bits into count pixels. It starts at Offset plus StartOffset and
 * moves by Step each time.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class FillShortOperation : FillOperation
	{
		public FillShortOperation(int step, int startOffset, uint value)
			: base(step, startOffset, value)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			short[] data = (short[])pixels.Content;
			int index = pixels.Offset + StartOffset;
			while (count-- != 0)
			{
				data[index] = (short)(ushort)fillValue;
				index += Step;
			}
		}
	}
}
