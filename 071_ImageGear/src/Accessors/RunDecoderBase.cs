/*
 * Shared base for the run-length row decoders: a DecoderState that persists between Decode calls
 * and a FillRun helper.
 */
using ImageGear.Core;

namespace Accessors
{
	internal class RunDecoderBase : App.ByteConversion.ScanlineDecoder
	{
		protected const byte StateInit = 0;
		protected const byte StateLiteral = 0;
		protected const byte StateRepeat = 1;
		protected const byte StateRaw = 2;
		protected const byte StateEnd = 3;
		protected DecoderState State;
		public RunDecoderBase()
		{
		}
		public override void Decode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
		}
		/// <summary>
		/// Writes count copies of value from position and leaves position just past them; a count
		/// of 0 writes nothing.
		/// </summary>
		protected void FillRun(byte[] buffer, ref int position, byte value, int count)
		{
			for (int i = 0; i < count; i++)
			{
				buffer[position++] = value;
			}
		}
		protected struct DecoderState
		{
			public byte[] Table;
			public byte Mode;
		}
	}
}
