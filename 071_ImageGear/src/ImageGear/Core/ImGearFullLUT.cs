using System;
using System.Runtime.CompilerServices;

using App.ByteConversion;

namespace ImageGear.Core
{
	/// <summary>Specifies a LUT that can transform all possible values.</summary>
	public class ImGearFullLUT : ImGearLUT
	{
		/// <summary>The array that stores LUT values.</summary>
		/// <remarks>Array length is equal to (1 &lt;&lt; <see cref="InputDepth" />).</remarks>
		public Array Table;

		/// <summary>
		/// The four depth and sign fields are set once in the constructor and never change, so
		/// Table's size and element type stay fixed for the life of the object.
		/// </summary>
		private int m_inputDepth;
		private int m_outputDepth;
		private bool m_inputIsSigned;
		private bool m_outputIsSigned;

		/// <summary>
		/// This holds the storage width chosen from the output depth (8, 16 or 32); every indexer
		/// and the table allocation branch on it.
		/// </summary>
		private int m_outputBits;
		/// <summary>
		/// The input mask is computed lazily on the first int lookup and then reused; it depends
		/// only on the input depth.
		/// </summary>
		private uint? m_indexer;

		internal override Array GetTable()
		{
			return this.Table;
		}

		/// <summary>Initializes a new instance of the <see cref="ImGearFullLUT" /> class.</summary>
		/// <param name="inputDepth">The input depth.</param>
		/// <param name="inputIsSigned">if set to <see langword="true" /> input is signed.</param>
		/// <param name="outputDepth">The output depth.</param>
		/// <param name="outputIsSigned">if set to <see langword="true" /> output is signed.</param>
		public ImGearFullLUT(int inputDepth, bool inputIsSigned, int outputDepth, bool outputIsSigned)
            : this(inputDepth, inputIsSigned, outputDepth, outputIsSigned, true)
		{
		}

		/// <summary>
		/// When branch is false, no table is allocated, so Clone can assign a copied array without
		/// building and then discarding a fresh one.
		/// </summary>
		private ImGearFullLUT(int inputDepth, bool inputIsSigned, int outputDepth, bool outputIsSigned, bool branch)
		{
			// Both depths are checked before any field is set, so a rejected depth never leaves a
			// half-built instance.
			if (inputDepth > LutDepthChecks.MaxLUTDepth || outputDepth > LutDepthChecks.MaxLUTDepth)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_ErrorLUTDepth(),
					inputDepth, outputDepth);
			}

			m_inputDepth = inputDepth;
			m_outputDepth = outputDepth;
			m_inputIsSigned = inputIsSigned;
			m_outputIsSigned = outputIsSigned;
			m_outputBits = LutDepthChecks.GetStorageBits(m_outputDepth);

            m_indexer = null;

			if (branch)
			{
				// There is one entry for every input code. For example, a 12-bit input gives 4096
				// entries whatever its signedness.
				int valuesCount = (int)LutDepthChecks.GetUnsignedMaxForDepth(m_inputDepth) + 1;
				switch (m_outputBits)
				{
					case 8:
						Table = new byte[valuesCount];
						break;
					// 16-bit storage uses short, so output codes above 32767 are held as negative
					// shorts and read back sign-extended.
					case 16:
						Table = new short[valuesCount];
						break;
					// The allocation rejects 32-bit storage even though the indexers still handle
					// int[] tables.
					case 32:
						ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_ErrorLUTDepth_InternalError(),
							inputDepth);
						break;
					default:
						Table = null;
						break;
				}
			}
		}

		/// <summary>
		/// Each ushort entry is reinterpreted as a short to fit 16-bit storage. The source array
		/// must be at least as long as Table.
		/// </summary>
		internal ImGearFullLUT(int inputDepth, int outputDepth, ushort[] table)
            : this(inputDepth, false, outputDepth, false, true)
		{
			for (int valueIndex = 0; valueIndex < this.Table.Length; valueIndex++)
			{
				this[valueIndex] = (short)table[valueIndex];
			}
		}

		/// <summary>When overridden in a derived class, copies values from another <see cref="ImGearLUT" />.</summary>
		/// <param name="lookupTable">An <see cref="ImGearLUT" /> object.</param>
		/// <exception cref="ImGearException"><see cref="ImGearLUT" /> depths are incompatible.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="lookupTable" /> is  <see langword="null" />.</exception>
		public override void CopyFrom(ImGearLUT lookupTable)
		{
			// Copying is only supported between full tables. The element storage width must match,
			// but the output depth itself may differ.
			if (!(lookupTable is ImGearFullLUT))
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorInternalType());
			}

			ImGearFullLUT source = (ImGearFullLUT)lookupTable;
			if (m_inputDepth != lookupTable.InputDepth)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorNotCompatibleInputDepth());
			}

			if (m_outputBits != source.m_outputBits)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorNotCompatibleOutputDepth());
			}

			// Values are copied one at a time through the indexer, so a change event is raised for
			// each entry that differs.
			for (int valueIndex = 0; valueIndex < this.Table.Length; valueIndex++)
			{
				this[valueIndex] = source[valueIndex];
			}
		}

		/// <summary>When overridden in a derived class, returns a deep copy of the object.</summary>
		/// <returns>A new <see cref="ImGearLUT" /> object.</returns>
		public override ImGearLUT Clone()
		{
			ImGearFullLUT result = new ImGearFullLUT(m_inputDepth, m_inputIsSigned, m_outputDepth, m_outputIsSigned, false);
			if (this.Table != null)
			{
				// Array.Clone makes a shallow copy, which for arrays of primitive types is an
				// independent copy of the values.
				result.Table = (Array)this.Table.Clone();
			}

			return result;
		}

		/// <summary>When overridden in a derived class, gets the input depth, in bits.</summary>
		/// <value>A <see cref="System.Int32" /> value.</value>
		public override int InputDepth
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return m_inputDepth;
			}
		}

		/// <summary>When overridden in a derived class, gets the output depth, in bits.</summary>
		/// <value>A <see cref="System.Int32" /> value.</value>
		public override int OutputDepth
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return m_outputDepth;
			}
		}

		/// <summary>When overridden in a derived class, gets a value that denotes whether input signed or not.</summary>
		/// <value><see langword="true" /> if input is signed; <see langword="false" /> otherwise.</value>
		public override bool InputIsSigned
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return m_inputIsSigned;
			}
		}

		/// <summary>When overridden in a derived class, gets a value that denotes whether output signed or not.</summary>
		/// <value><see langword="true" /> if output is signed; <see langword="false" /> otherwise.</value>
		public override bool OutputIsSigned
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return m_outputIsSigned;
			}
		}

		/// <summary>
		/// A negative signed input wraps into the upper half of the table through the mask. For
		/// example, with 8-bit input, -1 maps to index 255.
		/// </summary>
		public uint GetTableIndex(int inputValue)
		{
			if (m_indexer == null)
			{
				m_indexer = LutDepthChecks.GetDepthBitsMask(m_inputDepth);
			}

			return (uint)((long)inputValue & m_indexer);
		}

		/// <summary>
		/// Negative signed inputs index from the end of the table. For example, with 8-bit input
		/// (256 entries), -3 maps to index 253.
		/// </summary>
		public uint GetTableIndex(long inputValue)
		{
			return !m_inputIsSigned || inputValue >= 0
				? (uint)inputValue
				: (uint)(this.Table.Length + inputValue);
		}

		/// <summary>When overridden in a derived class, gets a value that represents the entry that correspond to the specified index.</summary>
		/// <param name="index">The index.</param>
		/// <value>Entry that correspond to the specified <paramref name="index"/>.</value>
		public override int this[int index]
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				// An int index always goes through the mask, whatever the sign flag, so
				// out-of-range values wrap instead of throwing.
				uint bufferIndex = GetTableIndex(index);
				switch (m_outputBits)
				{
					case 8:
						return ((byte[])this.Table)[bufferIndex];
					case 16:
						return ((short[])this.Table)[bufferIndex];
					case 32:
						return ((int[])this.Table)[bufferIndex];
					default:
						// An unrecognised storage width reads as 0 rather than throwing.
						return 0;
				}
			}
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set
			{
				uint bufferIndex = GetTableIndex(index);
				switch (m_outputBits)
				{
					case 8:
						// The change event fires only when the stored value actually changes,
						// after truncation to the element type.
						if (((byte[])this.Table)[bufferIndex] != (byte)value)
						{
							((byte[])this.Table)[bufferIndex] = (byte)value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
					case 16:
						if (((short[])this.Table)[bufferIndex] != (short)value)
						{
							((short[])this.Table)[bufferIndex] = (short)value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
					case 32:
						if (((int[])this.Table)[bufferIndex] != value)
						{
							((int[])this.Table)[bufferIndex] = value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
				}
			}
		}

		public override long this[long index]
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				// Unlike the int indexer, this overload does not mask the index, so a value at or
				// beyond the table length throws IndexOutOfRangeException.
				uint bufferIndex = GetTableIndex(index);
				int result;
				switch (m_outputBits)
				{
					case 8:
						result = ((byte[])this.Table)[bufferIndex];
						break;
					case 16:
						result = ((short[])this.Table)[bufferIndex];
						break;
					case 32:
						result = ((int[])this.Table)[bufferIndex];
						break;
					default:
						result = 0;
						break;
				}

				return result;
			}
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set
			{
				uint bufferIndex = GetTableIndex(index);
				switch (m_outputBits)
				{
					case 8:
						if (((byte[])this.Table)[bufferIndex] != (byte)value)
						{
							((byte[])this.Table)[bufferIndex] = (byte)value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
					case 16:
						if (((short[])this.Table)[bufferIndex] != (short)value)
						{
							((short[])this.Table)[bufferIndex] = (short)value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
					case 32:
						if (((int[])this.Table)[bufferIndex] != (int)value)
						{
							((int[])this.Table)[bufferIndex] = (int)value;
							OnPropertyChanged(Resources.ResourceStrings.StringForValue());
						}
						break;
				}
			}
		}

		public override ImGearLUT Concatenate(ImGearLUT lookupTable)
		{
			// The second table's input must match this table's output in both depth and sign so
			// that every output here is a valid index into it.
			if (OutputDepth != lookupTable.InputDepth || OutputIsSigned != lookupTable.InputIsSigned)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			}

			ImGearFullLUT result = new ImGearFullLUT(InputDepth, InputIsSigned, lookupTable.OutputDepth, lookupTable.OutputIsSigned);
			// The result takes the second table's output depth and sign.
			int limit = 1 << InputDepth;
			for (int indexProcessed = 0; indexProcessed < limit; indexProcessed++)
			{
				// Each entry is this table's value passed through the second table, so the result
				// applies this table first and then the other.
				result[indexProcessed] = lookupTable[this[indexProcessed]];
			}

			return result;
		}

		internal void ScanTable()
		{
			switch (m_outputBits)
			{
				case 8:
					for (int index = 0; index < this.Table.Length; index++)
					{
						byte value = ((byte[])this.Table)[index];
					}
					break;
				case 16:
					for (int index = 0; index < this.Table.Length; index++)
					{
						short value = ((short[])this.Table)[index];
					}
					break;
				case 32:
					for (int index = 0; index < this.Table.Length; index++)
					{
						int value = ((int[])this.Table)[index];
					}
					break;
			}
		}


        /// <summary>
        /// This returns the input indices where the extreme outputs occur, not the output values.
        /// When several inputs share an extreme, the first one wins.
        /// </summary>
        internal override Processing.ImGearChannelStatistics GetChannelStatistics()
        {
            int startIndex;
            if (this.InputIsSigned)
            {
                startIndex = (int)LutDepthChecks.GetMinForDepth(this.InputDepth);
            }
            else
            {
                startIndex = (int)LutDepthChecks.GetUnsignedMinForDepth(this.InputDepth);
            }

            // For signed input the loop runs from the depth minimum. For example, 8-bit signed
            // input covers -128..127, and the int indexer wraps each of these into the table.
            int length = startIndex + this.Table.Length;

            int minIndex = startIndex;
            int maxIndex = length - 1;

            int minValue = int.MaxValue;
            int maxValue = this.OutputIsSigned ? int.MinValue : 0;

            int value;
            for (int index = startIndex; index < length; index++)
            {
                if (this.OutputIsSigned)
                {
                    value = this[index];
                }
                else
                {
                    // For unsigned output, the reinterpretation as ushort undoes the sign extension
                    // of 16-bit storage.
                    value = (ushort)this[index];
                }

                if (value > maxValue)
                {
                    maxValue = value;
                    maxIndex = index;
                }

                if (value < minValue)
                {
                    minValue = value;
                    minIndex = index;
                }
            }

            return new Processing.ImGearChannelStatistics
            {
                Min64 = minIndex,
                Max64 = maxIndex
            };
        }
    }
}
