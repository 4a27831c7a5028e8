using System;

using ImageGear.Core;

namespace ImageGear.Formats.TIF
{
    /// <summary>
    /// Each property maps one TIF tag in the underlying metadata tree to a typed value. A null
    /// result from a getter is passed through unchanged, and a null passed to a setter goes
    /// straight to the tree setter.
    /// </summary>
    public class ImGearTIFFMetadata : ImGearFormatMetadata
    {

        /// <summary>
        /// Creates instance of <b>ImGearTIFMetadata</b> class from the <see cref="ImGearMetadataTree"/> instance.
        /// </summary>
        /// <param name="tree">
        /// A <see cref="ImGearMetadataTree"/> instance that contains TIF metadata.
        /// </param>
        internal ImGearTIFFMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Creates an instance of <b>ImGearTIFMetadata</b> class with default metadata.
        /// </summary>
        public ImGearTIFFMetadata()
            : base(new ImGearMetadataTree(ImGearMetadataFormats.TIF, Convert.ToInt32(ImGearTIFTagIDs.IFD)))
        {
        }

        #region Helpers

        /// <summary>
        /// Returns true for an empty string. That case cannot occur in this class, because every
        /// caller passes a two- or four-character substring.
        /// </summary>
        private static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Converts a <b>ImGearMetadataTIFTagIDs.DateTime</b> or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value into a <b>DateTime</b> structure.
        /// </summary>
        /// <param name="s">
        /// String value that contains a <b>ImGearMetadataTIFTagIDs.DateTime</b> or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </param>
        /// <param name="dt">
        /// A <b>Datetime</b> structure that will contain the result.
        /// </param>
        /// <returns>
        /// true if the conversion was succeeded, false otherwise.
        /// </returns>
        private static bool DateTimeTIF2DateAndTime(string s, out DateTime dt)
        {
            dt = new DateTime();

            if (s == null)
                return false;

            // The pattern is 19 characters and sets the minimum length; every fixed index read
            // below (up to s[18]) depends on this check. Longer input is accepted and anything
            // past position 19, such as a trailing terminator, is ignored.
            if (s.Length < "YYYY:MM:DD HH:MM:SS".Length)
                return false;

            // Fields are read from fixed offsets: year 0-3, month 5-6, day 8-9, hour 11-12, minute
            // 14-15, second 17-18. Each separator is checked before its next field is read. For
            // example, "2004:07:15 09:05:30" gives 2004-07-15 09:05:30.
            string str = s.Substring(0, 4);
            // The digit check comes first so that int.Parse never sees a sign or space and never
            // throws here. Char.IsDigit also accepts Unicode decimal digits from other scripts,
            // and int.Parse may reject those.
            if (!IsDigitsOnly(str))
                return false;
            int year = int.Parse(str);

            if (s[4] != ':')
                return false;

            str = s.Substring(5, 2);
            if (!IsDigitsOnly(str))
                return false;
            int month = int.Parse(str); 

            if (s[7] != ':')
                return false;

            str = s.Substring(8, 2);
            if (!IsDigitsOnly(str))
                return false;
            int day = int.Parse(str);  

            if (s[10] != ' ')
                return false;

            str = s.Substring(11, 2);
            if (!IsDigitsOnly(str))
                return false;
            int hour = int.Parse(str);  

            if (s[13] != ':')
                return false;

            str = s.Substring(14, 2);
            if (!IsDigitsOnly(str))
                return false;
            int minute = int.Parse(str); 

            if (s[16] != ':')
                return false;

            str = s.Substring(17, 2);
            if (!IsDigitsOnly(str))
                return false;
            int second = int.Parse(str);

            // Just may throw "ArgumentOutOfRangeException"
            try
            {
                // The digit checks only prove that each field is numeric, not that it is in range.
                // Values such as month 13, day 31 in a 30-day month or hour 24 reach this
                // constructor, which rejects them with ArgumentOutOfRangeException; those cases
                // become a false result rather than an exception.
                dt = new DateTime(year, month, day, hour, minute, second);
            }
            catch (ArgumentOutOfRangeException)
            {
                // On failure, dt keeps the default value assigned at the top, so callers must test
                // the return value before reading dt.
                return false;
            }
            return true;

        }

        /// <summary>
        /// Converts a <b>DateTime</b> structure into
        /// a <b>ImGearMetadataTIFTagIDs.DateTime</b> or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </summary>
        /// <param name="dt">
        /// A <see cref="DateTime"/> structure to convert.
        /// </param>
        /// <returns>
        /// A <b>String</b> instance containing a <b>ImGearMetadataTIFTagIDs.DateTime</b>
        /// or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </returns>
        static string DateAndTime2DateTimeTIF(DateTime dt)
        {
            // Zero-padding keeps the fixed-width layout that the parser expects, so the output
            // parses back to the same value to the second. Fractions of a second are dropped. For
            // example, 2004-07-15 09:05:30.750 becomes "2004:07:15 09:05:30".
            return string.Format("{0:D4}:{1:D2}:{2:D2} {3:D2}:{4:D2}:{5:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Converts a <b>ImGearMetadataTIFTagIDs.DateTime</b> or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value
        /// into a <b>System.Nullable</b> instance of a <see cref="DateTime"/> structure.
        /// </summary>
        /// <param name="s">
        /// String instance containing a <b>ImGearMetadataTIFTagIDs.DateTime</b>
        /// or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </param>
        /// <returns>
        /// A <b>System.Nullable</b> instance of a <see cref="DateTime"/> structure.
        /// </returns>
        internal static DateTime? StringToDateTime(string s)
        {
            // A null tag value maps to null without reaching the parser. A malformed or
            // out-of-range string also maps to null, so callers cannot tell a missing value from a
            // bad one.
            if (s == null)
                return null;

            DateTime dt;
            if (!DateTimeTIF2DateAndTime(s, out dt))
                return null;
            else
                return dt;
        }

        /// <summary>
        /// Converts a <b>System.Nullable</b> instance of a <see cref="DateTime"/> structure
        /// that contains a <b>ImGearMetadataTIFTagIDs.DateTime</b>
        /// or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value
        /// into a <b>String</b> instance.
        /// </summary>
        /// <param name="dt">
        /// A <b>System.Nullable</b> instance of a <see cref="DateTime"/> structure
        /// that contains a <b>ImGearMetadataTIFTagIDs.DateTime</b> or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </param>
        /// <returns>
        /// A <b>String</b> instance containing a <b>ImGearMetadataTIFTagIDs.DateTime</b>
        /// or <b>ImGearMetadataTIFFTagIDs.DateTime</b> value.
        /// </returns>
        internal static string DateTimeToString(DateTime? dt)
        {
            // Null maps to null. The tree setters below use null for the value, so a round trip
            // keeps the field absent instead of writing a placeholder date.
            if (dt != null)
                return DateAndTime2DateTimeTIF((DateTime)dt);


            return null;
        }

        #endregion

        /// <summary>
        /// Gets or sets a subfile type mask.
        /// </summary>
        public ImGearTIFFNewSubFileTypeMasks? NewSubfileType
        {
            // Enum-typed properties are stored as their raw integer width: uint for this mask,
            // ushort for the others. The getter casts whatever number is stored, including values
            // that match no named member of the enum.
            get { return (ImGearTIFFNewSubFileTypeMasks?)Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.NewSubfileType); }
            // The explicit null test keeps null as null. Only a non-null enum is converted to its
            // underlying number before it is stored.
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.NewSubfileType, value == null ? null : (uint?)value); }
        }

        /// <summary>
        /// Gets or sets a subfile type (deprecated tag).
        /// </summary>
        public ImGearTIFFSubFileType? SubFileType
        {
            get { return (ImGearTIFFSubFileType?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.SubFileType); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SubFileType, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets an image width.
        /// </summary>
        public uint? ImageWidth
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.ImageWidth); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ImageWidth, value); }
        }

        /// <summary>
        /// Gets or sets an image length.
        /// </summary>
        public uint? ImageLength
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.ImageLength); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ImageLength, value); }
        }

        /// <summary>
        /// Gets or sets the number of bits per sample.
        /// </summary>
        public ushort[] BitsPerSample
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.BitsPerSample); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.BitsPerSample, value); }
        }


        /// <summary>
        /// Gets or sets a compression type.
        /// </summary>
        public ImGearTIFFCompression? Compression
        {
            get { return (ImGearTIFFCompression?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.Compression); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Compression, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets a photometric interpretation type.
        /// </summary>
        public ImGearTIFFPhotoInterpretation? PhotometricInterpretation
        {
            get { return (ImGearTIFFPhotoInterpretation?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.PhotometricInterpretation); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PhotometricInterpretation, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets an uphalftone threshold/dithering or halftone hints (deprecated tag)
        /// </summary>
        public ushort? Threshholding
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.Threshholding); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Threshholding, value); }
        }

        /// <summary>
        /// Gets or sets the width of dither matrix (deprecated tag).
        /// </summary>
        public ushort? CellWidth
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.CellWidth); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.CellWidth, value); }
        }

        /// <summary>
        /// Gets or sets the length of dither matrix (deprecated tag).
        /// </summary>
        public ushort? CellLength
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.CellLength); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.CellLength, value); }
        }

        /// <summary>
        /// Gets or sets the logical order of bits within a byte.
        /// </summary>
        public ImGearTIFFFillOrder? FillOrder
        {
            get { return (ImGearTIFFFillOrder?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.FillOrder); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.FillOrder, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets a document name
        /// </summary>
        public string DocumentName
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.DocumentName); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.DocumentName, value); }
        }


        /// <summary>
        /// Gets or sets a string with the title of the image.
        /// </summary>
        public string ImageDescription
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.ImageDescription); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ImageDescription, value); }
        }


        /// <summary>
        /// Gets or sets a scanner manufacture.
        /// </summary>
        public string Make
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.Make); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Make, value); }
        }

        /// <summary>
        /// Gets or sets a scanner model name/number.
        /// </summary>
        public string Model
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.Model); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Model, value); }
        }

        /// <summary>
        /// Gets or sets a byte offset for each strip.
        /// </summary>
        public uint[] StripOffsets
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.StripOffsets); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.StripOffsets, value); }
        }

        /// <summary>
        /// Gets or sets the orientation of the image.
        /// </summary>
        public ImGearTIFFOrientation? Orientation
        {
            get { return (ImGearTIFFOrientation?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.Orientation); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Orientation, value == null ? null : (ushort?)value); }
        }


        /// <summary>
        /// Gets or sets the number of components per pixel.
        /// </summary>
        public ushort? SamplesPerPixel
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.SamplesPerPixel); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SamplesPerPixel, value); }
        }

        /// <summary>
        /// Gets or sets the number of rows per strip.
        /// </summary>
        public uint? RowsPerStrip
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.RowsPerStrip); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.RowsPerStrip, value); }
        }

        /// <summary>
        /// Gets or sets the number of bytes in each strip of compressed data.
        /// </summary>
        public uint[] StripByteCounts
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.StripByteCounts); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.StripByteCounts, value); }
        }

        /// <summary>
        /// Gets or sets the minimum component value used.
        /// </summary>
        public ushort[] MinSampleValue
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.MinSampleValue); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.MinSampleValue, value); }
        }

        /// <summary>
        /// Gets or sets the maximum component value used.
        /// </summary>
        public ushort[] MaxSampleValue
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.MaxSampleValue); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.MaxSampleValue, value); }
        }

        /// <summary>
        /// Gets or sets the number of pixels per ResolutionUnit in the ImageWidth direction.
        /// </summary>
        public ImGearRationalUInt? XResolution
        {
            get { return Tree.GetRationalUIntItemValue((Enum)ImGearTIFTagIDs.XResolution); }
            set { Tree.SetRationalUIntItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.XResolution, value); }
        }

        /// <summary>
        /// Gets or sets the number of pixels per ResolutionUnit in the ImageLength direction.
        /// </summary>
        public ImGearRationalUInt? YResolution
        {
            get { return Tree.GetRationalUIntItemValue((Enum)ImGearTIFTagIDs.YResolution); }
            set { Tree.SetRationalUIntItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YResolution, value); }
        }

        /// <summary>
        ///  Gets or sets the storage organization of the components.
        /// </summary>
        public ImGearTIFFPlanarConfig? PlanarConfig
        {
            get { return (ImGearTIFFPlanarConfig?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.PlanarConfig); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PlanarConfig, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets a page name (deprecated tag).
        /// </summary>
        public string PageName
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.PageName); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PageName, value); }
        }


        /// <summary>
        /// Gets or sets the x page offset of the image.
        /// </summary>
        public ImGearRationalUInt? XPosition
        {
            get { return Tree.GetRationalUIntItemValue((Enum)ImGearTIFTagIDs.XPosition); }
            set { Tree.SetRationalUIntItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.XPosition, value); }
        }

        /// <summary>
        /// Gets or sets the y page offset of the image.
        /// </summary>
        public ImGearRationalUInt? YPosition
        {
            get { return Tree.GetRationalUIntItemValue((Enum)ImGearTIFTagIDs.YPosition); }
            set { Tree.SetRationalUIntItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YPosition, value); }
        }

        /// <summary>
        /// Gets or sets the TIF image file offset into the Free block.
        /// </summary>
        public uint[] FreeOffsets
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.FreeOffsets); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.FreeOffsets, value); }
        }

        /// <summary>
        /// Gets or sets the aggregate number of bytes required for the Free block.
        /// </summary>
        public uint[] FreeByteCounts
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.FreeByteCounts); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.FreeByteCounts, value); }
        }

        /// <summary>
        /// Gets or sets the precision used to encode the values of gray response curve.
        /// </summary>
        public ushort? GrayResponseUnit
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.GrayResponseUnit); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.GrayResponseUnit, value); }
        }


        /// <summary>
        /// Gets or sets the response curve of each gray level of the images (deprecated tag).
        /// </summary>
        public ushort[] GrayResponseCurve
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.GrayResponseCurve); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.GrayResponseCurve, value); }
        }

        /// <summary>
        /// Gets or sets the 32-bit flags to indicate the options for group 3 facsimile encoding.
        /// </summary>
        public uint? T4Options
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.T4Options); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.T4Options, value); }
        }

        /// <summary>
        /// Gets or sets the 32-bit flags to indicate the options for group 4 facsimile encoding.
        /// </summary>
        public uint? T6Options
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.T6Options); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.T6Options, value); }
        }

        /// <summary>
        /// Gets or sets the unit of measurement (dots per inch(1 inch=2.5 cm)) for the next two tags
        /// (XResolution and YResolution) when a file is created.
        /// </summary>
        public ImGearTIFFResolutionUnit? ResolutionUnit
        {
            get { return (ImGearTIFFResolutionUnit?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.ResolutionUnit); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ResolutionUnit, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets the page number and the total pages in the document.
        /// </summary>
        public ushort[] PageNumber
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.PageNumber); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PageNumber, value); }
        }

        /// <summary>
        /// Gets or sets the transfer function for the image.
        /// </summary>
        public ushort[] TransferFunction
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.TransferFunction); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TransferFunction, value); }
        }

        /// <summary>
        /// Gets or sets the name and version of the software or firmware
        /// of the scanner used to create the image.
        /// </summary>
        public string Software
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.Software); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Software, value); }
        }

        /// <summary>
        /// Gets or sets the date and time of image creation.
        /// </summary>
        public string DateTime
        {
            // This property exposes the raw tag text and does no format check. StringToDateTime
            // and DateTimeToString convert between this text and DateTime values.
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.DateTime); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.DateTime, value); }
        }

        /// <summary>
        /// Gets or sets a name of the person who created the image.
        /// </summary>
        public string Artist
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.Artist); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Artist, value); }
        }

        /// <summary>
        /// Gets or sets computer/operation system use to create the image.
        /// </summary>
        public string HostComputer
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.HostComputer); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.HostComputer, value); }
        }

        /// <summary>
        /// Gets or sets a prediction type that was applied to the image data before compression.
        /// </summary>
        public ImGearTIFFPredictorType? PredictorType
        {
            get { return (ImGearTIFFPredictorType?)Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.PredictorType); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PredictorType, value == null ? null : (ushort?)value); }
        }

        /// <summary>
        /// Gets or sets the x and y chromaticity coordinates of the white point of the image.
        /// </summary>
        public ImGearRationalUInt[] WhitePoint
        {
            get { return Tree.GetRationalUIntArrayItemValue((Enum)ImGearTIFTagIDs.WhitePoint); }
            set { Tree.SetRationalUIntArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.WhitePoint, value); }
        }

        /// <summary>
        /// Gets or sets the x and y chromaticity coordinates of the three primaries of the image.
        /// </summary>
        public ImGearRationalUInt[] PrimaryChromaticities
        {
            get { return Tree.GetRationalUIntArrayItemValue((Enum)ImGearTIFTagIDs.PrimaryChromaticities); }
            set { Tree.SetRationalUIntArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PrimaryChromaticities, value); }
        }

        /// <summary>
        /// Gets or sets the color map for the image.
        /// </summary>
        public ushort[] ColorMap
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.ColorMap); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ColorMap, value); }
        }

        /// <summary>
        /// Gets or sets a halftone hints.
        /// </summary>
        public ushort[] HalftoneHints
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.HalftoneHints); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.HalftoneHints, value); }
        }

        /// <summary>
        /// Gets or sets the tile width in pixels.
        /// </summary>
        public uint? TileWidth
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.TileWidth); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TileWidth, value); }
        }

        /// <summary>
        /// Gets or sets the tile length (height) in pixels.
        /// </summary>
        public uint? TileLength
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.TileLength); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TileLength, value); }
        }

        /// <summary>
        /// Gets or sets the offset to each tile.
        /// </summary>
        public uint[] TileOffsets
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.TileOffsets); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TileOffsets, value); }
        }

        /// <summary>
        /// Gets or sets the number of bytes in each tile.
        /// </summary>
        public uint[] TileByteCounts
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.TileByteCounts); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TileByteCounts, value); }
        }

        /// <summary>
        /// Gets or sets the ink set.
        /// </summary>
        public ushort? InkSet
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.InkSet); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.InkSet, value); }
        }

        /// <summary>
        /// Gets or sets the list of names of inks.
        /// </summary>
        public string[] InkNames
        {
            // Ink names are stored as one text value with '\0' between the names. The setter joins
            // the array and the getter splits it back, so a name that itself contains '\0' will
            // not survive a round trip.
            get { return ImGearFormatMetadata.StringToStringArray(Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.InkNames), '\0'); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.InkNames, ImGearFormatMetadata.StringArrayToString(value, '\0')); }
        }

        /// <summary>
        /// Gets or sets the number of inks.
        /// </summary>
        public ushort? NumberOfInks
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.NumberOfInks); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.NumberOfInks, value); }
        }

        /// <summary>
        /// Gets or sets the expected out of range for a 2 value (0 - background) image.
        /// </summary>
        public ushort[] DotRange
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.DotRange); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.DotRange, value); }
        }

        /// <summary>
        /// Gets or sets a target printer description.
        /// </summary>
        public string TargetPrinter
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.TargetPrinter); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TargetPrinter, value); }
        }

        /// <summary>
        /// Gets or sets the extra samples (alpha channel information).
        /// </summary>
        public byte[] ExtraSamples
        {
            get { return Tree.GetByteArrayItemValue((Enum)ImGearTIFTagIDs.ExtraSamples); }
            set { Tree.SetByteArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ExtraSamples, value); }
        }

        /// <summary>
        /// Gets or sets the format sample (determines how to interpret the data for each sample).
        /// </summary>
        public ushort[] SampleFormat
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.SampleFormat); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SampleFormat, value); }
        }

        /// <summary>
        /// Gets or sets the minimum sample value in TransferRange tag range.
        /// </summary>
        public uint[] SMinSampleValue
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.SMinSampleValue); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SMinSampleValue, value); }
        }

        /// <summary>
        /// Gets or sets the maximum sample value in TransferRange tag range.
        /// </summary>
        public uint[] SMaxSampleValue
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.SMaxSampleValue); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SMaxSampleValue, value); }
        }

        /// <summary>
        /// Gets or sets the expands the range of the TransferFunction.
        /// </summary>
        public ushort[] TransferRange
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.TransferRange); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TransferRange, value); }
        }
        /// <summary>
        /// This field indicates the image compression process when ImGearTIFTagIDs.Compression
        /// == ImGearTIFCompressionTypes.JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public ushort? JPEGProc
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.JPEGProc); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGProc, value); }
        }

        /// <summary>
        /// Gets or sets the offset from the beginning of the TIFF file to the beginning of a JPEG data stream.
        /// </summary>
        public uint? JPEGInterchangeFormat
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.JPEGInterchangeFormat); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGInterchangeFormat, value); }
        }

        /// <summary>
        /// Gets or sets the number of bytes in the JPEG data stream.
        /// </summary>
        public uint? JPEGInterchangeFormatLength
        {
            get { return Tree.GetUintItemValue((Enum)ImGearTIFTagIDs.JPEGInterchangeFormatLength); }
            set { Tree.SetUintItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGInterchangeFormatLength, value); }
        }

        /// <summary>
        /// Gets or sets the JPEG restart interval length.
        /// SHOULD NOT BE USED.
        /// </summary>
        public ushort? JPEGRestartInterval
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.JPEGRestartInterval); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGRestartInterval, value); }
        }

        /// <summary>
        /// Gets or sets the predictor type for each pixel component type when */Compression == 34* JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public ushort? JPEGLosslessPredictors
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.JPEGLosslessPredictors); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGLosslessPredictors, value); }
        }

        /// <summary>
        /// Gets or sets the point transform used for each pixel component
        /// when */Compression == 34* JPEG, allows for lossless JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public ushort? JPEGPointTransforms
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.JPEGPointTransforms); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGPointTransforms, value); }
        }

        /// <summary>
        /// Gets or sets the quantization tables used for each pixel component type,
        /// when */Compression == 34* JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public uint[] JPEGQTables
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.JPEGQTables); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGQTables, value); }
        }

        /// <summary>
        /// Gets or sets the DC Huffman tables used for each pixel component type,
        /// when */Compression == 34* JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public uint[] JPEGDCTables
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.JPEGDCTables); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGDCTables, value); }
        }

        /// <summary>
        /// Gets or sets the AC Huffman tables used for each pixel component type,
        /// when */Compression == 34* JPEG.
        /// SHOULD NOT BE USED.
        /// </summary>
        public uint[] JPEGACTables
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.JPEGACTables); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEGACTables, value); }
        }

        /// <summary>
        /// Gets or sets the transformation of RGB image data points, the coefficients define the weight in the sum.
        /// </summary>
        public ImGearRationalUInt[] YCbCrCoefficients
        {
            get { return Tree.GetRationalUIntArrayItemValue((Enum)ImGearTIFTagIDs.YCbCrCoefficients); }
            set { Tree.SetRationalUIntArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCbCrCoefficients, value); }
        }

        /// <summary>
        /// Gets or sets the pixel ratio of the chrominance components (YCbCr).
        /// </summary>
        public ushort[] YCbCrSubSampling
        {
            get { return Tree.GetUshortArrayItemValue((Enum)ImGearTIFTagIDs.YCbCrSubSampling); }
            set { Tree.SetUshortArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCbCrSubSampling, value); }
        }

        /// <summary>
        /// Gets or sets the positioning of sub sampled chrominance components (YCbCr).
        /// </summary>
        public ushort? YCbCrPositioning
        {
            get { return Tree.GetUshortItemValue((Enum)ImGearTIFTagIDs.YCbCrPositioning); }
            set { Tree.SetUshortItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCbCrPositioning, value); }
        }

        /// <summary>
        /// Gets or sets the reference black and white values.
        /// </summary>
        public uint[] ReferenceBlackWhite
        {
            get { return Tree.GetUintArrayItemValue((Enum)ImGearTIFTagIDs.ReferenceBlackWhite); }
            set { Tree.SetUintArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ReferenceBlackWhite, value); }
        }

        /// <summary>
        /// Gets or sets the IPTC tag (Copyright holder).
        /// </summary>
        public string Copyright
        {
            get { return Tree.GetTextItemValue((Enum)ImGearTIFTagIDs.Copyright); }
            set { Tree.SetTextItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Copyright, value); }
        }

        /// <summary>
        /// Gets or sets the color profile use to create and interpret the contents of the image.
        /// </summary>
        public byte[] InterColorProfile
        {
            get { return Tree.GetByteArrayItemValue((Enum)ImGearTIFTagIDs.InterColorProfile); }
            set { Tree.SetByteArrayItemValue(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.InterColorProfile, value); }
        }
    }

}
