/*
 * Implements ArrayAccessor over a byte[], so every read and write lands at index + offset in that
 * one array. Reads widen the unsigned byte, so all getters return 0 to 255, and writes of wider
 * values keep only the low 8 bits.
 */
using A;
using System;


using ImageGear.Core;

namespace A
{
	/// <summary>
	/// GetDouble and SetDouble are not overridden, so this type inherits the base defaults of 0.0
	/// and a no-op.
	/// </summary>
	internal class ByteArrayAccessor : ArrayAccessor
	{
		private byte[] data;

		private int offset;

		/// <summary>
		/// The setter casts to byte[], so assigning any other array type throws
		/// InvalidCastException.
		/// </summary>
		public override Array Data
		{
			get
			{
				return data;
			}
			set
			{
				data = (byte[])value;
			}
		}

		/// <summary>
		/// Changing Offset moves every later access: with offset 8, GetByte(0) reads data[8].
		/// </summary>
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

		public ByteArrayAccessor(byte[] data, int offset)
		{
			this.data = data;
			this.offset = offset;
		}

		public override byte GetByte(int index)
		{
			return this.data[index + offset];
		}

		public override void Set(int index, byte value)
		{
			this.data[index + this.offset] = value;
		}

		/// <summary>
		/// Truncation example: Set(i, (short)0x1234) stores 0x34.
		/// </summary>
		public override void Set(int index, short value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override void Set(int index, ushort value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override void Set(int index, int value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override void Set(int index, uint value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override short GetInt16(int index)
		{
			return this.data[index + offset];
		}

		public override void SetInt16(int index, short value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override uint GetUInt32(int index)
		{
			return this.data[index + offset];
		}

		public override void SetUInt32(int index, uint value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override int GetInt32(int index)
		{
			return this.data[index + offset];
		}

		public override void SetInt32(int index, int value)
		{
			this.data[index + this.offset] = (byte)value;
		}

		public override byte Get(int index, byte type)
		{
			return this.data[index + this.offset];
		}

		public override short Get(int index, short type)
		{
			return this.data[index + this.offset];
		}

		public override ushort Get(int index, ushort type)
		{
			return this.data[index + this.offset];
		}

		public override int Get(int index, int type)
		{
			return this.data[index + this.offset];
		}

		public override uint Get(int index, uint type)
		{
			return this.data[index + this.offset];
		}

		public override ulong Get(int index, ulong type)
		{
			return this.data[index + this.offset];
		}
	}
}
