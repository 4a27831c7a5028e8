/*
 * Decodes an LZW stream into a byte array, using a 4096-entry string table kept as three parallel
 * arrays: prefix links, last bytes and first bytes. Codes start one bit wider than the code size
 * and grow as the table fills. They are unpacked either least-significant-bit first or
 * most-significant first. If no output length is given, a first pass only counts the decoded
 * bytes, then the stream is rewound and decoded again into a buffer of that size. Each code's
 * string is built backwards in a scratch stream by following prefix links, then copied out in
 * reverse.
 */
using Palettes;
using PngCodec;
using App.ByteConversion;

namespace App.Core
{
	internal class LzwDecoder
	{
		private const byte BitsPerByte = 8;

		private const int TableSize = 4096;

		private const ushort MaxCode = 4095;

		private const ushort NoEntry = ushort.MaxValue;

		private const ushort RootEntry = 65534;

		private int initialCodeBits;

		private int codeBits;

		private bool lsbFirst;

		private uint clearCode;

		private uint endCode;

		private uint nextThreshold;

		private uint nextCode;

		private uint previousCode;

		private ushort[] prefixes = new ushort[4096];

		private byte[] firstBytes = new byte[4096];

		private byte[] suffixes = new byte[4096];

		/// <summary>
		/// With codeSize 8, clearCode is 256, endCode is 257 and codes start at 9 bits.
		/// </summary>
		public LzwDecoder(int codeSize, bool leastSignificantFirst)
		{
			this.initialCodeBits = codeSize + 1;
			this.lsbFirst = leastSignificantFirst;
			this.clearCode = 1u << codeSize;
			this.endCode = this.clearCode + 1u;
		}

		public byte[] Decode(BinaryStream stream, uint length)
		{
			return this.Decode(stream, length, TiffFormat.ChannelLayout.Interleaved);
		}

		public byte[] Decode(BinaryStream stream, uint length, TiffFormat.ChannelLayout layout)
		{
			System.IO.MemoryStream memory = null;
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
			bool flag = length > 0u;
			// Runs once when a length is given and twice otherwise, because flag becomes true
			// after the counting pass.
			while (memory == null)
			{
				long start = stream.Position();
				if (flag)
				{
					memory = new System.IO.MemoryStream((int)length);
				}
				this.Reset();
				// Root entries map to their own byte and carry the RootEntry prefix, which stops
				// the chain walk below.
				for (int i = 0; (long)i < (long)(ulong)this.clearCode; i++)
				{
					this.firstBytes[i] = (this.suffixes[i] = (byte)i);
					this.prefixes[i] = 65534;
				}
				uint bitBuffer = 0u;
				uint code = 0u;
				uint chain = 0u;
				ushort bitCount = 0;
				long position = stream.Position();
				long end = stream.Length();
				while (position < end && (!flag || memory.Position < (long)(ulong)length))
				{
					// Refills the bit buffer one byte at a time until it holds at least codeBits
					// bits.
					while (bitCount < this.codeBits && position < end)
					{
						byte value = stream.ReadByte();
						if (layout == TiffFormat.ChannelLayout.Separated)
						{
							value = BitReversal.Table[(int)value];
						}
						position++;
						if (this.lsbFirst)
						{
							bitBuffer |= (uint)((uint)value << (int)bitCount);
						}
						else
						{
							bitBuffer <<= 8;
							bitBuffer |= (uint)value;
						}
						bitCount += 8;
					}
					if (this.lsbFirst)
					{
						// For codeBits 9, the mask is uint.MaxValue >> 23, which is 0x1FF.
						code = (bitBuffer & uint.MaxValue >>32 - this.codeBits);
						bitBuffer >>= this.codeBits;
					}
					else
					{
						// In MSB order the code is the top codeBits of the bitCount valid bits,
						// and older bits above them are masked off.
						code = (bitBuffer >> (int)(bitCount - (byte)this.codeBits) & uint.MaxValue >>32 - this.codeBits);
					}
					bitCount -= (byte)this.codeBits;
					if (code == this.endCode)
					{
						break;
					}
					if (code == this.clearCode)
					{
						this.Reset();
					}
					else
					{
						// The first code after a reset is a root, written as a single byte with no
						// new table entry.
						if (this.previousCode == 65535u)
						{
							if (flag)
							{
								memory.WriteByte((byte)code);
							}
							else
							{
								length += 1u;
							}
						}
						else
						{
							// An already defined code extends the previous string with its own
							// first byte; an undefined one extends it with the previous string's
							// first byte, which is pushed to scratch first.
							if ((int)this.prefixes[(int)code] != 65535)
							{
								this.suffixes[(int)this.nextCode] = this.firstBytes[(int)(chain = code)];
							}
							else
							{
								this.suffixes[(int)this.nextCode] = this.firstBytes[(int)(chain = this.previousCode)];
								memoryStream.WriteByte(this.suffixes[(int)this.nextCode]);
							}
							this.firstBytes[(int)this.nextCode] = this.firstBytes[(int)this.previousCode];
							// Only overwritten while the slot holds a sentinel, so entry 4095
							// keeps its first prefix once the table is full.
							if ((int)this.prefixes[(int)this.nextCode] >= 65534)
							{
								this.prefixes[(int)this.nextCode] = (ushort)this.previousCode;
							}
							// Pushes suffixes from the code back to its root, capped at 32768
							// scratch bytes; reaching an unused entry leaves the code loop.
							while (chain != 65534u)
							{
								if (memoryStream.Length >= 32768L)
								{
									break;
								}
								memoryStream.WriteByte(this.suffixes[(int)chain]);
								chain = (uint)this.prefixes[(int)chain];
								if (chain == 65535u)
								{
									break;
								}
							}
							if (chain == 65535u)
							{
								break;
							}
							// Scratch holds the string reversed, so it is read from the last byte
							// to the first; the counting pass only adds to length.
							for (long index = memoryStream.Position; index > 0L; index -= 1L)
							{
								if (flag && memory.Position >= (long)(ulong)length)
								{
									break;
								}
								memoryStream.Position = index - 1L;
								if (flag)
								{
									memory.WriteByte((byte)memoryStream.ReadByte());
								}
								else
								{
									length += 1u;
								}
							}
							memoryStream.Position = 0L;
							// For MSB with 9-bit codes the threshold is 511, so widening happens
							// one code earlier than for LSB, where it is 512. No widening occurs
							// past code 4095, which keeps codes at 12 bits.
							if (this.nextCode < 4095u && (this.nextCode += 1u) == this.nextThreshold && this.nextCode != 4095u)
							{
								this.codeBits++;
								this.nextThreshold = (uint)((1 << this.codeBits) - (this.lsbFirst ? 0 : 1));
							}
						}
						this.previousCode = code;
					}
				}
				// Rewinds so the second pass rereads the same data.
				stream.Position(start);
				flag = true;
			}
			return memory.GetBuffer();
		}

		/// <summary>
		/// Restores the starting width and code, and marks every non-root entry unused; root
		/// entries stay as set before each pass.
		/// </summary>
		private void Reset()
		{
			this.codeBits = this.initialCodeBits;
			this.nextThreshold = (uint)((1 << this.initialCodeBits) - (this.lsbFirst ? 0 : 1));
			this.nextCode = this.endCode + 1u;
			this.previousCode = 65535u;
			for (int i = (int)this.clearCode; i < this.prefixes.Length; i++)
			{
				this.prefixes[i] = 65535;
			}
		}
	}
}
