/*
 * Compresses a byte array into LZW codes written to a stream. A code size of 1 is raised to 2. The
 * current string is a 20-bit key holding its code in bits 8-19 and the next byte in bits 0-7. An
 * 8192-slot table stores that key with the assigned code above bit 20, and zero marks an empty
 * slot. The constructor picks one delegate pair that packs codes low-bit first or from the top of
 * a 32-bit buffer.
 */
using Palettes;

namespace App.Core
{
	internal class LzwEncoder
	{
		private const int HashSize = 8192;

		private const ushort MaxTableCode = 4094;

		private int initialCodeBits;

		private int codeBits;

		private bool lsbFirst;

		private uint clearCode;

		private uint endCode;

		private uint threshold;

		private uint nextCode;

		private CodeWriter writeCode;

		private ByteWriter flushBytes;

		private uint bitBuffer;

		private int bitCount;

		private int bitPosition;

		private uint[] table = new uint[8192];

		public LzwEncoder(int codeSize, bool leastSignificantFirst)
		{
			this.initialCodeBits = ((codeSize != 1) ? codeSize : 2) + 1;
			this.lsbFirst = leastSignificantFirst;
			this.clearCode = (uint)(1 << ((codeSize != 1) ? codeSize : 2));
			this.endCode = this.clearCode + 1u;
			if (leastSignificantFirst)
			{
				this.writeCode = new CodeWriter(this.WriteCodeLsb);
				this.flushBytes = new ByteWriter(this.FlushLsb);
			}
			else
			{
				this.writeCode = new CodeWriter(this.WriteCodeMsb);
				this.flushBytes = new ByteWriter(this.FlushMsb);
			}
		}

		public void Encode(byte[] data, BinaryStream output)
		{
			// A bitPosition of 32 marks the MSB buffer as empty.
			this.bitPosition = 32;
			this.Reset();
			this.writeCode(this.clearCode);
			uint current = 0u;
			int index = 0;
			// Expects at least one byte, since index 0 is read without a check.
			current = (uint)((uint)data[index++] << 8);
			while (index < data.Length)
			{
				current |= (uint)data[index];
				int slot = 0;
				if (this.initialCodeBits == 3)
				{
					// The slot is the prefix code times two plus the byte's low bit, with no
					// probing; a slot matches only on the full 20-bit key.
					slot = (int)((current & 1048320u) >> 7 | (current & 1u));
					if (this.table[slot] != 0u && ((this.table[slot] ^ current) & 1048575u) == 0u)
					{
						current = (this.table[slot] & 4293918720u) >> 12;
						index++;
						continue;
					}
				}
				else
				{
					// Hashes the key, then uses linear probing that wraps at 8192.
					slot = (int)((current >> 7 ^ current) & 8191u);
					bool found = false;
					int probe = slot;
					while (this.table[probe] != 0u)
					{
						if (((this.table[probe] ^ current) & 1048575u) == 0u)
						{
							current = (this.table[probe] & 4293918720u) >> 12;
							found = true;
							break;
						}
						probe = (probe + 1 & 8191);
					}
					if (found)
					{
						index++;
						continue;
					}
				}
				// No longer match exists, so the prefix code is emitted.
				this.writeCode(current >> 8 & 4095u);
				ulong code = (ulong)this.nextCode;
				int limit = 4094;
				int adjustment;
				if (!this.lsbFirst)
				{
					adjustment = 0;
				}
				else
				{
					adjustment = 1;
				}
				// The table is cleared when nextCode reaches 4094 for MSB or 4095 for LSB. The
				// clear code is written at the old width.
				if (code == (ulong)(limit + adjustment))
				{
					this.writeCode(this.clearCode);
					this.Reset();
				}
				else
				{
					if (this.initialCodeBits == 3)
					{
						this.table[slot] = (this.nextCode << 20 | current);
					}
					else
					{
						int free = slot;
						while (this.table[free] != 0u)
						{
							free = (free + 1 & 8191);
						}
						this.table[free] = (this.nextCode << 20 | current);
					}
					// For LSB with codeSize 8, the threshold is 512, so assigning code 512 widens
					// codes to 10 bits.
					if (this.nextCode++ == this.threshold)
					{
						this.codeBits++;
						this.threshold = (uint)((1 << this.codeBits) - (this.lsbFirst ? 0 : 1));
					}
				}
				// Flushing after every code keeps the 32-bit buffer from overflowing.
				this.flushBytes(output);
				// The unmatched byte starts the next string.
				current &= 255u;
				current <<= 8;
			}
			this.writeCode(current >> 8 & 4095u);
			this.writeCode(this.endCode);
			this.flushBytes(output);
			// Any final partial byte is written with its unused bits zero.
			if (this.lsbFirst)
			{
				if (this.bitCount > 0)
				{
					output.WriteByte((byte)(this.bitBuffer & 255u));
				}
			}
			else if (this.bitPosition < 32)
			{
				output.WriteByte((byte)(this.bitBuffer >> 24));
			}
		}

		private void Reset()
		{
			this.codeBits = this.initialCodeBits;
			this.threshold = (uint)((1 << this.initialCodeBits) - (this.lsbFirst ? 0 : 1));
			this.nextCode = this.endCode + 1u;
			for (int i = 0; i < this.table.Length; i++)
			{
				this.table[i] = 0u;
			}
		}

		private void WriteCodeLsb(uint code)
		{
			// New code bits sit above the bits already buffered.
			this.bitBuffer |= code << this.bitCount;
			this.bitCount += this.codeBits;
		}

		private void FlushLsb(BinaryStream output)
		{
			while (this.bitCount >= 8)
			{
				byte value = (byte)(this.bitBuffer & 255u);
				output.WriteByte(value);
				this.bitBuffer >>= 8;
				this.bitCount -= 8;
			}
		}

		private void WriteCodeMsb(uint code)
		{
			// bitPosition counts down from 32, so each code lands just below the previous one.
			this.bitPosition -= this.codeBits;
			this.bitBuffer |= code << this.bitPosition;
		}

		private void FlushMsb(BinaryStream output)
		{
			// Writes the top byte while at least eight bits are filled.
			while (this.bitPosition <= 24)
			{
				byte value = (byte)(this.bitBuffer >> 24 & 255u);
				output.WriteByte(value);
				this.bitBuffer <<= 8;
				this.bitPosition += 8;
			}
		}

		private delegate void CodeWriter(uint code);

		private delegate void ByteWriter(BinaryStream output);
	}
}
