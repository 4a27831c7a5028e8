using ImageGear.Core;
using ImageGear.Formats.Internal;
using System;
using System.Collections.Generic;
using StructureField = A.StructureField;


namespace ImageGear.Formats.XMP
{
	/// <summary>
	/// Base class for the XMP value types Boolean, Date, Enum, Integer, Real
	/// and String.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An ImGearXMPValue type represents a simple value in an XMP
	/// packet. 
	/// </para>
	/// </remarks>

	public abstract class ImGearXMPValue
	{
		internal abstract void SetValue(string value);

		protected ImGearXMPValue()
		{
		}			
	}
	
	/// <summary>
	/// The ImGearXMPEnum class represents a simple XMP value that contains
	/// an enumerated type.
	/// </summary>
	/// <remarks>
	/// <para>An ImGearXMPEnum value is strictly typed.  This means that it
	/// can only be set to an expression to enumerated type T.
	/// </para>
	/// </remarks>
	public class ImGearXMPEnum<T> : ImGearXMPValue
		where T : struct , IComparable, IFormattable, IConvertible
	{
		#region Public API

		/// <summary>
		/// Constructor.  Initializes the Enum to the default value of the
		/// enumerated type.
		/// </summary>
		public ImGearXMPEnum()
		{
			// For an enum type this is the member with underlying value 0, which may not be a
			// named member.
			this.value = default(T);
		}

		/// <summary>
		/// Constructs an ImGearXMPEnum with a given value.
		/// </summary>
		/// <param name="value">Same restrictions as the Value property.</param>
		public ImGearXMPEnum(T value)
		{
			this.value = value;
		}

		internal override void SetValue(string value)
		{
			// Enum.Parse is case-sensitive here and throws on an unknown name; it also accepts a
			// numeric string even if no member has that value.
			this.value = (T)System.Enum.Parse(typeof(T), value);
		}

		/// <summary>
		/// Returns the current value of the enumerated type.
		/// </summary>
		public T Value
		{
			get
			{
				return this.value;
			}
		}

		public override string ToString()
		{
			return this.value.ToString();
		}
		#endregion

		/// <summary>
		/// Returns null for null input, but an unknown name still throws from SetValue instead of
		/// yielding null.
		/// </summary>
		internal static ImGearXMPEnum<T> Create(string value)
		{
			if (value == null)
			{
				return null;
			}
			ImGearXMPEnum<T> enumValue = new ImGearXMPEnum<T>();
			enumValue.SetValue(value);
			return enumValue;
		}

		#region Private Members

		private T value;

		#endregion
	}

	/// <summary>
	/// The ImGearXMPString class represents a simple XMP value that contains
	/// a string.
	/// </summary>
	public class ImGearXMPString : ImGearXMPValue
	{
		#region Public API

		/// <summary>
		/// Constructs an undefined string.
		/// </summary>
		public ImGearXMPString()
		{
			this.value = null;
		}
	
		/// <summary>
		/// Constructs a string .
		/// </summary>
		/// <param name="value">The string value.</param>
		public ImGearXMPString(string value)
		{
			this.value = value;
		}

		internal override void SetValue(string value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the current string value.
		/// </summary>
		public string Value
		{
			get
			{
				return this.value;
			}
		}

		public override string ToString()
		{
			// ToString on an undefined string throws, because string.Copy rejects null.
			return string.Copy(this.value);
		}
		#endregion

		internal static ImGearXMPString Create(string value)
		{
			if (value == null)
			{
				return null;
			}
			return new ImGearXMPString(value);
		}

		#region Private Members

		private string value;

		#endregion

	
	}

	/// <summary>
	/// The ImGearXMPInteger class represents a simple value with a 
	/// 32-bit signed integer.
	/// </summary>
	public class ImGearXMPInteger : ImGearXMPValue
	{
		#region Public API

		/// <summary>
		/// Constructs an Integer value initialized to zero.
		/// </summary>
		public ImGearXMPInteger()
		{
		}

		/// <summary>
		/// Constructs an Integer value with the specified signed 32-bit
		/// value.
		/// </summary>
		/// <param name="value">Intial value of Value property.</param>
		public ImGearXMPInteger(int value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the value as a 32-bit signed integer.
		/// </summary>
		public int Value
		{
			get
			{
				return value;
			}	
		}
		
		internal override void SetValue(string value)
		{
			// Unlike Create, this lets FormatException and OverflowException reach the caller.
			this.value = Int32.Parse(value);
		}

		public override string ToString()
		{
			return value.ToString();
		}
		#endregion

		/// <summary>
		/// Null input or non-numeric text yields null. A number outside the 32-bit range throws
		/// OverflowException, because only FormatException is caught.
		/// </summary>
		internal static ImGearXMPInteger Create(string value)
		{
			if (value == null)
			{
				return null;
			}
			ImGearXMPInteger integer = null;
			try
			{
				integer = new ImGearXMPInteger(Int32.Parse(value));
			}
			catch (FormatException)
			{
				integer = null;
			}
			return integer;
		}

		#region Private Members

		private int value;

		#endregion
	}


	public class ImGearXMPBoolean : ImGearXMPValue
	{
		public ImGearXMPBoolean(bool value)
		{
			this.value = value;
		}

		public ImGearXMPBoolean()
		{}

		public bool Value
		{
			get
			{
				return this.value;
			}
		}        
		#region Private Members

		bool value;

		#endregion

		/// <summary>
		/// The parsed text is ignored, so a Boolean set through this path keeps its current value.
		/// </summary>
		internal override void SetValue(string value)
		{
		}

		/// <summary>
		/// Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding white
		/// space. Other text gives null, and "1" is rejected.
		/// </summary>
		internal static ImGearXMPBoolean Create(string value )
		{
			if (value == null)
			{
				return null;
			}
			ImGearXMPBoolean b = null;
			try
			{
				b = new ImGearXMPBoolean(Convert.ToBoolean(value));
			}
			catch (FormatException)
			{
				b = null;
			}
			return b;
		}
	}

	public class ImGearXMPDate : ImGearXMPValue
	{
		#region Public API

		public ImGearXMPDate()
		{
			this.year = null;
			this.month = null;
			this.day = null;
			this.hour = null;
			this.minute = null;
			this.second = null;
			this.fraction = null;
			this.zoneHour = null;
			this.zoneMinute = null;
		}

		public ImGearXMPDate(DateTime dateTime)
		{
			Year = new ImGearXMPInteger(dateTime.Year);
			Month = new ImGearXMPInteger(dateTime.Month);
			Day = new ImGearXMPInteger(dateTime.Day);
			Hour = new ImGearXMPInteger(dateTime.Hour);
			Minute = new ImGearXMPInteger(dateTime.Minute);
			Second = new ImGearXMPInteger(dateTime.Second);
			// Fraction holds milliseconds here, while Create stores the digits as written. For
			// example, ".5" gives 5, not 500.
			Fraction = new ImGearXMPInteger(dateTime.Millisecond);
			if (dateTime.Kind == DateTimeKind.Local)
			{
				// Only the offset's Hours and Minutes parts are kept. A -03:30 offset gives -3 and
				// 30; the minutes carry no sign.
				TimeSpan timeSpan = TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
				ZoneOffsetHour = new ImGearXMPInteger(timeSpan.Hours);
				ZoneOffsetMinute = new ImGearXMPInteger(Math.Abs(timeSpan.Minutes));
			}
			else
			{
				// UTC and Unspecified values carry no zone, so ToString writes no offset.
				ZoneOffsetHour = null;
				ZoneOffsetMinute = null;
			}
		}
		#endregion

		#region Non-Public Members

		internal override void SetValue(string value)
		{
			// A null value makes Create return null, and the next line then throws
			// NullReferenceException.
			ImGearXMPDate newValue = ImGearXMPDate.Create(value);
			Year = newValue.Year;
			Month = newValue.Month;
			Day = newValue.Day;
			Hour = newValue.Hour;
			Minute = newValue.Minute;
			Second = newValue.Second;
			Fraction = newValue.Fraction;
			ZoneOffsetHour = newValue.ZoneOffsetHour;
			ZoneOffsetMinute = newValue.ZoneOffsetMinute;
		}

		#endregion

		/// <summary>
		/// Each part is written only if every coarser part is present. A missing month stops output
		/// after the year even if a day is set. Returns null when Year is null.
		/// </summary>
		public override string ToString()
		{
			string str = null;

			if (year != null)
			{
				// This part is compulsory.
				str = String.Format(StringTable.Get(60), year.Value);

				if (month != null)
				{
					str += StringTable.Get(77)
						+ String.Format(StringTable.Get(80), month.Value);
                    //Append month to year and make string like "yyyy-MM"

                    if (day != null)
                    {
                        str += StringTable.Get(77)
                            + String.Format(StringTable.Get(80), day.Value);
                        //Append day to "yyyy-MM" and get string like "yyyy-MM-dd"

                        if (hour != null)
                        {
                            str += StringTable.Get(93)
                                + String.Format(StringTable.Get(80), hour.Value);
                            //Append hour to "yyyy-MM-dd" and get string like "yyyy-MM-ddThh"

                            if (minute != null)
                            {
                                str += StringTable.Get(96)
                                    + String.Format(StringTable.Get(80), minute.Value);
                                //Append minute to "yyyy-MM-ddThh" and get string like "yyyy-MM-ddThh:mm"

                                if (second != null)
                                {
                                    str += StringTable.Get(96)
                                        + String.Format(StringTable.Get(80), second.Value);
                                    //Append second to "yyyy-MM-ddThh:mm" and get string like "yyyy-MM-ddThh:mm:ss"

                                    if (fraction != null)
                                    {
                                        str += StringTable.Get(99)
                                            + String.Format(StringTable.Get(102), fraction.Value);
                                        //Append fraction to "yyyy-MM-ddThh:mm:ss" and get string
                                        //like "yyyy-MM-ddThh:mm:ss.S" 
                                    }//if (fraction != null)

                                    if (zoneHour != null)
                                    {
                                        // The sign comes from the table, and the hour is
                                        // formatted without its own sign.
                                        string strZone = zoneHour.Value < 0 ?
                                            StringTable.Get(77)
                                          : StringTable.Get(109);
                                        //If value is negative then appends "-" else appends "+" 
                                        //to the result string.

                                        str += strZone
                                            + String.Format(StringTable.Get(80), Math.Abs(zoneHour.Value));

                                        //If hours of zone is available then appends UTC with other hour value
                                        if (zoneMinute != null)
                                        {
                                            str += StringTable.Get(96)
                                                + String.Format(StringTable.Get(80), zoneMinute.Value);

                                            //If minutes of zone is available then appends that with other minute value

                                        }//if (zoneMinute != null)
                                    }//if (zoneHour != null)
                                }//if (second != null)
                            }//if (minute != null)
                        }//if (hour != null)
                    }//if (day != null)
				}//if (month != null)
			}//if (year != null)


			return str;
		}

		/// <summary>
		/// Fields are read left to right at fixed widths: four for the year, then two each,
		/// skipping one separator character. "2010-05-17T08:30:15.25+02:00" yields 2010, 5, 17, 8,
		/// 30, 15, fraction 25, zone +2 and +0.
		/// </summary>
		internal static ImGearXMPDate Create(string value)
		{
			ImGearXMPDate calendar = new ImGearXMPDate();
			string strCalendar = value;

			if (value == null)
			{
				return null;
			}

			if (strCalendar.Length > 0)
			{
				// The input must hold at least 4 characters, or Substring throws. Later parts need
				// at least 2 characters left for the same reason.
				calendar.Year = ImGearXMPInteger.Create(strCalendar.Substring(0, 4));
				// Math.Min keeps the cut within the string when a part is the last one present, as
				// in "2010".
				strCalendar = strCalendar.Substring(Math.Min(5, strCalendar.Length));
			}
			if (strCalendar.Length > 0)
			{
				calendar.Month = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
				strCalendar = strCalendar.Substring(Math.Min(3, strCalendar.Length));
			}
			if (strCalendar.Length > 0)
			{
				calendar.Day = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
				strCalendar = strCalendar.Substring(Math.Min(3, strCalendar.Length));
			}
			if (strCalendar.Length > 0)
			{
				calendar.Hour = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
				strCalendar = strCalendar.Substring(Math.Min(3, strCalendar.Length));
			}
			if (strCalendar.Length > 0)
			{
				calendar.Minute = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
				strCalendar = strCalendar.Substring(Math.Min(3, strCalendar.Length));
			}
			if (strCalendar.Length > 0)
			{
				calendar.Second = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
				// No separator follows the seconds, so the next character is either the '.' of a
				// fraction or the zone sign.
				strCalendar = strCalendar.Substring(Math.Min(2, strCalendar.Length));
			}
			// A 'Z' suffix matches neither this branch nor the sign test below, so UTC dates get
			// no zone fields.
			if (strCalendar.Length > 0 && strCalendar[0] == '.')
			{
				int index = 1;
				while (index < strCalendar.Length && Char.IsDigit(strCalendar[index]))
				{
					index++;
				}
				// At most 9 digits are kept. "." with no digits passes an empty string, and
				// Int32.Parse throws on it. Digits past 9 are dropped from the value but skipped
				// in the string.
				calendar.Fraction = ImGearXMPInteger.Create(strCalendar.Substring(1, Math.Min(index - 1, 9)));
				strCalendar = strCalendar.Substring(index);
			}

			string zoneSign = null;

			if (strCalendar.Length > 0)
			{
				if (strCalendar[0] == '-'
					|| strCalendar[0] == '+')
				{
					if (strCalendar[0] == '-')
					{
						zoneSign = StringTable.Get(77);
					}
					else
					{
						zoneSign = StringTable.Get(109);
					}
					strCalendar = strCalendar.Substring(1);
				}
			}
			if (zoneSign != null)
			{
				// if there is a zone sign set the value
				if (strCalendar.Length > 0)
				{
					// The sign is prefixed so that Int32.Parse returns a signed hour. The minutes
					// carry no sign.
					calendar.ZoneOffsetHour = ImGearXMPInteger.Create(zoneSign
						+ strCalendar.Substring(0, 2));
					strCalendar = strCalendar.Substring(Math.Min(3, strCalendar.Length));
				}
				if (strCalendar.Length > 0)
				{
					calendar.ZoneOffsetMinute = ImGearXMPInteger.Create(strCalendar.Substring(0, 2));
					strCalendar = strCalendar.Substring(Math.Min(2, strCalendar.Length));
				}
			}
			return calendar;
		}

		#region Public Properties


		/// <summary>
		/// Each setter accepts null to clear the part. A non-null value outside the range raises
		/// IGX_E_BADPARAMVALUE before the field changes.
		/// </summary>
		public ImGearXMPInteger Year
		{
			get
			{
				return year;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0 || value.Value > 9999)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				year = value;
			}
		}

		public ImGearXMPInteger Month
		{
			get
			{
				return month;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 1 || value.Value > 12)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				month = value;
			}
		}

		public ImGearXMPInteger Day
		{
			get
			{
				return day;
			}
			set
			{
				if (value != null)
				{
					// Day allows 0, unlike Month, which starts at 1.
					if (value.Value < 0 || value.Value > 31)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				day = value;
			}
		}

		public ImGearXMPInteger Hour
		{
			get
			{
				return hour;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0 || value.Value > 23)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				hour = value;
			}
		}

		public ImGearXMPInteger Minute
		{
			get
			{
				return minute;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0 || value.Value > 59)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				minute = value;
			}
		}

		public ImGearXMPInteger Second
		{
			get
			{
				return second;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0 || value.Value > 59)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				second = value;
			}
		}

		public ImGearXMPInteger Fraction
		{
			get
			{
				return fraction;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				fraction = value;
			}
		}

		public ImGearXMPInteger ZoneOffsetHour
		{
			get
			{
				return zoneHour;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < -23 || value.Value > 23)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				zoneHour = value;
			}
		}

		public ImGearXMPInteger ZoneOffsetMinute
		{
			get
			{
				return zoneMinute;
			}
			set
			{
				if (value != null)
				{
					if (value.Value < 0 || value.Value > 59)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGX_E_BADPARAMVALUE);
					}
				}
				zoneMinute = value;
			}
		}
		#endregion
		

		#region Private Members

		private ImGearXMPInteger year;
		private ImGearXMPInteger month;
		private ImGearXMPInteger day;
		private ImGearXMPInteger hour;
		private ImGearXMPInteger minute;
		private ImGearXMPInteger second;
		private ImGearXMPInteger fraction;
		private ImGearXMPInteger zoneHour;
		private ImGearXMPInteger zoneMinute;
		#endregion

        #region Methods

        /// <summary>
        /// Missing parts become 0. DateTime rejects year, month or day 0, so a date without all
        /// three throws. Fraction and zone are not used.
        /// </summary>
        public DateTime GetDateTime()
        {
            int nYear = (Year != null ? Year.Value : 0);
            int nMonth = (Month != null ? Month.Value : 0);
            int nDay = (Day != null ? Day.Value : 0);
            int nHour = (Hour != null ? Hour.Value : 0);
            int nMinute = (Minute != null ? Minute.Value : 0);
            int nSecond = (Second != null ? Second.Value : 0);
            return new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
        }
        #endregion Methods
    }

	/// <summary>
	/// Represents an XMP structure value containing single value type property name as 
	/// "xapG:SwatchName", "xapG:Mode" and so on.
	/// </summary>
	/// <remarks>
	/// <para> This class represents a structure.  These structures are all defined in a
	/// particular namespace.
	/// </para>
	/// </remarks>

	public class ImGearXMPColorant : ImGearXMPStructure
	{
		// ImGearXMPColorant related constants
		internal const string COLORANTS_STRUCTURE_NAMESPACE = /*http://ns.adobe.com/xap/1.0/g/*/ "http://ns.adobe.com/xap/1.0/g/";
		internal const string COLORANTS_STRUCTURE_SUGGESTED_PREFIX = /*xapG*/ "xapG";

		#region Public API

		public ImGearXMPColorant()
		{
			swatchName = null;
			mode = null;
			type = null;
			cyan = null;
			magenta = null;
			yellow = null;
			black = null;
			red = null;
			green = null;
			blue = null;
			L = null;
			A = null;
			B = null;
		}

		/// <summary>
		/// Assignment is left to the base constructor, which presumably calls
		/// SetValue(StructureField[]).
		/// </summary>
		internal ImGearXMPColorant(StructureField[] properties)
			: base(properties)
		{

		}

		#region Public Properties
		public ImGearXMPString SwatchName
		{
			get
			{
				return swatchName;
			}
			set
			{
				swatchName = value;
			}
		}
		public ImGearXMPString Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}
		public ImGearXMPString Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		public ImGearXMPReal Cyan
		{
			get
			{
				return cyan;
			}
			set
			{
				cyan = value;
			}
		}
		public ImGearXMPReal Magenta
		{
			get
			{
				return magenta;
			}
			set
			{
				magenta = value;
			}
		}
		public ImGearXMPReal Yellow
		{
			get
			{
				return yellow;
			}
			set
			{
				yellow = value;
			}
		}
		public ImGearXMPReal Black
		{
			get
			{
				return black;
			}
			set
			{
				black = value;
			}
		}
		public ImGearXMPInteger Red
		{
			get
			{
				return red;
			}
			set
			{
				red = value;
			}
		}
		public ImGearXMPInteger Green
		{
			get
			{
				return green;
			}
			set
			{
				green = value;
			}
		}
		public ImGearXMPInteger Blue
		{
			get
			{
				return blue;
			}
			set
			{
				blue = value;
			}
		}
		public ImGearXMPReal L
		{
			get
			{
				return L1;
			}
			set
			{
				L1 = value;
			}
		}
		public ImGearXMPInteger A
		{
			get
			{
				return a;
			}
			set
			{
				a = value;
			}
		}
		public ImGearXMPInteger B
		{
			get
			{
				return b;
			}
			set
			{
				b = value;
			}
		}
		#endregion
		#endregion

		#region Non-Public Members

		// This method is to set the structure, 
		// reading the property name first
		internal override void SetValue(string value)
		{ }

		// This method gets all the individual properties(qualifiers)
		// of all possible single value(value not structure or string) type
		// namely qualifier name, value pair.
		internal override void AssignFields(StructureField[] value)
		{
			// The hash only picks a case. The name comparison in each case confirms the match, so
			// a hash collision does not set the wrong field. Unknown names are skipped, and a
			// repeated name keeps its last value.
			for (int i = 0; i < value.Length; ++i)
			{
				string name = value[i].Property;
                uint hash = SimplifiedMetadata.StringHash.ComputeHash(name);
                #region switch(name)
                switch (hash)
                {
                    case 2391071522U: // case (SWATCH_NAME)
                        {
                            if (name == StringTable.Get(112))
                            {
                                swatchName = ImGearXMPString.Create(value[i].Value);
                            }//if (name == SWATCH_NAME)
                            break;
                        }

                    case 3966689298U: // case (MODE)
                        {
                            if (name == StringTable.Get(133))
                            {
                                mode = ImGearXMPString.Create(value[i].Value);
                            }//if (name == MODE)
                            break;
                        }

                    case 1361572173U: // case (TYPE)
                        {
                            if (name == StringTable.Get(142))
                            {
                                type = ImGearXMPString.Create(value[i].Value);
                            }//if (name == TYPE)
                            break;
                        }

                    case 1231115066U: // case (CYAN)
                        {
                            if (name == StringTable.Get(151))
                            {
                                // A value that does not parse as a number leaves the field null
                                // and drops the earlier value.
                                cyan = ImGearXMPReal.Create(value[i].Value);
                            }//if (name == CYAN)
                            break;
                        }

                    case 1676028392U: // case (MAGENTA)
                        {
                            if (name == StringTable.Get(160))
                            {
                                magenta = ImGearXMPReal.Create(value[i].Value);
                            }//if (name == MAGENTA)
                            break;
                        }

                    case 96429129U: // case (YELLOW)
                        {
                            if (name == StringTable.Get(175))
                            {
                                yellow = ImGearXMPReal.Create(value[i].Value);
                            }//if (name == YELLOW)
                            break;
                        }

                    case 1452231588U: // case (BLACK)
                        {
                            if (name == StringTable.Get(188))
                            {
                                black = ImGearXMPReal.Create(value[i].Value);
                            }//if (name == BLACK)
                            break;
                        }

                    case 1089765596U: // case (RED)
                        {
                            if (name == StringTable.Get(199))
                            {
                                red = ImGearXMPInteger.Create(value[i].Value);
                            }//if (name == RED)
                            break;
                        }

                    case 18738364U: // case (GREEN)
                        {
                            if (name == StringTable.Get(206))
                            {
                                green = ImGearXMPInteger.Create(value[i].Value);
                            }//if (name == GREEN)
                            break;
                        }

                    case 2197550541U: // case (BLUE)
                        {
                            if (name == StringTable.Get(217))
                            {
                                blue = ImGearXMPInteger.Create(value[i].Value);
                            }//if (name == BLUE)
                            break;
                        }
                    case 3373006507U: // case (L)
                        {
                            if (name == StringTable.Get(226))
                            {
                                L1 = ImGearXMPReal.Create(value[i].Value);
                            }//if(name == L)
                            break;
                        }

                    case 3289118412U: // case (A)
                        {
                            if (name == StringTable.Get(229))
                            {
                                a = ImGearXMPInteger.Create(value[i].Value);
                            }//if (name == A)
                            break;
                        }

                    case 3339451269U: // case (B)
                        {
                            if (name == StringTable.Get(232))
                            {
                                b = ImGearXMPInteger.Create(value[i].Value);
                            }//if (name == B)
                            break;
                        }
                }//switch(hash)
                #endregion switch(name)
			}
		}
		
		//creates and returns an array of StructureField of all possible single value
		//type(value not structure or string) qualifier name, value pair
		//coming from this structure
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();

			if (swatchName != null)
			{
				// Only set fields are written, in a fixed order that does not follow the input
				// order.
				list.Add(new StructureField(StringTable.Get(112), swatchName.Value.ToString()));
			}
			if (mode != null)
			{
				list.Add(new StructureField(StringTable.Get(133), mode.Value.ToString()));
			}
			if (type != null)
			{
				list.Add(new StructureField(StringTable.Get(142), type.Value.ToString()));
			}
			if (cyan != null)
			{
				list.Add(new StructureField(StringTable.Get(151), cyan.Value.ToString()));
			}
			if (magenta != null)
			{
				list.Add(new StructureField(StringTable.Get(160), magenta.Value.ToString()));
			}
			if (yellow != null)
			{
				list.Add(new StructureField(StringTable.Get(175), yellow.Value.ToString()));
			}
			if (black != null)
			{
				list.Add(new StructureField(StringTable.Get(188), black.Value.ToString()));
			}
			if (red != null)
			{
				list.Add(new StructureField(StringTable.Get(199), red.Value.ToString()));
			}
			if (green != null)
			{
				list.Add(new StructureField(StringTable.Get(206), green.Value.ToString()));
			}
			if (blue != null)
			{
				list.Add(new StructureField(StringTable.Get(217), blue.Value.ToString()));
			}
			if (L1 != null)
			{
				list.Add(new StructureField(StringTable.Get(226), L1.Value.ToString()));
			}
			if (a != null)
			{
				list.Add(new StructureField(StringTable.Get(229), a.Value.ToString()));
			}
			if (b != null)
			{
				list.Add(new StructureField(StringTable.Get(232), b.Value.ToString()));
			}

			// Returns null rather than an empty array when nothing is set, so callers must check
			// for null.
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			else
			{
				return null;
			}
		}
		#endregion

		#region Private Members

		ImGearXMPString swatchName;
		ImGearXMPString mode;
		ImGearXMPString type;
		ImGearXMPReal cyan;
		ImGearXMPReal magenta;
		ImGearXMPReal yellow;
		ImGearXMPReal black;
		ImGearXMPInteger red;
		ImGearXMPInteger green;
		ImGearXMPInteger blue;
		ImGearXMPReal L1;
		ImGearXMPInteger a;
		ImGearXMPInteger b;
		#endregion
	}

	/// <summary>
	/// Represents an XMP structure value containing single value type property name as 
	/// "stDim:w", "stDim:h" and so on.
	/// </summary>
	/// <remarks>
	/// <para> This class represents the type <code>Dimensions</code> namespace structure 
	/// which the namespace URI is "http://ns.adobe.com/xap/1.0/sType/Dimensions#", 
	/// suggested prefix is "stDim". This type is a structure that we can define our 
	/// own.  We use the following properties: stDim:h, stDim:unit and stDim:w
	/// </para>
	/// </remarks>

	public class ImGearXMPDimensions : ImGearXMPStructure
	{
	
		// Dimension related constants
		internal const string DIMENSION_STRUCT_NAMESPACE = /*http://ns.adobe.com/xap/1.0/sType/Dimensions#*/ "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
		internal const string DIMENSION_STRUCT_SUGGESTED_PREFIX = /*stDim*/ "stDim";

		#region Public API

		public ImGearXMPDimensions()
		{
			width = null;
			height = null;
			unit = null;
		}

		internal ImGearXMPDimensions(StructureField[] properties)
			: base(properties)
		{
		}
		#region Public Properties

		public ImGearXMPReal Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public ImGearXMPReal Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public ImGearXMPString Unit
		{
			get
			{
				return unit;
			}
			set
			{
				unit = value;
			}
		}

		#endregion
		#endregion

		#region Non-Public Members

		// This method is to set the structure,
		internal override void SetValue(string value)
		{
		}

		// This method gets all the individual properties(qualifiers)
		// setting them to corresponding ImGearXMPxxx type 
		// namely qualifier name, value pair
		internal override void AssignFields(StructureField[] value)
		{
            // Names are compared exactly, so case or a different prefix leaves the field unset. A
            // repeated name keeps its last value.
            for (int i = 0; i < value.Length; ++i)
            {
                if (value[i].Property == StringTable.Get(235))
                {
                    // then set width
                    width = ImGearXMPReal.Create(value[i].Value);
                }
                else if (value[i].Property == StringTable.Get(238))
                {
                    // then set height
                    height = ImGearXMPReal.Create(value[i].Value);
                }
                else if (value[i].Property == StringTable.Get(241))
                {
                    // then set unit
                    unit = ImGearXMPString.Create(value[i].Value);
                }
            }//for(int i = 0; i < value.Length; ++i)
		}

		//creates and returns an array of StructureField of all possible single value
		//type(value not structure or string) qualifier name, value pair
		//coming from this structure
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();

			// Width is written with the invariant culture. Create reads that format first.
			if (width != null) //Name space dependent
			{
                list.Add(new StructureField(StringTable.Get(235), width.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
			if (height != null)
			{
                list.Add(new StructureField(StringTable.Get(238), height.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
			if (unit != null)
			{
                list.Add(new StructureField(StringTable.Get(241), unit.Value.ToString()));
            }

			if (list.Count > 0)
			{
				return list.ToArray();
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region Private Members

		ImGearXMPReal width;
		ImGearXMPReal height;
		ImGearXMPString unit;

		#endregion
	}
}
