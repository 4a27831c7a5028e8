using System;

namespace A
{
	/// <summary>
	/// The array helpers the camera RAW filters call: C and E read a run of 16- and 32-bit values from bytes in a
	/// byte order, A writes 16-bit values to bytes, K copies the first elements of an array (the colour gains cut to
	/// their first three), O fills an array with one value.
	/// </summary>
	internal static class RAB
	{
		/// <summary>byteCount bytes holding the 16-bit values from values[offset] on.</summary>
		public static byte[] A(int byteCount, short[] values, int offset, ABB byteOrder)
		{
			byte[] bytes = new byte[byteCount];
			for (int i = 0; i < byteCount / 2; i++)
			{
				CBB.O(values[offset + i], bytes, 2 * i, byteOrder);
			}
			return bytes;
		}

		/// <summary>count 16-bit values read from buffer[offset] on.</summary>
		public static short[] C(int count, byte[] buffer, int offset, ABB byteOrder)
		{
			short[] values = new short[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = CBB.C(buffer, offset + 2 * i, byteOrder);
			}
			return values;
		}

		/// <summary>count 32-bit values read from buffer[offset] on.</summary>
		public static int[] E(int count, byte[] buffer, int offset, ABB byteOrder)
		{
			int[] values = new int[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = CBB.G(buffer, offset + 4 * i, byteOrder);
			}
			return values;
		}

		/// <summary>A new array of the same element type with the first length elements (the rest zero).</summary>
		public static Array K(Array array, int length)
		{
			Array result = Array.CreateInstance(array.GetType().GetElementType(), length);
			Array.Copy(array, result, Math.Min(length, array.Length));
			return result;
		}

		public static void O(short[] array, short value)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
		}
	}
}
