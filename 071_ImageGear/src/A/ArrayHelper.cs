/*
 * Converts between typed arrays and byte buffers, reads 16- and 32-bit values out of byte buffers
 * in a chosen byte order, and fills, compares and resizes arrays. All members are static and keep
 * no state. The per-element byte work is delegated to CBB, with ABB selecting the byte order where
 * it is passed on. Methods that take a source index advance it by the element's byte size for each
 * element, so callers must supply buffers long enough for the requested count or length.
 */
using System;


using ImageGear.Core;

namespace A
{
	internal sealed class ArrayHelper
	{
		private ArrayHelper()
		{
		}

		/// <summary>
		/// length is the size of the returned byte array, not an element count. The loop stops once
		/// fewer than two bytes remain, so length 5 writes two shorts into bytes 0-3 and leaves
		/// byte 4 zero. source needs at least length/2 elements from sourceIndex.
		/// </summary>
		public static byte[] ToBytes(int length, short[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 1; i += 2)
			{
				CBB.O(source[sourceIndex], result, i, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		public static byte[] ToBytes(int length, ushort[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 1; i += 2)
			{
				CBB.O((short)source[sourceIndex], result, i, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		/// <summary>
		/// Only whole 4-byte values are written: length 10 writes two ints into bytes 0-7 and
		/// leaves bytes 8 and 9 zero.
		/// </summary>
		public static byte[] ToBytes(int length, int[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 3; i += 4)
			{
				CBB.O(source[sourceIndex], result, i, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		public static byte[] ToBytes(int length, uint[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 3; i += 4)
			{
				CBB.O((int)source[sourceIndex], result, i, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		/// <summary>
		/// Each rational fills 8 bytes, numerator first and denominator in the next 4. Length 20
		/// writes two rationals and leaves bytes 16-19 zero.
		/// </summary>
		public static byte[] ToBytes(int length, ImGearRationalInt[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 7; i += 8)
			{
				CBB.O(source[sourceIndex].Numerator, result, i, byteOrder);
				CBB.O(source[sourceIndex].Denominator, result, i + 4, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		public static byte[] ToBytes(int length, ImGearRationalUInt[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 7; i += 8)
			{
				CBB.O(source[sourceIndex].Numerator, result, i, byteOrder);
				CBB.O(source[sourceIndex].Denominator, result, i + 4, byteOrder);
				sourceIndex++;
			}
			return result;
		}

		public static byte[] ToBytes(int length, float[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 3; i += 4)
			{
				CBB.O(source[sourceIndex], result, i);
				sourceIndex++;
			}
			return result;
		}

		public static byte[] ToBytes(int length, double[] source, int sourceIndex, ABB byteOrder)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length - 7; i += 8)
			{
				CBB.O(source[sourceIndex], result, i);
				sourceIndex++;
			}
			return result;
		}

		/// <summary>
		/// Keeps the bit pattern, so in an unchecked context values above 127 turn negative; for
		/// example, 200 becomes -56.
		/// </summary>
		public static sbyte[] ToSBytes(byte[] source)
		{
			sbyte[] result = new sbyte[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (sbyte)source[i];
			}
			return result;
		}

		/// <summary>
		/// count is the number of shorts produced. Each one consumes 2 bytes from sourceIndex, so
		/// the source needs 2*count bytes from there.
		/// </summary>
		public static short[] ToShorts(int count, byte[] source, int sourceIndex, ABB byteOrder)
		{
			short[] result = new short[count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = CBB.C(source, sourceIndex, byteOrder);
				sourceIndex += 2;
			}
			return result;
		}

		public static ushort[] ToUShorts(byte[] source)
		{
			ushort[] result = new ushort[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = source[i];
			}
			return result;
		}

		public static ushort[] ToUShorts(short[] source)
		{
			ushort[] result = new ushort[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (ushort)source[i];
			}
			return result;
		}

		/// <summary>
		/// Reads count ints of 4 bytes each, starting at sourceIndex.
		/// </summary>
		public static int[] ToInts(int count, byte[] source, int sourceIndex, ABB byteOrder)
		{
			int[] result = new int[count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = CBB.G(source, sourceIndex, byteOrder);
				sourceIndex += 4;
			}
			return result;
		}

		public static uint[] ToUInts(byte[] source)
		{
			uint[] result = new uint[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = source[i];
			}
			return result;
		}

		/// <summary>
		/// The short is sign-extended before the unsigned cast, so -1 becomes 4294967295 rather
		/// than 65535.
		/// </summary>
		public static uint[] ToUInts(short[] source)
		{
			uint[] result = new uint[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (uint)source[i];
			}
			return result;
		}

		public static uint[] ToUInts(int[] source)
		{
			uint[] result = new uint[source.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (uint)source[i];
			}
			return result;
		}

		/// <summary>
		/// No byte order is taken here; values are read 4 bytes apart by CBB.M, as doubles below
		/// are read 8 apart by CBB.N.
		/// </summary>
		public static float[] ToFloats(int count, byte[] source, int sourceIndex)
		{
			float[] result = new float[count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = CBB.M(source, sourceIndex);
				sourceIndex += 4;
			}
			return result;
		}

		public static double[] ToDoubles(int count, byte[] source, int sourceIndex)
		{
			double[] result = new double[count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = CBB.N(source, sourceIndex);
				sourceIndex += 8;
			}
			return result;
		}

		/// <summary>
		/// Each element consumes 8 bytes: the numerator from the first 4 and the denominator from
		/// the next 4, both read in byteOrder.
		/// </summary>
		public static ImGearRationalInt[] ToRationals(int count, byte[] source, int sourceIndex, ABB byteOrder)
		{
			ImGearRationalInt[] result = new ImGearRationalInt[count];
			for (int i = 0; i < result.Length; i++)
			{
				ref ImGearRationalInt numeratorItem = ref result[i];
				numeratorItem.Numerator = CBB.G(source, sourceIndex, byteOrder);
				sourceIndex += 4;
				ref ImGearRationalInt denominatorItem = ref result[i];
				denominatorItem.Denominator = CBB.G(source, sourceIndex, byteOrder);
				sourceIndex += 4;
			}
			return result;
		}

		/// <summary>
		/// Orders arrays element by element; when the shared prefix matches, the shorter array
		/// sorts first. [1,2,3] against [1,5] gives 2-5 = -3, and [1,2] against [1,2,0] gives 2-3 =
		/// -1.
		/// </summary>
		public static int Compare(int[] first, int[] second)
		{
			int difference = Compare(first, second, Math.Min(first.Length, second.Length));
			if (difference != 0)
			{
				return difference;
			}
			return first.Length - second.Length;
		}

		/// <summary>
		/// Returns the difference of the first unequal pair among the first count elements, or 0 if
		/// they all match. Both arrays need at least count elements.
		/// </summary>
		public static int Compare(int[] first, int[] second, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (first[i] != second[i])
				{
					return first[i] - second[i];
				}
			}
			return 0;
		}

		/// <summary>
		/// Creates a new array of the same element type. When growing, the extra slots keep their
		/// default value; when shrinking, the tail is dropped.
		/// </summary>
		public static Array Resize(Array source, int length)
		{
			Type elementType = source.GetType().GetElementType();
			Array result = Array.CreateInstance(elementType, length);
			Array.Copy(source, 0, result, 0, Math.Min(source.Length, length));
			return result;
		}

		/// <summary>
		/// Reads count 16-bit words from source starting at byte 0 (word i at byte 2*i) and stores
		/// only each word's low byte, from destinationIndex on. With a mask, a word whose low byte
		/// shares any bit with mask gets bits ORed in before truncation, so bits must have a value
		/// whenever mask does; for example, low byte 0x81 with mask 0x80 passes. ABB.ILSwapBytes
		/// selects CBB.D for reading, and any other order selects CBB.E.
		/// </summary>
		public static void ReadWordsAsBytes(byte[] destination, int destinationIndex, int count, byte[] source, ushort? mask, ushort? bits, ABB byteOrder)
		{
			if (byteOrder == ABB.ILSwapBytes)
			{
				if (!mask.HasValue)
				{
					for (int i = 0; i < count; i++)
					{
						destination[destinationIndex + i] = (byte)CBB.D(source, i << 1);
					}
					return;
				}
				for (int j = 0; j < count; j++)
				{
					short word = CBB.D(source, j << 1);
					int? maskedWord = (byte)word & mask;
					if (maskedWord.HasValue && (maskedWord ?? 0) > 0)
					{
						word = (short)(word | bits.Value);
					}
					destination[destinationIndex + j] = (byte)word;
				}
				return;
			}
			if (!mask.HasValue)
			{
				for (int i = 0; i < count; i++)
				{
					destination[destinationIndex + i] = (byte)CBB.E(source, i << 1);
				}
				return;
			}
			for (int j = 0; j < count; j++)
			{
				short word = CBB.E(source, j << 1);
				int? maskedWord = (byte)word & mask;
				if (maskedWord.HasValue && (maskedWord ?? 0) > 0)
				{
					word = (short)(word | bits.Value);
				}
				destination[destinationIndex + j] = (byte)word;
			}
		}

		/// <summary>
		/// Same walk as ReadWordsAsBytes, but it keeps full 16-bit words and the mask test uses the
		/// whole word. The word is widened with sign extension, yet the mask fits in 16 bits, so
		/// 0x8000 read as -32768 ANDed with mask 0x8000 gives 32768 and passes.
		/// </summary>
		public static void ReadWords(short[] destination, int destinationIndex, int count, byte[] source, ushort? mask, ushort? bits, ABB byteOrder)
		{
			if (byteOrder == ABB.ILSwapBytes)
			{
				if (!mask.HasValue)
				{
					for (int i = 0; i < count; i++)
					{
						destination[destinationIndex + i] = CBB.D(source, i << 1);
					}
					return;
				}
				for (int j = 0; j < count; j++)
				{
					short word = CBB.D(source, j << 1);
					int? maskedWord = word & mask;
					if (maskedWord.HasValue && (maskedWord ?? 0) > 0)
					{
						word = (short)(word | bits.Value);
					}
					destination[destinationIndex + j] = word;
				}
				return;
			}
			if (!mask.HasValue)
			{
				for (int i = 0; i < count; i++)
				{
					destination[destinationIndex + i] = CBB.E(source, i << 1);
				}
				return;
			}
			for (int j = 0; j < count; j++)
			{
				short word = CBB.E(source, j << 1);
				int? maskedWord = word & mask;
				if (maskedWord.HasValue && (maskedWord ?? 0) > 0)
				{
					word = (short)(word | bits.Value);
				}
				destination[destinationIndex + j] = word;
			}
		}

		/// <summary>
		/// Reads count 32-bit values from source starting at byte 0, value i at byte 4*i;
		/// destinationIndex only shifts where they land.
		/// </summary>
		public static void ReadInts(int[] destination, int destinationIndex, int count, byte[] source, ABB byteOrder)
		{
			if (byteOrder == ABB.ILSwapBytes)
			{
				for (int i = 0; i < count; i++)
				{
					destination[destinationIndex + i] = CBB.H(source, i << 2);
				}
				return;
			}
			for (int i = 0; i < count; i++)
			{
				destination[destinationIndex + i] = CBB.I(source, i << 2);
			}
		}

		public static void Fill(byte[] array, byte value)
		{
			Fill(array, 0, array.Length, value);
		}

		/// <summary>
		/// Walks from the last slot back to start: start 2 with count 3 writes indexes 4, 3, then
		/// 2. A count of zero or below writes nothing.
		/// </summary>
		public static void Fill(byte[] array, int start, int count, byte value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(sbyte[] array, int start, int count, sbyte value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		/// <summary>
		/// Repeats pattern forward from start, wrapping its index, so a 3-byte pattern over 7 bytes
		/// writes p0 p1 p2 p0 p1 p2 p0. An empty pattern fails on the first write when count is
		/// positive.
		/// </summary>
		public static void Fill(byte[] array, int start, int count, byte[] pattern)
		{
			int end = start + count;
			int patternIndex = 0;
			while (start < end)
			{
				array[start] = pattern[patternIndex++];
				if (patternIndex == pattern.Length)
				{
					patternIndex = 0;
				}
				start++;
			}
		}

		public static void Fill(short[] array, short value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(short[] array, int start, int count, short value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(int[] array, int value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(int[] array, int start, int count, int value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(uint[] array, uint value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(uint[] array, int start, int count, uint value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(long[] array, long value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(long[] array, int start, int count, long value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(ulong[] array, ulong value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(ulong[] array, int start, int count, ulong value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(ImGearRationalInt[] array, ImGearRationalInt value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(ImGearRationalInt[] array, int start, int count, ImGearRationalInt value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(float[] array, float value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(float[] array, int start, int count, float value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}

		public static void Fill(double[] array, double value)
		{
			Fill(array, 0, array.Length, value);
		}

		public static void Fill(double[] array, int start, int count, double value)
		{
			int index = start + count;
			while (start < index--)
			{
				array[index] = value;
			}
		}
	}
}
