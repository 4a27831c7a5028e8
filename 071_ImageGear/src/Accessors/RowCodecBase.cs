/*
 * Shared base for the row encoders: row width, height, a byte buffer sized by height, escape and
 * mode constants, and Slice, which copies part of a row before it is encoded.
 */
using System;

namespace Accessors
{
	internal class RowCodecBase : App.ByteConversion.ScanlineEncoder
	{
		protected const byte EscapeCode = 0;
		protected const byte EndOfLine = 0;
		protected const byte EndOfBitmap = 1;
		protected const short ModeStart = 0;
		protected const short ModeRun = 1;
		protected const short ModeLiteral = 2;
		public int Height;
		public byte[] Buffer;
		protected int RowWidth;
		public int Width
		{
			get
			{
				return this.RowWidth;
			}
		}
		public RowCodecBase()
		{
		}
		public RowCodecBase(bool write, int width, int height)
		{
			this.RowWidth = (write ? width : 0);
			this.Height = height;
			this.Buffer = new byte[height];
		}
		/// <summary>
		/// Copies length bytes from offset into a new array, so an encoder can rewrite the copy
		/// without changing the caller's buffer.
		/// </summary>
		protected byte[] Slice(byte[] source, int offset, int length)
		{
			byte[] array = new byte[length];
			for (int i = 0; i < length; i++)
			{
				array[i] = source[offset + i];
			}
			return array;
		}
		public override void Encode(Palettes.BinaryStream stream, byte[] buffer, int offset, int length)
		{
		}
	}
}
