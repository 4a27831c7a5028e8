using System;
using System.Collections;
using System.Collections.Generic;
using IDictionary = System.Collections.IDictionary;

namespace ImageGear.ART
{
    /// <summary>
    /// Value type that pairs a unit name and abbreviation with an aspect ratio given as numerator
    /// over denominator. Two units are equal only when all four fields match.
    /// </summary>
    public struct ImGearARTMeasurementUnit
    {
        private readonly string _name;
        private readonly string _abbreviation;
        private readonly int _aspectNumerator;
        private readonly int _aspectDenominator;

        public ImGearARTMeasurementUnit(string name, string abbreviation,
          int aspectNumerator, int aspectDenominator)
        {
            _abbreviation = abbreviation;
            _name = name;
            _aspectNumerator = aspectNumerator;
            _aspectDenominator = aspectDenominator;
        }

        #region Measurement units

        /// <summary>
        /// The order of these members must match the order of m_allMeasurementUnits, because each
        /// static property uses the enum value as an index into that array. Adding a unit means
        /// adding it at the same position in both.
        /// </summary>
        private enum ImGearARTMeasurementUnitList
        {
            Pixel,
            Foot,
            Inch,
            Yard,
            Mile,
            Micrometer,
            Millimeter,
            Centimeter,
            Decimeter,
            Meter,
            Dekameter,
            Kilometer,
            Twip
        }

        /// <summary>
        /// The ratios read as numerator divided by denominator. For example, Inch is 78740 / 2000 =
        /// 39.37 and Meter is 1 / 1 = 1. Pixel uses 0 / 0, so its ratio is only ever matched
        /// exactly in Find.
        /// </summary>
        private static readonly ImGearARTMeasurementUnit[] m_allMeasurementUnits =
        {
            new ImGearARTMeasurementUnit("Pixel", "px", 0, 0),
            new ImGearARTMeasurementUnit("Foot", "ft", 6562, 2000),
            new ImGearARTMeasurementUnit("Inch", "in", 78740, 2000),
            new ImGearARTMeasurementUnit("Yard", "yd", 2187, 2000),
            new ImGearARTMeasurementUnit("Mile", "mi", 62, 100000),
            new ImGearARTMeasurementUnit("Micrometer", "um", 1000000, 1),
            new ImGearARTMeasurementUnit("Millimeter", "mm", 1000, 1),
            new ImGearARTMeasurementUnit("Centimeter", "cm", 100, 1),
            new ImGearARTMeasurementUnit("Decimeter", "dm", 10, 1),
            new ImGearARTMeasurementUnit("Meter", "m", 1, 1),
            new ImGearARTMeasurementUnit("Dekameter", "dam", 1, 10),
            new ImGearARTMeasurementUnit("Kilometer", "km", 1, 1000),
            new ImGearARTMeasurementUnit("Twip", "twip", 566928, 10)
        };

        /// <summary>
        /// Represents a pixel unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Pixel
        {
            get
            {
                return (ImGearARTMeasurementUnit)m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Pixel];
            }
        }

        /// <summary>
        /// Represents a foot unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Foot
        {
            get
            {
                return (ImGearARTMeasurementUnit)m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Foot];
            }
        }

        /// <summary>
        /// Represents an inch unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Inch
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Inch];
            }
        }

        /// <summary>
        /// Represents a yard unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Yard
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Yard];
            }
        }

        /// <summary>
        /// Represents a mile unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Mile
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Mile];
            }
        }
        /// <summary>
        /// Represents a micrometer unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Micrometer
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Micrometer];
            }
        }
        /// <summary>
        /// Represents a millimeter unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Millimeter
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Millimeter];
            }
        }
        /// <summary>
        /// Represents a centimeter unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Centimeter
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Centimeter];
            }
        }
        /// <summary>
        /// Represents a decimeter unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Decimeter
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Decimeter];
            }
        }
        /// <summary>
        /// Represents a meter unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Meter
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Meter];
            }
        }
        /// <summary>
        /// Represents a dekameter unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Dekameter
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Dekameter];
            }
        }
        /// <summary>
        /// Represents a kilometer unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Kilometer
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Kilometer];
            }
        }
        /// <summary>
        /// Represents a twip unit.
        /// </summary>
        public static ImGearARTMeasurementUnit Twip
        {
            get
            {
                return m_allMeasurementUnits[(int)ImGearARTMeasurementUnitList.Twip];
            }
        }
        #endregion

        /// <summary>
        /// Gets the numerator of the custom measurement unit's page aspect ratio.
        /// </summary>
        public int AspectNumerator
        {
            get { return _aspectNumerator; }
        }

        /// <summary>
        /// Gets the denominator of the custom measurement unit's page aspect ratio.
        /// </summary>
        public int AspectDenominator
        {
            get { return _aspectDenominator; }
        }

        /// <summary>
        /// Gets the abbreviation of this custom measurement unit.
        /// </summary>
        public string Abbreviation
        {
            get { return _abbreviation; }
        }

        /// <summary>
        /// Gets the name of this meaurement unit.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Compares two measurement units for equality.
        /// </summary>
        /// <param name="a">Measurement unit to compare to another one.</param>
        /// <param name="b">Measurement unit to compare to another one.</param>
        /// <returns>
        /// <b>True</b>, if units are the same; otherwise <b>False</b>.
        /// </returns>
        public static bool operator ==(ImGearARTMeasurementUnit a, ImGearARTMeasurementUnit b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (ReferenceEquals(a, null))
            {
                return false;
            }

            if (ReferenceEquals(b, null))
            {
                return false;
            }
            // Equality needs the name, abbreviation, numerator and denominator all to match. So a
            // unit built with the same ratio as Meter but a different name is not equal to Meter.
            return (a._name == b._name &&
              a._abbreviation == b.Abbreviation &&
              a._aspectNumerator == b._aspectNumerator &&
              a._aspectDenominator == b._aspectDenominator);
        }

        /// <summary>
        /// Compares two measurement units for non-equality.
        /// </summary>
        /// <param name="a">Measurement unit to compare to another one.</param>
        /// <param name="b">Measurement unit to compare to another one.</param>
        /// <returns>
        /// <b>True</b>, if units are not the same; otherwise <b>False</b>.
        /// </returns>
        public static bool operator !=(ImGearARTMeasurementUnit a, ImGearARTMeasurementUnit b)
        {
            // Defined through == so the two operators cannot disagree.
            return !(a == b);
        }

        /// <summary>
        /// Finds a measurement unit that has a specified aspect ratio.
        /// </summary>
        /// <param name="aspectNumerator">
        /// Numerator aspect ratio of the measurement unit to find.
        /// </param>
        /// <param name="aspectDenominator">
        /// Denominator aspect ratio of the meaurement unit to find.
        /// </param>
        /// <returns>
        /// Measurement unit if such exists; otherwise creates a new one.
        /// </returns>
        public static ImGearARTMeasurementUnit Find(int aspectNumerator, int aspectDenominator)
        {
            // The ratio is rounded to 12 decimal places so that fractions of the same value
            // compare equal, e.g. 2/2 and 1/1 both give 1.0. A zero denominator does not throw: it
            // yields NaN for 0/0 or an infinity otherwise.
            double realAspectRatio = Math.Round((double)aspectNumerator / aspectDenominator, 12);

            // The table is scanned in order, so when two entries share a ratio, the first one
            // wins.
            foreach (ImGearARTMeasurementUnit unit in m_allMeasurementUnits)
            {
                // An exact match is checked first. This is the only way to return Pixel, because
                // its 0/0 ratio is NaN, and NaN never equals itself.
                if (unit.AspectNumerator == aspectNumerator &&
                    unit.AspectDenominator == aspectDenominator)
                {
                    return unit;
                }

                double aspectRatio = Math.Round((double)unit.AspectNumerator / unit.AspectDenominator, 12);
                // A ratio-only match returns the built-in unit with its own numerator and
                // denominator, not the values passed in. For example, Find(2000, 2000) returns
                // Meter with 1/1.
                if (realAspectRatio == aspectRatio)
                {
                    return unit;
                }
            }

            // With no match, a new unit named "Custom" is returned with an empty abbreviation;
            // nothing is added to the table.
            return new ImGearARTMeasurementUnit("Custom", string.Empty, aspectNumerator, aspectDenominator);
        }

        /// <summary>
        /// Calculates the hash code for this measurement unit.
        /// </summary>
        /// <returns>Integer hash code value for this measurement unit.</returns>
        public override int GetHashCode()
        {
            // Units that are equal always get equal hashes, but different units can collide.
            // Decimeter (10*1) and Dekameter (1*10) both hash to 10. Large factors wrap around
            // under unchecked integer arithmetic.
            return _aspectNumerator * _aspectDenominator;
        }

        /// <summary>
        /// Returns the name of the measurement unit.
        /// </summary>
        /// <returns>Name of the measurement unit.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Comares this measurement unit to another object.
        /// </summary>
        /// <returns><b>True</b> when <paramref name="other"/> is equal to this measurement unit.</returns>
        public override bool Equals(object other)
        {
            // A boxed unit of this struct type is required; any other type, including null, gives
            // false.
            if (!(other is ImGearARTMeasurementUnit))
                return false;

            ImGearARTMeasurementUnit m = (ImGearARTMeasurementUnit)other;

            return _name == m._name &&
              _abbreviation == m.Abbreviation &&
              _aspectNumerator == m._aspectNumerator &&
              _aspectDenominator == m._aspectDenominator;
        }
    }
}
