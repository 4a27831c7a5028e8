/*
 * Groups two unrelated helpers. MathUtil offers static clamping, round-up division and angle
 * conversion, plus two bit tables sized from LutDepthChecks.MaxLUTDepth that the static
 * constructor builds once. Md5Hash turns a byte array into a 16-byte MD5 digest. ComputeHash
 * drives it: PadMessage extends the input to whole 64-byte blocks, DecodeBlock reads each block as
 * 16 little-endian words, and TransformBlock mixes those words into a four-word state.
 * TransformBlock does this through 64 Round calls, which must run in the given order because each
 * step reads values the step before wrote.
 */
using System;

namespace App.ByteConversion
{
	internal sealed partial class MathUtil
	{
		public static readonly double Deg2Rad;
		public static readonly double HalfPi;
		/// <summary>
		/// Indexed by bit depth: entry n holds a mask of the low n bits, and entry 0 stays 0.
		/// </summary>
		public static readonly uint[] BITMASK;
		/// <summary>
		/// Indexed by bit depth: entry n holds the value of bit n - 1, which is half of 2^n;
		/// entries 0 and 1 are 0.
		/// </summary>
		public static readonly uint[] BITROUND;

		/// <summary>
		/// Returns min when value is below it and max when value is above it. If min exceeds max,
		/// the outer Math.Min wins, so Clamp(5, 3, 2) yields 2. The overloads below follow the same
		/// rule for each type.
		/// </summary>
		public static double Clamp(double min, double value, double max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static byte Clamp(byte min, byte value, byte max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static ushort Clamp(ushort min, ushort value, ushort max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static uint Clamp(uint min, uint value, uint max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static ulong Clamp(ulong min, ulong value, ulong max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static sbyte Clamp(sbyte min, sbyte value, sbyte max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static short Clamp(short min, short value, short max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static int Clamp(int min, int value, int max)
		{
			return Math.Min(max, Math.Max(min, value));
		}
		public static long Clamp(long min, long value, long max)
		{
			return Math.Min(max, Math.Max(min, value));
		}

		/// <summary>
		/// Divides and rounds up, so 10 bits with a stride of 8 give (10 + 7) / 8 = 2. A stride of
		/// 0 throws DivideByZeroException, and a value near int.MaxValue overflows the sum.
		/// </summary>
		public static int BitsToBytes(int value, int stride)
		{
			// number of bytes = (bits + 7) / 8
			return (value + stride - 1) / stride;
		}

		/// <summary>
		/// Rounds value up to the next multiple of stride with the same ceiling division, so 10
		/// with stride 8 gives 2 * 8 = 16, while 16 stays 16.
		/// </summary>
		public static int VectorStrideOf(int value, int stride)
		{
			return ((value + stride - 1) / stride) * stride;
		}

		public static double DegreesToRadians(double value)
		{
		    return value * Deg2Rad;
		}

		/// <summary>
		/// Divides by the same factor that DegreesToRadians multiplies by, so the two methods undo
		/// each other apart from floating-point rounding.
		/// </summary>
		public static double RadiansToDegrees(double value)
		{
		    return value / Deg2Rad;
		}

		/// <summary>
		/// Private, so the type is used only through its static members.
		/// </summary>
		private MathUtil()
		{
		}

		/// <summary>
		/// Runs once before any static member is first read, so the tables are filled before any
		/// caller can index them.
		/// </summary>
		static MathUtil()
		{
			Deg2Rad = 0.017453292519943295d;
			HalfPi = 1.5707963267948966d;
			// The length MaxLUTDepth + 1 lets a depth be used directly as the index.
			BITMASK = new uint[LutDepthChecks.MaxLUTDepth + 1];
			for (int index = 1; index < BITMASK.Length; index++)
			{
				// Adding two copies of 1 << (n - 1) gives 1 << n while keeping the shift count at
				// n - 1. C# masks a uint shift count to its low five bits, so 1u << 32 would shift
				// by 0. For n = 3 this is 4 + 4 - 1 = 7, the low three bits.
				BITMASK[index] = ((1u << (index - 1)) + (1u << (index - 1)) - 1);
			}

			BITROUND = new uint[LutDepthChecks.MaxLUTDepth + 1];
			for (int index = 2; index < BITROUND.Length; index++)
			{
				// For n = 4 this is 8. Entry 1 is left out of the loop and set to 0 below.
				BITROUND[index] = 1u << (index - 1);
			}

			BITROUND[1] = 0;
		}
	}

	/// <summary>
	///     Computes MD5 hashes as described in RFC 1321.
	/// </summary>
	internal class Md5Hash
	{
		/// <summary>
		///     Computes the 128-bit MD5 hash of given data.
		/// </summary>
		/// <param name="message">The data for which to compute the hash.</param>
		/// <returns>byte[16] containing the 128-bit MD5 hash of the input data.</returns>
		internal static byte[] ComputeHash(byte[] message)
		{
			// Padding runs first so the loop sees a whole number of 64-byte blocks; a null message
			// throws when PadMessage reads its length.
			byte[] processed = PadMessage(message);
			// Starting four-word state. TransformBlock updates this array in place for each block,
			// so the blocks must be processed in order.
			uint[] hash = { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
			// An empty message still gives one padded block of 64 bytes.
			for (int offset = 0; offset < processed.Length / 64; offset++)
			{
				TransformBlock(DecodeBlock(processed, offset * 64), hash);
			}

			byte[] output;
			output = new byte[16];
			// Writes each state word low byte first, so output[0] is the lowest byte of hash[0].
			for (int index = 0; index < 4; index++)
			{
				output[index * 4 + 0] = (byte)(hash[index]);
				output[index * 4 + 1] = (byte)(hash[index] >> 8);
				output[index * 4 + 2] = (byte)(hash[index] >> 16);
				output[index * 4 + 3] = (byte)(hash[index] >> 24);
			}

			return output;
		}

		/// <summary>
		///     Prepares raw data for processing to
		///     compute a hash or signature.
		/// </summary>
		/// <param name="message">The message that needs padding.</param>
		/// <returns>byte[] containing the padded data.</returns>
		private static byte[] PadMessage(byte[] message)
		{
			// Adding 72 and clearing the low six bits rounds up to a multiple of 64 that leaves
			// room for the 0x80 byte and the 8-byte length. So 0 bytes give 64, and 55 give 127 &
			// ~63 = 64. 56 give 128, because 56 + 1 + 8 exceeds one block.
			byte[] output = new byte[(message.Length + 72) & ~63];
			Array.Copy(message, output, message.Length);
			// The marker byte follows the data directly; the zero bytes between it and the length
			// come from the new array.
			output[message.Length] = 0x80;
			// The length is counted in bits and computed as ulong, so multiplying by 8 cannot
			// overflow int.
			ulong size = (ulong)message.Length * 8;
			// Stores the bit count low byte first in the last eight bytes, with output.Length - 8
			// receiving the lowest byte.
			for (int index = 8; index > 0; index--)
			{
				output[output.Length - index] = (byte)(size);
				size >>= 8;
			}

			return output;
		}

		/// <summary>
		/// Reads the 64 bytes starting at offset as 16 words, low byte first; offset + 64 must not
		/// exceed the array length.
		/// </summary>
		private static uint[] DecodeBlock(byte[] message, int offset)
		{
			uint[] output;
			output = new uint[16];

			uint indexOutput = 0;
			uint indexSource = 0;
			while (indexOutput < 16)
			{
				output[indexOutput] = (uint)message[offset + indexSource + 0];
				output[indexOutput] |= (uint)message[offset + indexSource + 1] << 8;
				output[indexOutput] |= (uint)message[offset + indexSource + 2] << 16;
				output[indexOutput] |= (uint)message[offset + indexSource + 3] << 24;
				indexOutput++;
				indexSource += 4;
			}

			return output;
		}

		/// <summary>
		/// Per-step constants, one for each of the 64 steps; a Round call with step number t reads
		/// K[t - 1].
		/// </summary>
		private static readonly uint[] K = new uint[]
		{
			0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
			0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
			0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
			0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
			0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
			0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
			0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
			0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391
		};
		/// <summary>
		/// Works on copies of the four state words and adds them back at the end, so the hash array
		/// passed in is changed. Each group of four calls rotates which worker is written, so every
		/// worker is updated four times per round.
		/// </summary>
		private static void TransformBlock(uint[] source, uint[] hash)
		{
			uint workerA = hash[0];
			uint workerB = hash[1];
			uint workerC = hash[2];
			uint workerD = hash[3];

			// The arguments after the workers are the source word index, the rotation amount and
			// the 1-based step number.
			RoundF(source, ref workerA, workerB, workerC, workerD, 0, 7, 1);
			RoundF(source, ref workerD, workerA, workerB, workerC, 1, 12, 2);
			RoundF(source, ref workerC, workerD, workerA, workerB, 2, 17, 3);
			RoundF(source, ref workerB, workerC, workerD, workerA, 3, 22, 4);

			RoundF(source, ref workerA, workerB, workerC, workerD, 4, 7, 5);
			RoundF(source, ref workerD, workerA, workerB, workerC, 5, 12, 6);
			RoundF(source, ref workerC, workerD, workerA, workerB, 6, 17, 7);
			RoundF(source, ref workerB, workerC, workerD, workerA, 7, 22, 8);

			RoundF(source, ref workerA, workerB, workerC, workerD, 8, 7, 9);
			RoundF(source, ref workerD, workerA, workerB, workerC, 9, 12, 10);
			RoundF(source, ref workerC, workerD, workerA, workerB, 10, 17, 11);
			RoundF(source, ref workerB, workerC, workerD, workerA, 11, 22, 12);

			RoundF(source, ref workerA, workerB, workerC, workerD, 12, 7, 13);
			RoundF(source, ref workerD, workerA, workerB, workerC, 13, 12, 14);
			RoundF(source, ref workerC, workerD, workerA, workerB, 14, 17, 15);
			RoundF(source, ref workerB, workerC, workerD, workerA, 15, 22, 16);

			RoundG(source, ref workerA, workerB, workerC, workerD, 1, 5, 17);
			RoundG(source, ref workerD, workerA, workerB, workerC, 6, 9, 18);
			RoundG(source, ref workerC, workerD, workerA, workerB, 11, 14, 19);
			RoundG(source, ref workerB, workerC, workerD, workerA, 0, 20, 20);

			RoundG(source, ref workerA, workerB, workerC, workerD, 5, 5, 21);
			RoundG(source, ref workerD, workerA, workerB, workerC, 10, 9, 22);
			RoundG(source, ref workerC, workerD, workerA, workerB, 15, 14, 23);
			RoundG(source, ref workerB, workerC, workerD, workerA, 4, 20, 24);

			RoundG(source, ref workerA, workerB, workerC, workerD, 9, 5, 25);
			RoundG(source, ref workerD, workerA, workerB, workerC, 14, 9, 26);
			RoundG(source, ref workerC, workerD, workerA, workerB, 3, 14, 27);
			RoundG(source, ref workerB, workerC, workerD, workerA, 8, 20, 28);

			RoundG(source, ref workerA, workerB, workerC, workerD, 13, 5, 29);
			RoundG(source, ref workerD, workerA, workerB, workerC, 2, 9, 30);
			RoundG(source, ref workerC, workerD, workerA, workerB, 7, 14, 31);
			RoundG(source, ref workerB, workerC, workerD, workerA, 12, 20, 32);

			RoundH(source, ref workerA, workerB, workerC, workerD, 5, 4, 33);
			RoundH(source, ref workerD, workerA, workerB, workerC, 8, 11, 34);
			RoundH(source, ref workerC, workerD, workerA, workerB, 11, 16, 35);
			RoundH(source, ref workerB, workerC, workerD, workerA, 14, 23, 36);

			RoundH(source, ref workerA, workerB, workerC, workerD, 1, 4, 37);
			RoundH(source, ref workerD, workerA, workerB, workerC, 4, 11, 38);
			RoundH(source, ref workerC, workerD, workerA, workerB, 7, 16, 39);
			RoundH(source, ref workerB, workerC, workerD, workerA, 10, 23, 40);

			RoundH(source, ref workerA, workerB, workerC, workerD, 13, 4, 41);
			RoundH(source, ref workerD, workerA, workerB, workerC, 0, 11, 42);
			RoundH(source, ref workerC, workerD, workerA, workerB, 3, 16, 43);
			RoundH(source, ref workerB, workerC, workerD, workerA, 6, 23, 44);

			RoundH(source, ref workerA, workerB, workerC, workerD, 9, 4, 45);
			RoundH(source, ref workerD, workerA, workerB, workerC, 12, 11, 46);
			RoundH(source, ref workerC, workerD, workerA, workerB, 15, 16, 47);
			RoundH(source, ref workerB, workerC, workerD, workerA, 2, 23, 48);

			RoundI(source, ref workerA, workerB, workerC, workerD, 0, 6, 49);
			RoundI(source, ref workerD, workerA, workerB, workerC, 7, 10, 50);
			RoundI(source, ref workerC, workerD, workerA, workerB, 14, 15, 51);
			RoundI(source, ref workerB, workerC, workerD, workerA, 5, 21, 52);

			RoundI(source, ref workerA, workerB, workerC, workerD, 12, 6, 53);
			RoundI(source, ref workerD, workerA, workerB, workerC, 3, 10, 54);
			RoundI(source, ref workerC, workerD, workerA, workerB, 10, 15, 55);
			RoundI(source, ref workerB, workerC, workerD, workerA, 1, 21, 56);

			RoundI(source, ref workerA, workerB, workerC, workerD, 8, 6, 57);
			RoundI(source, ref workerD, workerA, workerB, workerC, 15, 10, 58);
			RoundI(source, ref workerC, workerD, workerA, workerB, 6, 15, 59);
			RoundI(source, ref workerB, workerC, workerD, workerA, 13, 21, 60);

			RoundI(source, ref workerA, workerB, workerC, workerD, 4, 6, 61);
			RoundI(source, ref workerD, workerA, workerB, workerC, 11, 10, 62);
			RoundI(source, ref workerC, workerD, workerA, workerB, 2, 15, 63);
			RoundI(source, ref workerB, workerC, workerD, workerA, 9, 21, 64);

			// Adding this block's result to the previous state, with uint wraparound, chains the
			// block to the ones before it.
			hash[0] += workerA;
			hash[1] += workerB;
			hash[2] += workerC;
			hash[3] += workerD;
		}

		/// <summary>
		/// Bits shifted out on the left come back on the right; the rounds here rotate by 4 to 23
		/// places.
		/// </summary>
		private static uint RotateLeft(uint value, int times)
		{ return (value << times) | (value >> (32 - times)); }

		// Round 1: a = b + ((a + F(b,c,d) + x[k] + t) <<< s)
		private static void RoundF(uint[] source, ref uint dest, uint b, uint c, uint d, uint i, int s, int t)
		{
			// dest is both the a input and the result, which is why it is passed by ref while b, c
			// and d are passed by value.
			dest = b + RotateLeft(dest + ((b & c) | (~b & d)) + source[i] + K[t - 1], s);
		}
		// Round 2: a = b + ((a + G(b,c,d) + x[k] + t) <<< s)
		private static void RoundG(uint[] source, ref uint dest, uint b, uint c, uint d, uint i, int s, int t)
		{
			dest = b + RotateLeft(dest + ((b & d) | (c & ~d)) + source[i] + K[t - 1], s);
		}
		// Round 3: a = b + ((a + H(b,c,d) + x[k] + t) <<< s)
		private static void RoundH(uint[] source, ref uint dest, uint b, uint c, uint d, uint i, int s, int t)
		{
			dest = b + RotateLeft(dest + (b ^ c ^ d) + source[i] + K[t - 1], s);
		}
		// Round 4: a = b + ((a + I(b,c,d) + x[k] + t) <<< s)
		private static void RoundI(uint[] source, ref uint dest, uint b, uint c, uint d, uint i, int s, int t)
		{
			dest = b + RotateLeft(dest + (c ^ (b | ~d)) + source[i] + K[t - 1], s);
		}
	}
}
