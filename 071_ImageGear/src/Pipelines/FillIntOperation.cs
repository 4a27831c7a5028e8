/*
 * Writes the fill value as an int into count pixels. It starts at Offset plus StartOffset,
 * advances by Step, and reinterprets the uint bits as int.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class FillIntOperation : FillOperation
	{
		public FillIntOperation(int step, int startOffset, uint value)
			: base(step, startOffset, value)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			int[] data = (int[])pixels.Content;
			int index = pixels.Offset + StartOffset;
			while (count-- != 0)
			{
				data[index] = (int)fillValue;
				index += Step;
			}
		}
	}
}
