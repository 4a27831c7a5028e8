using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.ART.NotateXpress.Xml;

namespace ImageGear.ART.NotateXpress.Internal
{
    /// <summary>
    /// Describes one measurement unit: UnitLength units correspond to ResolutionScale meters.
    /// </summary>
    class MeasurementSize        ///< Holds Measurement tool sizes, resolution and abbreviation data.
    {
        private string unitAbbreviation;       ///< MeasurementUnitAbbreviation.
        private string pluralAbbreviation;       ///< MeasurementPluralAbbreviation.
        private int unitLength;          ///< MeasurementUnitLength.
        private int resolutionScale;          ///< MeasurementUnitResScale.
        /// <summary> \~English
        /// \brief Intializes members.
        /// </summary>
        public MeasurementSize(string unitAbbreviation, string pluralAbbreviation, int unitLength, int resolutionScale)
        {
            this.pluralAbbreviation = pluralAbbreviation;
            this.unitAbbreviation = unitAbbreviation;
            this.unitLength = unitLength;
            this.resolutionScale = resolutionScale;
        }
        /// <summary> \~English
        /// \brief Returns measurement unit length.
        /// </summary>
        public int UnitLength { get { return unitLength; } }

        /// <summary> \~English
        /// \brief Returns resolution adjustment for the measurement unit.
        /// </summary>
        public int ResolutionScale { get { return resolutionScale; } }

        /// <summary> \~English
        /// \brief Returns measurement unit name in plural, i.e. meters. 
        /// </summary>
        public string PluralAbbreviation { get { return pluralAbbreviation; } }

        /// <summary> \~English
        /// \brief Returns measurement unit abbreviation, i.e. m.
        /// </summary>
        public string UnitAbbreviation { get { return unitAbbreviation; } }

        /// <summary> \~English
        /// \brief Creates a string description of the MeasurementSize object.
        /// \return A string containing information about this object. 
        /// </summary>
        public override string ToString()
        {
            return unitAbbreviation + ":{" + pluralAbbreviation + "}";
        }
    }

    /// <summary>
    /// Each entry gives the units per ResolutionScale meters. For example, inches use 78740 per
    /// 2000 m, which is 39.37 per meter, and millimeters use 1000 per 1 m. Pixels use 0 and 0, so
    /// they produce zero lengths and scales in MeasurementTranslator.
    /// </summary>
    class MeasurementSizes : Dictionary<Measurement, MeasurementSize>              ///< A collection measurement values and associated tool and abbreviation data.
    {
        /// <summary> \~English
        /// \brief Intializes members.
        /// </summary>
        public MeasurementSizes ()
        {
            Add(Measurement.Inches, new MeasurementSize("in.", "inches", 78740, 2000));
            Add(Measurement.Feet, new MeasurementSize("ft.", "feet", 6562, 2000));
            Add(Measurement.Yards, new MeasurementSize("yds.", "yards", 2187, 2000));
            // Miles need a larger scale to keep an integer length: 62 per 100000 m.
            Add(Measurement.Miles, new MeasurementSize("mi.", "miles", 62, 100000));
            Add(Measurement.Micrometers, new MeasurementSize("mcm", "micrometers", 1000000, 1));
            Add(Measurement.Millimeters, new MeasurementSize("mm", "millimeters", 1000, 1));
            Add(Measurement.Centimeters, new MeasurementSize("cm", "centimeters", 100, 1));
            Add(Measurement.Decimeters, new MeasurementSize("dm", "decimeters", 10, 1));
            Add(Measurement.Meters, new MeasurementSize("m", "meters", 1, 1));
            // Units larger than a meter hold the length at 1 and move the factor into the scale.
            // For example, 1 dekameter is 10 meters.
            Add(Measurement.Dekameters, new MeasurementSize("dam", "dekameters", 1, 10));
            Add(Measurement.Kilometers, new MeasurementSize("km", "kilometers", 1, 1000));
            Add(Measurement.Pixels, new MeasurementSize("px", "pixels", 0, 0));
            Add(Measurement.Points, new MeasurementSize("pts.", "points", 5669280, 2000));
            Add(Measurement.Twips, new MeasurementSize("tw", "twips", 113385600, 2000));
        }
    }
    /// <summary>
    /// Resolution must be set before Calculate. The resolution field is never constructed here, so
    /// its setter relies on ImGearResolution being a value type.
    /// </summary>
    class MeasurementTranslator            ///< Annotation data translator that utilizes conversion factors for Protractor and Ruler objects.
    {
        private MeasurementSize measurementSize;       ///< Measurement size object of the measurement type specified in the Ruler or Protractor object.
        private ImGearResolution resolution;    ///< Defines resolution for metric and pixel conversion.
        private int xUnitLength;      ///< Measurement unit length used along the x-axis.
        private int yUnitLength;      ///< Measurement unit length used along the y-axis.
        private long xPixelScale;      ///< Horizontal resolution multiplied by the measurement unit resolution adjustment.
        private long yPixelScale;      ///< Vertical resolution multiplied by the measurement unit resolution adjustment.
        /// <summary> \~English
        /// \brief Returns measurement unit length used along the x-axis.
        /// </summary>
        public int XUnitLength { get { return xUnitLength; } }
        /// <summary> \~English
        /// \brief Returns measurement unit length used along the y-axis.
        /// </summary>
        public int YUnitLength { get { return yUnitLength; } }
        /// <summary> \~English
        /// \brief Returns horizontal resolution multiplied by the measurement unit resolution adjustment.
        /// </summary>
        public long XPixelScale { get { return xPixelScale; } }
        /// <summary> \~English
        /// \brief Returns vertical resolution multiplied by the measurement unit resolution adjustment.
        /// </summary>
        public long YPixelScale { get { return yPixelScale; } }

        /// <summary> \~English
        /// \brief Initializes members.
        /// </summary>
        public MeasurementTranslator ()
        {
        }

        /// <summary> \~English
        /// \brief Defines object containing measurement length, abbreviation data and resolution adjustment. 
        /// </summary>
        public MeasurementSize MeasurementSize {
            set {
                measurementSize = value;
            }
        }
        
        /// <summary> \~English
        /// \brief Defines image resolution. 
        /// </summary>
        public IImGearResolution Resolution
        {
            set
            {
                resolution.Units = value.Units;
                resolution.XNumerator = value.XNumerator;
                resolution.XDenominator = value.XDenominator;
                resolution.YNumerator = value.YNumerator;
                resolution.YDenominator = value.YDenominator;
                // Only when both numerators are zero is a default of 300 by 300 per inch used. If
                // only X is zero, the values are kept as they are.
                if (resolution.XNumerator == 0)
                {
                    if (resolution.YNumerator == 0)
                    {
                        resolution.XNumerator = 300;
                        resolution.YNumerator = 300;
                        resolution.XDenominator = resolution.YDenominator = 1;
                        resolution.Units = ImGearResolutionUnits.INCHES;
                    }
                }
                // A relative-only resolution is turned into an absolute one: Y becomes 300 per
                // inch and X keeps the original aspect ratio. For example, X 2/1 and Y 1/1 give X
                // as 600000000/1000000, which is 600 per inch.
                if (resolution.Units == ImGearResolutionUnits.NO_ABS)
                {
                    resolution.XNumerator = (int)(3.0E8 * ((double)resolution.XNumerator / resolution.XDenominator) / ((double)resolution.YNumerator / resolution.YDenominator));
                    resolution.XDenominator = 1000000;
                    resolution.YNumerator = 300000000;
                    resolution.YDenominator = 1000000;
                    resolution.Units = ImGearResolutionUnits.INCHES;
                }
                // The resolution is stored per meter, matching the meter-based lengths in
                // MeasurementSizes.
                resolution.ConvertUnits(ImGearResolutionUnits.METERS);
            }
        }

        /// <summary> \~English
        /// \brief Calculates unit lengths and resolution scales from the measurement size and resolution.
        /// </summary>
        public void Calculate()
        {
            // Without a measurement size, the previous results stay as they are. For a fresh
            // object they stay zero.
            if (measurementSize != null)
            {
                xUnitLength = yUnitLength = measurementSize.UnitLength;
                // The per-meter resolution is rounded to a whole number before it is scaled. For
                // example, 300 dpi is about 11811.02 per meter, which rounds to 11811, and times
                // 2000 gives 23622000 for inches. The product is a long: miles scale by 100000, which
                // at 600 dpi (23622 per meter) is past the int range.
                xPixelScale = measurementSize.ResolutionScale * (long)System.Math.Round(resolution.XNumerator / (double)resolution.XDenominator);
                yPixelScale = measurementSize.ResolutionScale * (long)System.Math.Round(resolution.YNumerator / (double)resolution.YDenominator);
            }
        }
    };
}
