#region Using Directives


using ImageGear.Core;
using System;
using System.Globalization;


#endregion

namespace ImageGear.Formats.XMP
{
	#region ImGearXMPReal

	/// <summary>
	/// Real Values are simple values that represent a 64-bit floating 
	/// point number.
	/// </summary>
	/// <seealso cref="ImGearXMPInteger" />

	public class ImGearXMPReal
	{
		#region Public API

		/// <summary>
		/// Creates an instance of an ImGearXMPReal based on value of <see cref="double" />.
		/// </summary>
		/// <param name="value">The value of the ImGearXMPReal.</param>
		public ImGearXMPReal(double value)
		{
			this.value = value;
		}
		
		/// <summary>
		/// Creates an instance of a ImGearXMPReal with a binary representation.
		/// </summary>
		/// <param name="value">The value of the ImGearXMPReal in binary.</param>
		/// <param name="binRep">
		/// The string representation of the value in binary.
		/// </param>
		public ImGearXMPReal(double value, string binRep)
		{ }

		public double Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// The string representation of the value when held
		/// in a binary format.
		/// </summary>
		/// <value>
		/// Always returns <code>null</code>.
		/// </value>
		public string BinRepQualifier
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Non-Public Members

		internal static ImGearXMPReal Create(string value)
		{
			ImGearXMPReal real;
            double doubleValue;
            // The invariant culture is tried first, then the current culture, so "1.5" parses even
            // where ',' is the decimal separator or '.' is the group separator. Null gives null.
            if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue) || Double.TryParse(value, out doubleValue))
			{
				real = new ImGearXMPReal(doubleValue);
			}
			else
			{
				real = null;
			}
			return real;
		}

		#endregion

		#region Private Members

		double value;

		#endregion
	}

	#endregion
}
