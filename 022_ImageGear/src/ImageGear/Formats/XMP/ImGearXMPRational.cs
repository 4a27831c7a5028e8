using System;
using ImageGear.Core;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// This contains a rational.
    /// </summary>
    public class ImGearXMPRational : ImGearXMPValue
    {
        private ImGearRationalInt m_Rational;
        /// <summary>
        /// Constructs an XMP rational.
        /// </summary>
        public ImGearXMPRational()
        {
        }
        /// <summary>
        /// Constructs an XMP rational with the given value.
        /// </summary>
        /// <param name="value"></param>
        public ImGearXMPRational( ImGearRationalInt value )
        {
            m_Rational = value;
        }

        /// <summary>
        /// This property allows the value of the <see cref="ImGearXMPRational"/> to be
        /// retrieved.
        /// </summary>
        public ImGearRationalInt Value
        {
            get
            {
                return m_Rational;
            }
        }

        internal override void SetValue( string Value )
        {
            // Any exception from ImGearRationalInt.FromString propagates from here, unlike the
            // static FromString below, which turns a FormatException into null.
            m_Rational = ImGearRationalInt.FromString( Value );
        }

        /// <summary>
        /// This method returns a string representation of the value. 
        /// </summary>
        /// <returns>The string representation of the object.</returns>
        public override string ToString()
        {
            // Numerator is passed as the first format argument and Denominator as the second.
            return String.Format(global::A.MVC.B(1588), m_Rational.Numerator.ToString(), m_Rational.Denominator.ToString());

        }
        /// <summary>
        /// This method checks, that given string can be converted 
        /// to valid rational. Returns null if not.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static ImGearXMPRational FromString( string text )
        {
            // Null input gives null. Only FormatException is mapped to null, so other exceptions
            // still propagate.
            if ( text == null )
            {
                return null;
            }
            ImGearXMPRational Result = new ImGearXMPRational();

            try
            {
                Result.m_Rational = ImGearRationalInt.FromString( text );
            }
            catch ( FormatException )
            {
                Result = null;
            }
            return Result;
        }
    }
}
