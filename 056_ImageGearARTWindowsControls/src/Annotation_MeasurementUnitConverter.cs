/*
 * Maps short unit abbreviations to annotation measurement units, and turns an image resolution
 * plus a chosen unit into per-axis aspect fractions. MeasurementUnitConverter needs Unit and
 * Resolution set before Apply is called. The Resolution setter copies and normalizes the incoming
 * resolution into centimeters. Apply then combines it with the unit's own aspect numerator and
 * denominator. Results are read back through the four aspect properties.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;


namespace ImageGear.ART.Windows.Controls
{
    /// <summary>
    /// Identifies the unit of measurement.
    /// </summary>
    internal class MeasurementUnitCollection : Dictionary<string, ImGearARTMeasurementUnit>
    {
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each abbreviation can be listed only once;
        /// lookups are case-sensitive, so "M" would not match "m".
        /// </summary>
        public MeasurementUnitCollection()
        {
            this.Add("in", ImGearARTMeasurementUnit.Inch);
            this.Add("ft", ImGearARTMeasurementUnit.Foot);
            this.Add("yd", ImGearARTMeasurementUnit.Yard);
            this.Add("mi", ImGearARTMeasurementUnit.Mile);
            this.Add("\u00B5m", ImGearARTMeasurementUnit.Micrometer);
            this.Add("mm", ImGearARTMeasurementUnit.Millimeter);
            this.Add("cm", ImGearARTMeasurementUnit.Centimeter);
            this.Add("dm", ImGearARTMeasurementUnit.Decimeter);
            this.Add("m", ImGearARTMeasurementUnit.Meter);
            this.Add("dkm", ImGearARTMeasurementUnit.Dekameter);
            this.Add("km", ImGearARTMeasurementUnit.Kilometer);
        }
    }

    /// <summary>
    /// This class calculates aspect rate according to input resolution: it mixes mark 
    /// property value and image resolution.
    /// </summary>
    internal class MeasurementUnitConverter
    {
        /// <summary>
        /// Set only through the write-only properties below and read only by Apply, so Apply
        /// reflects whatever Unit and Resolution were last assigned.
        /// </summary>
        ImGearARTMeasurementUnit unit;
        ImGearResolution resolution;
        /// <summary>
        /// Filled only by Apply; they stay 0 until Apply has run at least once.
        /// </summary>
        int aspectNumeratorX;
        int aspectNumeratorY;
        int aspectDenominatorX;
        int aspectDenominatorY;

        /// <summary>
        /// Aspect numerator by X axis.
        /// </summary>
        public int AspectNumeratorX { get { return this.aspectNumeratorX; } }

        /// <summary>
        /// Aspect numerator by Y axis.
        /// </summary>
        public int AspectNumeratorY { get { return this.aspectNumeratorY; } }

        /// <summary>
        /// Aspect denominator by X axis.
        /// </summary>
        public int AspectDenominatorX { get { return this.aspectDenominatorX; } }

        /// <summary>
        /// Aspect denominator by Y axis.
        /// </summary>
        public int AspectDenominatorY { get { return this.aspectDenominatorY; } }

        /// <summary>
        /// Measurement unit.
        /// </summary>
        public ImGearARTMeasurementUnit Unit
        {
            set { this.unit = value; }
        }

        /// <summary>
        /// Image resolution.
        /// </summary>
        public IImGearResolution Resolution
        {
            // Copies each field of value into the converter's own resolution rather than keeping
            // value, then normalizes that copy.
            set
            {
                this.resolution.Units = value.Units;
                this.resolution.XNumerator = value.XNumerator;
                this.resolution.XDenominator = value.XDenominator;
                this.resolution.YNumerator = value.YNumerator;
                this.resolution.YDenominator = value.YDenominator;

                // A resolution with both numerators zero is treated as 300/1 per inch on both
                // axes.
                if (this.resolution.XNumerator == 0 && this.resolution.YNumerator == 0)
                {
                    this.resolution.XNumerator = 300;
                    this.resolution.YNumerator = 300;
                    this.resolution.XDenominator = this.resolution.YDenominator = 1;
                    this.resolution.Units = ImGearResolutionUnits.INCHES;
                }

                // A relative resolution keeps only the X:Y ratio, scaled so that Y becomes 300 per
                // inch; for X=2/1 and Y=1/1, XNumerator becomes 600000000 over 1000000 (600) and Y
                // becomes 300.
                if (this.resolution.Units == ImGearResolutionUnits.NOT_ABSOLUTE)
                {
                    this.resolution.XNumerator = (int)((300000000.0 * (this.resolution.XNumerator / (double)this.resolution.XDenominator) / (this.resolution.YNumerator / (double)this.resolution.YDenominator)));
                    this.resolution.XDenominator = 1000000;
                    this.resolution.YNumerator = 300000000;
                    this.resolution.YDenominator = 1000000;
                    this.resolution.Units = ImGearResolutionUnits.INCHES;
                }
                // Converts to centimeters so that Apply always combines the unit with a
                // per-centimeter resolution.
                this.resolution.ConvertUnits(ImGearResolutionUnits.CENTIMETERS);
            }
        }

        /// <summary>
        /// Calculates aspect numerator/denominator.
        /// </summary>
        public void Apply()
        {
            ImGearARTMeasurementUnit unit = this.unit;
            // Both axes share the unit's numerator; only the denominators differ between axes.
            this.aspectNumeratorX = this.aspectNumeratorY = unit.AspectNumerator;
            // The resolution is rounded to a whole number before multiplying; if X works out to
            // 118.11, the denominator is AspectDenominator * 118.
            this.aspectDenominatorX = unit.AspectDenominator * (int)System.Math.Round(this.resolution.XNumerator / (double)this.resolution.XDenominator);
            this.aspectDenominatorY = unit.AspectDenominator * (int)System.Math.Round(this.resolution.YNumerator / (double)this.resolution.YDenominator);
        }
    }
}
