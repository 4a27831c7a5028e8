using System;
using System.Globalization;

namespace ImageGear.Core
{
	/// <summary>
	/// A signed rational number, numerator over denominator, as metadata tags hold it. Its text form
	/// is "numerator/denominator".
	/// </summary>
	public struct ImGearRationalInt
	{
		public ImGearRationalInt(int numerator, int denominator)
			: this()
		{
			Numerator = numerator;
			Denominator = denominator;
		}

		/// <summary>Takes the two unsigned parts bit for bit.</summary>
		public ImGearRationalInt(ImGearRationalUInt value)
			: this(unchecked((int)value.Numerator), unchecked((int)value.Denominator))
		{
		}

		public int Numerator { get; set; }

		public int Denominator { get; set; }

		// the camera RAW formats (069) read rational tags as doubles
		public double ToDouble() { return (double)Numerator / Denominator; }

		/// <summary>Reads "numerator/denominator"; other text throws FormatException.</summary>
		public static ImGearRationalInt FromString(string text)
		{
			string[] parts = text.Split('/');
			if (parts.Length != 2)
			{
				throw new FormatException();
			}
			return new ImGearRationalInt(int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
		}

		public override string ToString()
		{
			return Numerator.ToString(CultureInfo.InvariantCulture) + "/" + Denominator.ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// An unsigned rational number, numerator over denominator, as metadata tags hold it. Its text
	/// form is "numerator/denominator".
	/// </summary>
	public struct ImGearRationalUInt
	{
		public ImGearRationalUInt(uint numerator, uint denominator)
			: this()
		{
			Numerator = numerator;
			Denominator = denominator;
		}

		/// <summary>Takes the two signed parts bit for bit.</summary>
		public ImGearRationalUInt(ImGearRationalInt value)
			: this(unchecked((uint)value.Numerator), unchecked((uint)value.Denominator))
		{
		}

		public uint Numerator { get; set; }

		public uint Denominator { get; set; }

		public override string ToString()
		{
			return Numerator.ToString(CultureInfo.InvariantCulture) + "/" + Denominator.ToString(CultureInfo.InvariantCulture);
		}
	}
}
