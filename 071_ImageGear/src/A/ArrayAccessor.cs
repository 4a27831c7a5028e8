/*
 * Wraps a typed array and a base offset behind one abstract interface, so callers can read and
 * write elements as byte, short, int or unsigned values without knowing the element type. The
 * static Create overloads pick a concrete subclass from the array's runtime type. In the
 * subclasses shown, every indexed access is relative to Offset.
 */
using A;
using System;

using ImageGear.Core;

namespace A
{
	internal abstract class ArrayAccessor
	{
		public abstract Array Data { get; set; }

		public abstract int Offset { get; set; }

		protected ArrayAccessor()
		{
		}

		public static ArrayAccessor Create(ArrayAccessor source)
		{
			return Create(source.Data, source.Offset);
		}

		/// <summary>
		/// The offsets add up: a source at Offset 10 with offset 4 gives a new accessor over
		/// source.Data starting at element 14.
		/// </summary>
		public static ArrayAccessor Create(ArrayAccessor source, int offset)
		{
			return Create(source.Data, source.Offset + offset);
		}

		public static ArrayAccessor Create(ImGearArrayRef reference)
		{
			return Create(reference.Content, reference.Offset);
		}

		public static ArrayAccessor Create(Array data)
		{
			return Create(data, 0);
		}

		/// <summary>
		/// Tests byte[], short[], int[] and double[] in that order. An array matching none of these
		/// checks, including a null array, reaches the ZAB branch.
		/// </summary>
		public static ArrayAccessor Create(Array data, int offset)
		{
			ArrayAccessor result = null;
			if (data is byte[])
			{
				result = new ByteArrayAccessor((byte[])data, offset);
			}
			else if (data is short[])
			{
				result = new ShortArrayAccessor((short[])data, offset);
			}
			else if (data is int[])
			{
				result = new XAB((int[])data, offset);
			}
			else if (data is double[])
			{
				result = new YAB((double[])data, offset);
			}
			else
			{
				result = new ZAB(data, offset);
			}
			return result;
		}

		public abstract byte GetByte(int index);

		public abstract void Set(int index, byte value);

		public abstract void Set(int index, short value);

		public abstract void Set(int index, ushort value);

		public abstract void Set(int index, int value);

		public abstract void Set(int index, uint value);

		public abstract short GetInt16(int index);

		public abstract void SetInt16(int index, short value);

		public abstract uint GetUInt32(int index);

		public abstract void SetUInt32(int index, uint value);

		public abstract int GetInt32(int index);

		public abstract void SetInt32(int index, int value);

		/// <summary>
		/// A subclass that does not override these keeps the defaults: SetDouble does nothing and
		/// GetDouble returns 0.0.
		/// </summary>
		public virtual void SetDouble(int index, double value)
		{
		}

		public virtual double GetDouble(int index)
		{
			return 0.0;
		}

		public abstract byte Get(int index, byte type);

		public abstract short Get(int index, short type);

		public abstract ushort Get(int index, ushort type);

		public abstract int Get(int index, int type);

		public abstract uint Get(int index, uint type);

		public abstract ulong Get(int index, ulong type);
	}
}
