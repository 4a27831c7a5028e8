using System;

using App.ByteConversion;

namespace ImageGear.Core
{
	/// <summary>
	/// This is a read-only LUT computed on the fly as round(index * Slope + Intercept), clamped to
	/// the output depth range. No table is stored.
	/// </summary>
	public class ImGearLinearLUT : ImGearLUT
	{
		private int m_inputDepth;
		private int m_outputDepth;
		private bool m_inputIsSigned;
		private bool m_outputIsSigned;
		private double m_slope;
		private double m_intercept;
		private long m_minimum;
		private long m_maximum;

		public ImGearLinearLUT(int inputDepth, bool inputIsSigned, int outputDepth, bool outputIsSigned)
            : base()
		{
			m_inputDepth = inputDepth;
			m_outputDepth = outputDepth;
			m_inputIsSigned = inputIsSigned;
			m_outputIsSigned = outputIsSigned;

			this.m_slope = 1.0;
			this.m_intercept = 0.0;
			// The clamp bounds come from the output depth and sign at construction; CopyFrom
			// recomputes them from the copied sign.
			SetClampBounds();
		}

		// The clamp bounds for the output depth and sign.
		private void SetClampBounds()
		{
			if (m_outputIsSigned)
			{
				m_minimum = LutDepthChecks.GetMinForDepth(m_outputDepth);
				m_maximum = LutDepthChecks.GetMaxForDepth(m_outputDepth);
			}
			else
			{
				m_minimum = LutDepthChecks.GetUnsignedMinForDepth(m_outputDepth);
				m_maximum = LutDepthChecks.GetUnsignedMaxForDepth(m_outputDepth);
			}
		}

		/// <summary>Gets or setes a value that specifies the slope for the linear transformation.</summary>
		/// <value>A <see cref="Double" /> value that specifies the slope.</value>
		public double Slope { get { return m_slope; } set { m_slope = value; } }

		/// <summary>Gets or setes a value that specifies the intercept for the linear transformation.</summary>
		/// <value>A <see cref="Double" /> value that specifies the intercept.</value>
		public double Intercept { get { return this.m_intercept; } set { this.m_intercept = value; } }

		/// <summary>When overridden in a derived class, gets the input depth, in bits.</summary>
		/// <value>A <see cref="System.Int32" /> value.</value>
		public override int InputDepth
		{
			get
			{
				return m_inputDepth;
			}
		}

		/// <summary>When overridden in a derived class, gets the output depth, in bits.</summary>
		/// <value>A <see cref="System.Int32" /> value.</value>
		public override int OutputDepth
		{
			get
			{
				return m_outputDepth;
			}
		}

		/// <summary>When overridden in a derived class, gets a value that denotes whether input signed or not.</summary>
		/// <value><see langword="true" /> if input is signed; <see langword="false" /> otherwise.</value>
		public override bool InputIsSigned
		{
			get
			{
				return m_inputIsSigned;
			}
		}

		/// <summary>When overridden in a derived class, gets a value that denotes whether output signed or not.</summary>
		/// <value><see langword="true" /> if output is signed; <see langword="false" /> otherwise.</value>
		public override bool OutputIsSigned
		{
			get
			{
				return m_outputIsSigned;
			}
		}

		/// <summary>When overridden in a derived class, gets a value that represents the entry that correspond to the specified index.</summary>
		/// <param name="index">The index.</param>
		/// <value>Entry that correspond to the specified <paramref name="index"/>.</value>
		public override int this[int index]
		{
			get
			{
				// Adding 0.5 and truncating rounds half up for non-negative results but rounds
				// toward zero for negative ones. For example, -2.7 + 0.5 = -2.2, which truncates
				// to -2.
				long value = (long)((index * m_slope) + m_intercept + 0.5);
				value = MathUtil.Clamp(m_minimum, value, m_maximum);
				// After clamping, this check only throws when the output range is wider than int.
				if (value > int.MaxValue || value < int.MinValue)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_RangeOverFlow());
				}

				return (int)value;
			}
			set
			{
				// Entries cannot be assigned; any write throws.
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_ErrorLUTIsReadOnly());
			}
		}

		public override long this[long index]
		{
			get
			{
				long value = (long)((index * m_slope) + m_intercept + 0.5);
				return MathUtil.Clamp(m_minimum, value, m_maximum);
			}
			set
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_ErrorLUTIsReadOnly());
			}
		}

		/// <summary>When overridden in a derived class, returns a deep copy of the object.</summary>
		/// <returns>A new <see cref="ImGearLUT" /> object.</returns>
		public override ImGearLUT Clone()
		{
			return new ImGearLinearLUT(m_inputDepth, m_inputIsSigned, m_outputDepth, m_outputIsSigned)
			{
				Slope = m_slope,
				Intercept = m_intercept
			};
		}

		/// <summary>When overridden in a derived class, concatenates current instance with another <see cref="ImGearLUT" />.</summary>
		/// <param name="lookupTable">An <see cref="ImGearLUT" /> object.</param>
		/// <exception cref="ImGearException">The specified <see cref="ImGearLUT" /> has depth not equal to <see cref="OutputDepth" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="lookupTable" /> is <see langword="null" />.</exception>
		public override ImGearLUT Concatenate(ImGearLUT lookupTable)
		{
			if (!(lookupTable is ImGearLinearLUT))
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.IDS_ErrorNotCompatibleLUTType());
			}

			if (this.OutputDepth != lookupTable.InputDepth || this.OutputIsSigned != lookupTable.InputIsSigned)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			}

			ImGearLinearLUT target = (ImGearLinearLUT)lookupTable;
			// The result takes the second table's output depth and sign.
			ImGearLinearLUT result = new ImGearLinearLUT(InputDepth, InputIsSigned, target.OutputDepth, target.OutputIsSigned) { Slope = m_slope, Intercept = m_intercept };
			// The target transformation is applied to the output of this one.
			result.Slope = result.Slope * target.Slope;
			result.Intercept = result.Intercept * target.Slope + target.Intercept;

			return result;
		}

		/// <summary>When overridden in a derived class, copies values from another <see cref="ImGearLUT" />.</summary>
		/// <param name="lookupTable">An <see cref="ImGearLUT" /> object.</param>
		/// <exception cref="ImGearException"><see cref="ImGearLUT" /> depths are incompatible.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="lookupTable" /> is  <see langword="null" />.</exception>
		public override void CopyFrom(ImGearLUT lookupTable)
		{
			if (!(lookupTable is ImGearLinearLUT))
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorInternalType());
			}

			ImGearLinearLUT source = (ImGearLinearLUT)lookupTable;
			if (m_inputDepth != source.InputDepth)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorNotCompatibleInputDepth());
			}

			if (m_outputDepth != source.OutputDepth)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.IDS_ErrorNotCompatibleOutputDepth());
			}

			// The sign flags are copied, and the clamp minimum and maximum are chosen for the new
			// flags.
			m_inputIsSigned = source.InputIsSigned;
			m_outputIsSigned = source.OutputIsSigned;
			SetClampBounds();
			m_slope = source.Slope;
			m_intercept = source.Intercept;
		}

		internal override Array GetTable()
		{
			// There is no backing array to expose, so this always throws; the return statement is
			// never reached.
			ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
				Resources.ResourceStrings.IDS_InvalidLUTType());
			return null;
		}

		internal override Processing.ImGearChannelStatistics GetChannelStatistics()
		{
			bool signed = this.InputIsSigned;
			long minimum = (long)(signed ? LutDepthChecks.GetMinForDepth(this.InputDepth) : LutDepthChecks.GetUnsignedMinForDepth(this.InputDepth));
			long maximum = (long)(signed ? LutDepthChecks.GetMaxForDepth(this.InputDepth) : LutDepthChecks.GetUnsignedMaxForDepth(this.InputDepth));

			long minIndex = minimum;
			// The loop's upper bound is inclusive, so the input maximum itself is examined.
			long maxIndex = maximum;

			long minValue = long.MaxValue;
			long maxValue = signed ? long.MinValue : 0;

			long value;
			// The direction is decided from the endpoints. The scan stops early once the output
			// reaches the clamp limit it is moving toward, since every later input would repeat
			// that value.
			bool decrement = this[minIndex] > this[maxIndex];
			{
				for (long index = minimum; index <= maximum; index++)
				{
					value = this[index];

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

					if (value == (decrement ? m_minimum : m_maximum))
					{
						break;
					}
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
