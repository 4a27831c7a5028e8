/*
 * Typed wrappers for XMP property values. Each class holds one value, or a set of optional parts,
 * and converts it to and from the text stored in XMP. The static FromString factories turn null
 * text into a null wrapper. The integer and boolean factories also return null when the text has
 * the wrong format, and the date parser relies on this so that a non-numeric part becomes an
 * absent part. ImGearXMPDate reads an ISO 8601 style string by fixed positions and checks the
 * range of every part in its property setters. ImGearXMPColorant maps named structure fields to
 * its members and back.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using App.ByteConversion;
using Annotations.Attributes;
using Resources;

namespace ImageGear.Formats.XMP
{
    #region ImGearXMPValue
    /// <summary>
    /// Value of an XMP element
    /// </summary>
    public abstract class ImGearXMPValue 
    {
        /// <summary>
        /// Each subclass fills its stored value in place from XMP text, whereas the FromString
        /// factories create new instances.
        /// </summary>
        internal abstract void ParseValue(String value);
    }
    #endregion ImGearXMPValue
    #region Enums
    #region ImGearXMPEnum
    /// <summary>
    /// Value of an enum type
    /// </summary>
    /// <typeparam name="T">Enum type</typeparam>
    public class ImGearXMPEnum<T> : ImGearXMPValue where T: struct ,IComparable, IFormattable, IConvertible
    {
        /// <summary>
        /// Starts as default(T), the zero value of the enum, until a constructor or ParseValue sets
        /// it.
        /// </summary>
        private T value;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPEnum()
        {
            this.value = default(T);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Enum element of type <code> T</code></param>
        public ImGearXMPEnum(T value)
        {
            this.value = value;
        }

        internal override void ParseValue(String value)
        {
            // Enum.Parse with ignoreCase false is case-sensitive, and it also accepts numeric text
            // or comma-separated names. For DayOfWeek, "Monday" and "1" both parse, while "monday"
            // throws ArgumentException. A T that meets the constraints but is not an enum also
            // makes Enum.Parse throw.
            this.value = (T)Enum.Parse(typeof(T), value, false);
        }

        /// <summary>
        /// Returns current element
        /// </summary>
        public T Value
        {
            get { return this.value; }
        }

        /// <overloads>
        /// Returns the internal representation of the XMP element
        /// </overloads>
        /// <summary>
        /// Returns the internal representation of the XMP element
        /// </summary>
        /// <returns>
        /// A <code>System.String</code> containing the string representation of the XMP value
        /// </returns>
        public override String ToString()
        {
            // A named member yields its name, which ParseValue reads back; a value with no name
            // yields its number.
            return this.value.ToString();
        }

        internal static ImGearXMPEnum<T> FromString(String xmpText)
        {
            // Null text gives a null wrapper. Any other text goes through ParseValue, so parse
            // exceptions reach the caller uncaught.
            if (xmpText == null)
            {
                return null;
            }
            ImGearXMPEnum<T> element = new ImGearXMPEnum<T>();
            element.ParseValue(xmpText);
            return element;
        }
    }
    #endregion ImGearXMPEnum
    #endregion Enums

    #region Simple Types  
    #region ImGearXMPString
    /// <summary>
    /// Describes XMP string type.
    /// </summary>
    public class ImGearXMPString : ImGearXMPValue
    {
        private string value;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPString()
        {
            this.value = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">
        /// A <code>System.String</code> associated with <code> ImGearXMPString</code> object
        /// </param>
        public ImGearXMPString(String value)
        {
            this.value = value;
        }

        internal override void ParseValue(String value)
        {
            // Stores the text as it is, null included; nothing is parsed or checked.
            this.value = value;
        }

        /// <summary>
        /// A <code>System.String</code> associated with the XMP value
        /// </summary>
        public String Value
        {
            get { return this.value; }
        }

        /// <overloads>
        /// Returns the internal representation of the XMP element
        /// </overloads>
        /// <summary>
        /// Returns the internal representation of the XMP element
        /// </summary>
        /// <returns>
        /// A <code>System.String</code> containing the string representation of the XMP value
        /// </returns>
        public override String ToString()
        {
            // String.Copy returns a new string instance with the same characters instead of the
            // stored reference.
            return String.Copy(this.value);
        }

        internal static ImGearXMPString FromString(String xmpText)
        {
            // Null text gives null; any other text, including an empty string, is wrapped
            // unchanged.
            if (xmpText == null)
            {
                return null;
            }
            return new ImGearXMPString(xmpText);
        }


    }
    #endregion ImGearXMPString   

    #region ImGearXMPInteger

    /// <summary>
    /// Describes an XMP integer value
    /// </summary>
    public class ImGearXMPInteger : ImGearXMPValue
    {
        /// <summary>
        /// Zero until set by the value constructor or ParseValue.
        /// </summary>
        private Int32 value;

        /// <summary>
        /// Returns the value
        /// </summary>
        public Int32 Value
        {
            get { return this.value; }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPInteger()
        {
        }

        internal override void ParseValue(String value)
        {
            // Int32.Parse uses the current culture and allows surrounding whitespace and a leading
            // sign. FormatException and OverflowException both propagate from here.
            this.value = Int32.Parse(value);
        }

        /// <overloads>
        /// Returns the internal representation of the XMP element
        /// </overloads>
        /// <summary>
        /// Returns the internal representation of the XMP element
        /// </summary>
        /// <returns>
        /// A <code>System.String</code> containing the string representation of the XMP value
        /// </returns>
        public override String ToString()
        {
            // Formats with the current culture, the same culture that Int32.Parse reads with, so
            // the text parses back to the same number.
            return this.value.ToString();
        }

        /// <summary>
        /// Constructor with integer value
        /// </summary>
        /// <param name="value">A value</param>
        public ImGearXMPInteger(Int32 value)
        {
            this.value = value;
        }

        internal static ImGearXMPInteger FromString(String xmpText)
        {
            if (xmpText == null)
            {
                return null;
            }
            ImGearXMPInteger res = null;
            // Only FormatException is turned into null. "12" gives 12 and "x1" gives null, but
            // text beyond Int32's range, such as "3000000000", still throws OverflowException.
            try
            {
                res = new ImGearXMPInteger(Int32.Parse(xmpText));
            }
            catch (FormatException)
            {
                res = null;
            }
            return res;
        }
    }
    #endregion ImGearXMPInteger

    #region ImGearXMPBoolean
    /// <summary>
    /// Describes an XMP boolean value
    /// </summary>
    public class ImGearXMPBoolean : ImGearXMPValue
    {
        private Boolean value;
        /// <summary>
        /// Constructor with a boolean value
        /// </summary>
        /// <param name="value">A value</param>
        public ImGearXMPBoolean(Boolean value)
        {
            this.value = value;
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPBoolean()
        {
        }
        /// <summary>
        /// Returns the value
        /// </summary>
        public Boolean Value
        {
            get { return value; }
        }
        internal override void ParseValue(String value)
        {
        }

        internal static ImGearXMPBoolean FromString(String xmpText)
        {
            if (xmpText == null)
            {
                return null;
            }
            ImGearXMPBoolean res = null;
            try
            {
                // Convert.ToBoolean on a string accepts "true" or "false" in any letter case, with
                // surrounding whitespace. Anything else, such as "1", raises FormatException and
                // yields null.
                res = new ImGearXMPBoolean(Convert.ToBoolean(xmpText));
            }
            catch (FormatException)
            {
                res = null;
            }
            return res;
        }


    }
    #endregion ImGearXMPBoolean

    #region ImGearXMPDate
    /// <summary>
    /// Describes an XMP date value
    /// </summary>
    public class ImGearXMPDate : ImGearXMPValue
    {
        /// <summary>
        /// Every part is optional, and null means the part is absent. ToString writes the parts
        /// from year downward and stops at the first null, so a part that follows a gap is never
        /// written.
        /// </summary>
        private ImGearXMPInteger year;
        private ImGearXMPInteger month;
        private ImGearXMPInteger day;
        private ImGearXMPInteger hour;
        private ImGearXMPInteger minute;
        private ImGearXMPInteger second;           
        private ImGearXMPInteger fraction;
        private ImGearXMPInteger zoneOffsetHour;
        private ImGearXMPInteger zoneOffsetMinute; 
        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPDate()
        {
            // An empty date: every part is absent, so ToString returns null.
            this.year = null;
            this.month = null;
            this.day = null;
            this.hour = null;
            this.minute = null;
            this.second = null;
            this.fraction = null;
            this.zoneOffsetHour = null;
            this.zoneOffsetMinute = null;
        }

        /// <summary>
        /// Parses into a temporary instance, then copies each part through the setters. The range
        /// checks therefore run again, and every part, present or absent, replaces the current one.
        /// </summary>
        internal override void ParseValue(String value)
        {
            ImGearXMPDate temp = FromString(value);
            this.Year = temp.Year;
            this.Month = temp.Month;
            this.Day = temp.Day;
            this.Hour = temp.Hour;
            this.Minute = temp.Minute;
            this.Second = temp.Second;
            this.Fraction = temp.Fraction;
            this.ZoneOffsetHour = temp.ZoneOffsetHour;
            this.ZoneOffsetMinute = temp.ZoneOffsetMinute;
        }
        /// <summary>
        /// Constructor with date and time
        /// </summary>
        public ImGearXMPDate(DateTime dateTime)
        {
            // Parts are assigned through the properties, so they pass the same range checks, which
            // any DateTime satisfies. Fraction receives the milliseconds, 0 to 999.
            this.Year = new ImGearXMPInteger(dateTime.Year);
            this.Month = new ImGearXMPInteger(dateTime.Month);
            this.Day = new ImGearXMPInteger(dateTime.Day);
            this.Hour = new ImGearXMPInteger(dateTime.Hour);
            this.Minute = new ImGearXMPInteger(dateTime.Minute);
            this.Second = new ImGearXMPInteger(dateTime.Second);
            this.Fraction = new ImGearXMPInteger(dateTime.Millisecond);
            // Only the Local kind gets a zone offset, taken from the local time zone at that
            // moment; Utc and Unspecified values leave both offset parts null, so ToString writes
            // no offset. For example, an offset of -5:30 gives ZoneOffsetHour -5 and
            // ZoneOffsetMinute 30, because the sign is kept on the hour alone.
            if (dateTime.Kind == DateTimeKind.Local)
            {
                TimeSpan ts = TimeZoneInfo.Local.GetUtcOffset(dateTime);
                this.ZoneOffsetHour = new ImGearXMPInteger(ts.Hours);
                this.ZoneOffsetMinute = new ImGearXMPInteger(Math.Abs(ts.Minutes));
            }
            else
            {
                this.ZoneOffsetHour = null;
                this.ZoneOffsetMinute = null;
            }
        }
        /// <overloads>
        /// Returns the internal representation of the XMP element
        /// </overloads>
        /// <summary>
        /// Returns the internal representation of the XMP element
        /// </summary>
        /// <returns>
        /// A <code>System.String</code> containing the string representation of the XMP value
        /// </returns>
        public override String ToString()
        {
            // Each part is appended only inside the check for the part before it, so the output
            // ends at the first missing part, and a null Year gives a null string. Fraction and
            // the zone offset both depend on Second, but not on each other.
            String value = null;
            if (this.Year != null)
            {
                value = String.Format(ResourceStrings.XmpYearFormat(), this.Year.Value);
                if (this.Month != null)
                {
                    value += ResourceStrings.Minus() + String.Format(ResourceStrings.XmpTwoDigitFormat(), this.Month.Value);
                    if (this.Day != null)
                    {
                        value += ResourceStrings.Minus() + String.Format(ResourceStrings.XmpTwoDigitFormat(), this.Day.Value);
                        if (this.Hour != null)
                        {
                            value += ResourceStrings.UppercaseT() + String.Format(ResourceStrings.XmpTwoDigitFormat(), this.Hour.Value);
                            if (this.Minute != null)
                            {
                                value += ResourceStrings.Colon() + String.Format(ResourceStrings.XmpTwoDigitFormat(), this.Minute.Value);
                                if (this.Second != null)
                                {
                                    value += ResourceStrings.Colon() + String.Format(ResourceStrings.XmpTwoDigitFormat(), this.Second.Value);
                                    if (this.Fraction != null)
                                    {
                                        value += ResourceStrings.Dot() +
                                            String.Format(ResourceStrings.XmpFractionFormat(), this.Fraction.Value);
                                    }
                                    if (this.ZoneOffsetHour != null)
                                    {
                                        // The sign comes from the hour, and the hour is written as
                                        // its absolute value; this matches FromString, which
                                        // rebuilds a signed hour from the sign character followed
                                        // by the two digits.
                                        String sign = this.ZoneOffsetHour.Value < 0 ? ResourceStrings.Minus() : ResourceStrings.Plus();
                                        value += sign + 
                                            String.Format(ResourceStrings.XmpTwoDigitFormat(), Math.Abs(this.ZoneOffsetHour.Value));
                                        // The offset minutes are written only after an offset
                                        // hour.
                                        if (this.ZoneOffsetMinute != null)
                                        {
                                            value += ResourceStrings.Colon() +
                                                String.Format(ResourceStrings.XmpTwoDigitFormat(), this.ZoneOffsetMinute.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }

        internal static ImGearXMPDate FromString(String xmpText)
        {
            ImGearXMPDate res = new ImGearXMPDate();
            String current = xmpText;
            if (xmpText == null)
            {
                return null;
            }
            //(yyyy)(-mm)(-dd)(Thh)(:mi)(:ss)(.frac)(tzoffHour)(tzoffMinute)
            if (current.Length > 0)
            {
                // Each step reads a fixed-width part from the front of the text, then drops that
                // part plus one separator character. Math.Min keeps Substring in range when the
                // text ends right after a part. For the pattern yyyy-mm-ddThh:mi:ss.fff+hh:mi, the
                // year step removes five characters, so the remaining text starts with the month
                // digits.
                res.Year = ImGearXMPInteger.FromString(current.Substring(0, 4));
                current = current.Substring(Math.Min(5, current.Length));
            }
                        
            if (current.Length > 0)
            {
                // Separators are skipped by position and never checked, so any single character
                // between parts is accepted.
                res.Month = ImGearXMPInteger.FromString(current.Substring(0, 2));
                current = current.Substring(Math.Min(3, current.Length));
            }
                        
            if (current.Length > 0)
            {
                res.Day = ImGearXMPInteger.FromString(current.Substring(0, 2));
                // Dropping three characters after the day also removes the T position, so the hour
                // digits come next.
                current = current.Substring(Math.Min(3, current.Length));
            }

            if (current.Length > 0)
            {
                res.Hour = ImGearXMPInteger.FromString(current.Substring(0, 2));
                current = current.Substring(Math.Min(3, current.Length));
            }

            if (current.Length > 0)
            {
                res.Minute = ImGearXMPInteger.FromString(current.Substring(0, 2));
                current = current.Substring(Math.Min(3, current.Length));
            }

            if (current.Length > 0)
            {
                res.Second= ImGearXMPInteger.FromString(current.Substring(0, 2));
                // After the seconds only the two digits are removed, because what follows may be a
                // fraction dot, a zone sign or nothing.
                current = current.Substring(Math.Min(2, current.Length));
            }
            //.216
            if (current.Length > 0 && current[0] == '.')
            {
                // i stops at the first non-digit after the dot. For ".216+hh:mi" it stops at 4, so
                // Fraction gets "216" as the integer 216 and the remaining text starts at the
                // sign. A dot with no digits gives empty text, which FromString turns into a null
                // Fraction.
                Int32 i = 1;
                for (; i < current.Length && Char.IsDigit(current[i]); i++) ;
                res.Fraction = ImGearXMPInteger.FromString(current.Substring(1, i - 1));
                current = current.Substring(i);
            }
                        
            //Zone offset
            String sign=null;

            if (current.Length > 0)
            {
                // Only a leading '-' or '+' starts a zone offset. Any other remaining character,
                // such as a trailing Z, leaves sign null, so both offset parts stay null.
                if (current[0] == '-' || current[0] == '+')
                {
                    if (current[0] == '-')
                    {
                        sign = ResourceStrings.Minus();
                    }
                    else
                    {
                        sign = ResourceStrings.Plus();
                    }
                    current = current.Substring(1);                                            
                }

            }
            // Without a sign, any remaining text is left unread.
            if (sign != null)
            {
                if (current.Length > 0)
                {
                    // The sign text is put before the two hour digits so that one parse gives the
                    // signed hour; the minutes that follow are parsed without a sign.
                    res.ZoneOffsetHour = ImGearXMPInteger.FromString(sign + current.Substring(0, 2));
                    current = current.Substring(Math.Min(3, current.Length));
                }

                if (current.Length > 0)
                {
                    res.ZoneOffsetMinute = ImGearXMPInteger.FromString(current.Substring(0, 2));
                    // Anything after the two minute digits is ignored.
                    current = current.Substring(Math.Min(2, current.Length));
                }
            }
            return res;

                                
        }
        /// <summary>
        /// Value of year
        /// </summary>
        public ImGearXMPInteger Year
        {
            get { return year; }
            set
            {
                // Null is always accepted and clears the part. A number outside 0 to 9999 is
                // reported as PARAMETER_HAS_INVALID_VALUE through ImGearException.ThrowError; the
                // other setters follow the same pattern with their own ranges.
                if (value != null)
                {
                    if (value.Value < 0 || value.Value > 9999)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                year = value;
            }
        }

		/// <summary>
		/// Value of month
		/// </summary>
        public ImGearXMPInteger Month
        {
            get { return month; }
            set
            {
                if (value != null)
                {
                    if (value.Value < 1 || value.Value > 12)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                month = value;
            }
        }
		/// <summary>
		/// Value of day
		/// </summary>
        public ImGearXMPInteger Day
        {
            get { return day; }
            set
            {
                if (value != null)
                {
                    // Day is checked against 0 to 31 only, without regard to the length of the
                    // month.
                    if (value.Value < 0 || value.Value > 31)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                day = value;
            }
        }
		/// <summary>
		/// Value of hour
		/// </summary>
        public ImGearXMPInteger Hour
        {
            get { return hour; }
            set
            {
                if (value != null)
                {
                    if (value.Value < 0 || value.Value > 23)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                hour = value;
            }
        }
		/// <summary>
		/// Value of minute
		/// </summary>
        public ImGearXMPInteger Minute
        {
            get { return minute; }
            set
            {
                if (value != null)
                {
                    if (value.Value < 0 || value.Value > 59)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                minute = value;
            }
        }
		/// <summary>
		/// Value of second
		/// </summary>
        public ImGearXMPInteger Second
        {
            get { return second; }
            set
            {
                if (value != null)
                {
                    if (value.Value < 0 || value.Value > 59)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                second = value;
            }
        }
		/// <summary>
		/// Value of milli-second 
		/// </summary>
        public ImGearXMPInteger Fraction
        {
            get { return fraction; }
            set
            {
                if (value != null)
                {
                    // Fraction has only a lower bound, because it holds the digits after the dot
                    // as an integer, such as 216 for .216.
                    if (value.Value < 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                fraction = value;
            }
        }
		/// <summary>
		/// Value of hour zone offset
		/// </summary>
        public ImGearXMPInteger ZoneOffsetHour
        {
            get { return zoneOffsetHour; }
            set
            { 
                if (value != null)
                {                    
                    // The offset hour carries the sign of the whole offset, hence the range -23 to
                    // 23, while ZoneOffsetMinute stays within 0 to 59.
                    if (value.Value < -23 || value.Value > 23)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                zoneOffsetHour = value;
            }
        }
		/// <summary>
		/// Value of minute zone offset
		/// </summary>
        public ImGearXMPInteger ZoneOffsetMinute
        {
            get { return zoneOffsetMinute; }
            set
            {
                if (value != null)
                {
                    if (value.Value < 0 || value.Value > 59)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    }
                }
                zoneOffsetMinute = value;
            }
        }
        /// <summary>
        /// Returns date and time associated with the element
        /// </summary>
        /// <returns></returns>
        public DateTime GetDateTime()
        {
            // Missing parts become 0. Fraction and both offset parts are ignored, and the result
            // has Unspecified kind. Year, Month and Day must be present and form a real calendar
            // day, because DateTime's constructor rejects year 0, month 0 and day 0.
            Int32 y = this.Year != null ? this.Year.Value : 0;
            Int32 m = this.Month != null ? this.Month.Value : 0;
            Int32 d = this.Day != null ? this.Day.Value : 0;
            Int32 h = this.Hour != null ? this.Hour.Value : 0;
            Int32 min = this.Minute != null ? this.Minute.Value : 0;
            Int32 s = this.Second != null ? this.Second.Value : 0;
            return new DateTime(y, m, d, h, min, s);
        }

    }
    #endregion ImGearXMPDate
    #endregion Simple Types

    #region Schemas
    #region ImGearXMPColorant
    /// <summary>
    /// Describes Swatch Name type.
    /// </summary>
    public class ImGearXMPColorant : ImGearXMPStructure
    {
        /// <summary>
        /// Colorant schema namespace
        /// </summary>
        internal const String NamespaceUri = "http://ns.adobe.com/xap/1.0/g/";        
        /// <summary>
        /// Colorant schema prefix
        /// </summary>
        internal const String NamespacePrefix = "xapG";

        /// <summary>
        /// Every member is optional; null means the field is absent, and GetFields uses that to
        /// decide what to write.
        /// </summary>
        private ImGearXMPString swatchName;
        private ImGearXMPString mode;
        private ImGearXMPString type;
        private ImGearXMPReal cyan;
        private ImGearXMPReal magenta;
        private ImGearXMPReal yellow;
        private ImGearXMPReal black;
        private ImGearXMPInteger red;
        private ImGearXMPInteger green;
        private ImGearXMPInteger blue;
        private ImGearXMPReal lightness;
        private ImGearXMPInteger channelA;
        private ImGearXMPInteger channelB;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ImGearXMPColorant()
        {
        }
        /// <summary>
        /// Swatch name
        /// </summary>
        public ImGearXMPString SwatchName
        {
            get { return swatchName; }
            set { swatchName = value; }
        }
        /// <summary>
        /// Mode
        /// </summary>
        public ImGearXMPString Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        /// <summary>
        /// Type
        /// </summary>
        public ImGearXMPString Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Cyan value
        /// </summary>
        public ImGearXMPReal Cyan
        {
            get { return cyan; }
            set { cyan = value; }
        }
        /// <summary>
        /// Magenta value
        /// </summary>
        public ImGearXMPReal Magenta
        {
            get { return magenta; }
            set { magenta = value; }
        }
        /// <summary>
        /// Yellow value
        /// </summary>
        public ImGearXMPReal Yellow
        {
            get { return yellow; }
            set { yellow = value; }
        }     
        /// <summary>
        /// Black value
        /// </summary>
        public ImGearXMPReal Black
        {
            get { return black; }
            set { black = value; }
        }
        /// <summary>
        /// Red value
        /// </summary>
        public ImGearXMPInteger Red
        {
            get { return red; }
            set { red = value; }
        }
        /// <summary>
        /// Green value
        /// </summary>
        public ImGearXMPInteger Green
        {
            get { return green; }
            set { green = value; }
        }
        /// <summary>
        /// Blue value
        /// </summary>
        public ImGearXMPInteger Blue
        {
            get { return blue; }
            set { blue = value; }
        }
        /// <summary>
        /// L value
        /// </summary>
        public ImGearXMPReal Lightness
        {
            get { return lightness; }
            set { lightness = value; }
        }
        /// <summary>
        /// A value
        /// </summary>
        public ImGearXMPInteger ChannelA
        {
            get { return channelA; }
            set { channelA = value; }
        }
        /// <summary>
        /// B value
        /// </summary>
        public ImGearXMPInteger ChannelB
        {
            get { return channelB; }
            set { channelB = value; }
        }

        internal override void ParseValue(String value)
        {
        }

        internal ImGearXMPColorant(StructField[] fields) : base(fields) { }

        internal override void ParseFields(StructField[] fields)
        {
            // Names that match no case are skipped, and a name that occurs twice keeps the later
            // value.
            for (Int32 i = 0; i < fields.Length; i++)
            {
                String name = fields[i].Name;
                // The switch on the name's hash only narrows the candidates. Each case then
                // compares the full name with the ResourceStrings name, so a different name that
                // happens to share a hash is ignored.
                UInt32 hash = StringHasher.Fnv1aHash(name);
                switch (hash)
                {
                    case 2391071522:
                        if (name == ResourceStrings.XmpColorantSwatchName())
                        {
                            // FromString returns null for null text, so a field with no value
                            // leaves this member null.
                            swatchName = ImGearXMPString.FromString(fields[i].Value);
                        }
                        break;
                    case 3966689298:
                        if (name == ResourceStrings.XmpColorantMode())
                        {
                            mode = ImGearXMPString.FromString(fields[i].Value);
                        }
                        break;
                    case 1361572173:
                        if (name == ResourceStrings.XmpColorantType())
                        {
                            type = ImGearXMPString.FromString(fields[i].Value);
                        }
                        break;
                    case 1231115066:
                        if (name == ResourceStrings.XmpColorantCyan())
                        {
                            cyan = ImGearXMPReal.FromString(fields[i].Value);
                        }
                        break;
                    case 1676028392:
                        if (name == ResourceStrings.XmpColorantMagenta())
                        {
                            magenta = ImGearXMPReal.FromString(fields[i].Value);
                        }
                        break;
                    case 96429129:
                        if (name == ResourceStrings.XmpColorantYellow())
                        {
                            yellow = ImGearXMPReal.FromString(fields[i].Value);
                        }
                        break;
                    case 1452231588:
                        if (name == ResourceStrings.XmpColorantBlack())
                        {
                            black = ImGearXMPReal.FromString(fields[i].Value);
                        }
                        break;
                    case 1089765596:
                        if (name == ResourceStrings.XmpColorantRed())
                        {
                            // Integer channels use ImGearXMPInteger.FromString, so non-numeric
                            // text leaves the member null instead of throwing.
                            red = ImGearXMPInteger.FromString(fields[i].Value);
                        }
                        break;
                    case 18738364:
                        if (name == ResourceStrings.XmpColorantGreen())
                        {
                            green = ImGearXMPInteger.FromString(fields[i].Value);
                        }
                        break;
                    case 2197550541:
                        if (name == ResourceStrings.XmpColorantBlue())
                        {
                            blue = ImGearXMPInteger.FromString(fields[i].Value);
                        }
                        break;
                    case 3373006507:
                        if (name == ResourceStrings.XmpColorantLightness())
                        {
                            this.lightness = ImGearXMPReal.FromString(fields[i].Value);
                        }
                        break;
                    case 3289118412:
                        if (name == ResourceStrings.XmpColorantChannelA())
                        {
                            this.channelA = ImGearXMPInteger.FromString(fields[i].Value);
                        }
                        break;
                    case 3339451269:
                        if (name == ResourceStrings.XmpColorantChannelB())
                        {
                            this.channelB = ImGearXMPInteger.FromString(fields[i].Value);
                        }
                        break;

                }
            }
        }

        internal override StructField[] GetFields()
        {
            // Fields are emitted in a fixed order, whatever order they were read in, one entry for
            // each non-null member, pairing the field name with the text of its Value.
            List<StructField> nodes = new List<StructField>();
            if (this.swatchName != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantSwatchName(), this.swatchName.Value.ToString()));
            }
            if (this.mode != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantMode(), this.mode.Value.ToString()));
            }
            if (this.type != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantType(), this.type.Value.ToString()));
            }
            if (this.cyan != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantCyan(), this.cyan.Value.ToString()));
            }
            if (this.magenta != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantMagenta(), this.magenta.Value.ToString()));
            }
            if (this.yellow != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantYellow(), this.yellow.Value.ToString()));
            }
            if (this.black != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantBlack(), this.black.Value.ToString()));
            }
            if (this.red != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantRed(), this.red.Value.ToString()));
            }
            if (this.green != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantGreen(), this.green.Value.ToString()));
            }
            if (this.blue != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantBlue(), this.blue.Value.ToString()));
            }
            if (this.lightness != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantLightness(), this.lightness.Value.ToString()));
            }
            if (this.channelA != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantChannelA(), this.channelA.Value.ToString()));
            }
            if (this.channelB != null)
            {
                nodes.Add(new StructField(ResourceStrings.XmpColorantChannelB(), this.channelB.Value.ToString()));
            }

            // When no member is set the result is null, not an empty array.
            if (nodes.Count > 0)
            {
                return nodes.ToArray();
            }
            return null;
        }
    }
    #endregion ImGearXMPColorant

    #endregion Schemas
}
