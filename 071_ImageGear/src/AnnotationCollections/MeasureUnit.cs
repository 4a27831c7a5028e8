/*
 * Describes a length unit as a display name, a symbol and a numerator/denominator ratio, with a
 * fixed table of built-in units. Each named factory returns one table entry. FromRatio maps a
 * ratio back to a unit, or builds an unnamed one. ShapeMeasure uses the ratio together with image
 * resolution to scale pixel measures.
 */
using System;

using Resources;

namespace AnnotationCollections

{

	internal struct MeasureUnit

	{

		/// <summary>
		/// Entries must stay in the same order as UnitKind, because each factory indexes this array
		/// by casting its enum value. The ratios sit beside Meters at 1/1: Millimeters is 1000/1
		/// and Kilometers is 1/1000. Unspecified is 0/0.
		/// </summary>
		static readonly  MeasureUnit[] Values =

		{

			new MeasureUnit(ResourceStrings.UnitUnspecifiedName(), ResourceStrings.UnitUnspecifiedSymbol(), 0, 0),

			new MeasureUnit(ResourceStrings.UnitFeetName(), ResourceStrings.UnitFeetSymbol(), 6562, 2000),	

			new MeasureUnit(ResourceStrings.UnitInchesName(), ResourceStrings.UnitInchesSymbol(), 78740, 2000),

			new MeasureUnit(ResourceStrings.UnitYardsName(), ResourceStrings.UnitYardsSymbol(), 2187, 2000),		

			new MeasureUnit(ResourceStrings.UnitMilesName(), ResourceStrings.UnitMilesSymbol(), 62, 100000),		

			new MeasureUnit(ResourceStrings.UnitMicrometersName(), ResourceStrings.UnitMicrometersSymbol(), 1000000, 1), 		

			new MeasureUnit(ResourceStrings.UnitMillimetersName(), ResourceStrings.UnitMillimetersSymbol(), 1000, 1),		

			new MeasureUnit(ResourceStrings.UnitCentimetersName(), ResourceStrings.UnitCentimetersSymbol(), 100, 1),		

			new MeasureUnit(ResourceStrings.UnitDecimetersName(), ResourceStrings.UnitDecimetersSymbol(), 10, 1),		

			new MeasureUnit(ResourceStrings.UnitMetersName(), ResourceStrings.UnitMetersSymbol(), 1, 1),		

			new MeasureUnit(ResourceStrings.UnitDecametersName(), ResourceStrings.UnitDecametersSymbol(), 1, 10),	

			new MeasureUnit(ResourceStrings.UnitKilometersName(), ResourceStrings.UnitKilometersSymbol(), 1, 1000),

			new MeasureUnit(ResourceStrings.UnitTwipsName(), ResourceStrings.UnitTwipsSymbol(), 566928, 10)

		};



		/// <summary>
		/// Enum positions double as array indexes into Values, so adding a unit needs a matching
		/// entry at the same position.
		/// </summary>
		enum  UnitKind

		{

			Unspecified,

			Feet,

			Inches,

			Yards,

			Miles,

			Micrometers,

			Millimeters,

			Centimeters,

			Decimeters,

			Meters,

			Decameters,

			Kilometers,

			Twips

		}



		public MeasureUnit(string name, string symbol, int numerator, int denominator)

		{

			m_Symbol = symbol;

			m_Name = name;

			m_Numerator = numerator;

			m_Denominator = denominator;

		}



		public static MeasureUnit Unspecified()

		{

			return Values[(int)UnitKind.Unspecified];

		}



		public static MeasureUnit Feet()

		{

			return Values[(int)UnitKind.Feet];

		}



		public static MeasureUnit Inches()

		{

			return Values[(int)UnitKind.Inches];

		}



		public static MeasureUnit Yards()

		{

			return Values[(int)UnitKind.Yards];

		}



		public static MeasureUnit Miles()

		{

			return Values[(int)UnitKind.Miles];

		}



		public static MeasureUnit Micrometers()

		{

			return Values[(int)UnitKind.Micrometers];

		}



		public static MeasureUnit Millimeters()

		{

			return Values[(int)UnitKind.Millimeters];

		}



		public static MeasureUnit Centimeters()

		{

			return Values[(int)UnitKind.Centimeters];

		}



		public static MeasureUnit Decimeters()

		{

			return Values[(int)UnitKind.Decimeters];

		}



		public static MeasureUnit Meters()

		{

			return Values[(int)UnitKind.Meters];

		}



		public static MeasureUnit Decameters()

		{

			return Values[(int)UnitKind.Decameters];

		}



		public static MeasureUnit Kilometers()

		{

			return Values[(int)UnitKind.Kilometers];

		}



		public static MeasureUnit Twips()

		{

			return Values[(int)UnitKind.Twips];

		}



		public int GetNumerator()

		{

			return m_Numerator;

		}



		public int GetDenominator()

		{

			return m_Denominator;

		}



		public string GetShortName()

		{

			return m_Symbol;

		}



		public string GetFullName()

		{

			return m_Name;

		}



		/// <summary>
		/// Two units are equal when name, symbol, numerator and denominator all match, so a
		/// FromRatio result with the same ratio as a table entry but another name is not equal to
		/// it.
		/// </summary>
		public static bool operator ==(MeasureUnit lhs, MeasureUnit rhs)

		{

			if ((object)lhs == (object)rhs)

				return true;



			if ((object)lhs == null)

				return false;



			if ((object)rhs == null)

				return false;



			return (lhs.m_Name == rhs.m_Name  &&

					lhs.m_Symbol == rhs.GetShortName() &&

					lhs.m_Numerator == rhs.m_Numerator &&

					lhs.m_Denominator == rhs.m_Denominator);	

		}



		public static bool operator !=(MeasureUnit lhs, MeasureUnit rhs)

		{

			return !(lhs == rhs);

		}



		/// <summary>
		/// Returns the first table entry with the exact same numerator and denominator, or else the
		/// first whose quotient matches after rounding to 12 decimals. Example: FromRatio(2000,
		/// 2000) gives 1.0, matching Meters at 1/1. FromRatio(0, 0) returns Unspecified through the
		/// exact match.
		/// </summary>
		public static MeasureUnit FromRatio(int XNum, int YNum)

		{

			// A zero YNum yields infinity or NaN. NaN never compares equal, so only an exact pair
			// match can succeed then.
			double aspectRatio			= Math.Round(((double)XNum / (double)YNum), 12);



			foreach(MeasureUnit item in Values)

			{

				if ((item.GetNumerator() == XNum) && item.GetDenominator() == YNum)

					return item;



				// Unspecified's 0/0 gives NaN here and so never matches by quotient.
				double result				= Math.Round(((double)item.GetNumerator() / (double)item.GetDenominator()), 12);

				

				if (aspectRatio == result)

					return item;

			}



			// With no match, returns a unit with the unknown-unit name, an empty symbol and the
			// given ratio as passed.
			MeasureUnit param			= new MeasureUnit(

											ResourceStrings.UnitUnknownName(),

											string.Empty,

											XNum,

											YNum

											);



			return param;

		}



		/// <summary>
		/// The product of the ratio terms, so units that are equal under Equals also share a hash
		/// code.
		/// </summary>
		public override int GetHashCode()

		{

			return m_Numerator * m_Denominator;

		}



		public override string ToString()

		{

			return GetFullName();

		}



		/// <summary>
		/// Uses the same field comparison as operator ==. Any object that is not a MeasureUnit
		/// gives false.
		/// </summary>
		public override bool Equals(System.Object other)

		{

			bool equal = false;



			if (other is MeasureUnit)

			{

				MeasureUnit otherValue		= (MeasureUnit)other;

				equal =( m_Name			== otherValue.m_Name &&

						m_Symbol		== otherValue.GetShortName() &&

						m_Numerator	== otherValue.m_Numerator &&

						m_Denominator	== otherValue.m_Denominator 

						);

			}



			return equal;

		}



		private readonly string		m_Name;

		private readonly string		m_Symbol;

		private readonly int		m_Numerator;

		private readonly int		m_Denominator;

	}

}
