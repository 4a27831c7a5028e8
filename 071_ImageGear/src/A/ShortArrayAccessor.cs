/*
 * Implements ArrayAccessor over a short[], with every access at index + offset. Reads narrower
 * than 16 bits drop the high byte, and unsigned reads reinterpret the sign. Writes of wider values
 * keep the low 16 bits.
 */
using A;
using System;

using ImageGear.Core;

namespace A
{
	internal class ShortArrayAccessor : ArrayAccessor
	{
		private short[] data;

		private int offset;

		public override Array Data
		{
			get
			{
				return data;
			}
			set
			{
				// Because of the cast to short[], assigning an array of another element type
				// throws InvalidCastException.
				data = (short[])value;
			}
		}

		public override int Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		public ShortArrayAccessor(short[] data, int offset)
		{
			this.data = data;
			this.offset = offset;
		}

		/// <summary>
		/// Keeps only the low 8 bits: 0x1234 reads as 0x34, and -1 reads as 255.
		/// </summary>
		public override byte GetByte(int index)
		{
			return (byte)this.data[index + offset];
		}

		public override void Set(int index, byte value)
		{
			this.data[index + this.offset] = value;
		}

		public override void Set(int index, short value)
		{
			this.data[index + this.offset] = value;
		}

		public override void Set(int index, ushort value)
		{
			this.data[index + this.offset] = (short)value;
		}

		/// <summary>
		/// In an unchecked context, 70000 is stored as 4464 (70000 - 65536).
		/// </summary>
		public override void Set(int index, int value)
		{
			this.data[index + this.offset] = (short)value;
		}

		public override void Set(int index, uint value)
		{
			this.data[index + this.offset] = (short)value;
		}

		public override short GetInt16(int index)
		{
			return this.data[index + offset];
		}

		public override void SetInt16(int index, short value)
		{
			this.data[index + this.offset] = value;
		}

		/// <summary>
		/// The short is sign-extended first, so -1 reads as 4294967295; Get with a ushort type
		/// returns 65535 for the same element.
		/// </summary>
		public override uint GetUInt32(int index)
		{
			return (uint)this.data[index + offset];
		}

		public override void SetUInt32(int index, uint value)
		{
			this.data[index + this.offset] = (short)value;
		}

		public override int GetInt32(int index)
		{
			return this.data[index + offset];
		}

		public override void SetInt32(int index, int value)
		{
			this.data[index + this.offset] = (short)value;
		}

		public override byte Get(int index, byte type)
		{
			return (byte)this.data[index + this.offset];
		}

		public override short Get(int index, short type)
		{
			return this.data[index + this.offset];
		}

		public override ushort Get(int index, ushort type)
		{
			return (ushort)this.data[index + this.offset];
		}

		public override int Get(int index, int type)
		{
			return this.data[index + this.offset];
		}

		public override uint Get(int index, uint type)
		{
			return (uint)this.data[index + this.offset];
		}

		public override ulong Get(int index, ulong type)
		{
			return (ulong)this.data[index + this.offset];
		}
	}
}
