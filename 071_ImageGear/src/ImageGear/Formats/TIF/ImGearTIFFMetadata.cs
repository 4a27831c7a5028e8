using System;
using System.Collections.Generic;
using System.Globalization;
using ImageGear.Core;

namespace ImageGear.Formats.TIF
{
    /// <summary>
    /// ImGearTIFFMetadata class allows to get/set image metadata stored in metadata section of the TIFF file
    /// </summary>
    public class ImGearTIFFMetadata : ImGearFormatMetadata
    {
        #region private helper methods

        /// <summary>
        /// Checks any char in the string is not digit
        /// </summary>
        /// <param name="s">string that should be checked</param>
        /// <returns>true if there is not digit char in the string</returns>
        private static bool IsDigitsOnly(string s)
        {
            // Returns true for an empty string, so callers must take their substrings from a
            // string already known to be long enough. Here they always do, so each checked piece
            // is 2 or 4 characters.
            foreach (char c in s)
                if (!Char.IsDigit(c))
                    return false;
            return true;
        }

        /// <summary>
        /// Attempts to parse string with data and time stored in TIFF metadata
        /// </summary>
        /// <param name="dataTimeString">string with date and time in format YYYY:MM:DD hh:mm:ss</param>
        /// <param name="resultDateTime">out parameter that contain parsed data and time if function succeeds</param>
        /// <returns>true if function succeeds and false otherwise</returns>
        /// <remarks>String containing date and time that is stored in TIFF metadata have a strict format.
        /// It can not be parsed using DateTime.TryParse method. We have to do it manually.
        /// </remarks>
        private static bool TryParseDateTime(string dataTimeString, out System.DateTime resultDateTime)
        {
            // The out value has to be set on every path. A failed parse leaves DateTime.MinValue
            // (default(DateTime)), so callers must test the return value rather than the date.
            resultDateTime = new System.DateTime();
            if (dataTimeString == null)
                return false;

            // 19 is the length of "YYYY:MM:DD hh:mm:ss". This check makes every fixed index and
            // Substring below stay in range. Longer strings are accepted and anything after
            // position 18, such as a trailing NUL from the 20-byte tag, is ignored.
            if (dataTimeString.Length < 19)
                return false;

            // The fields sit at fixed positions: year 0-3, month 5-6, day 8-9, hour 11-12, minute
            // 14-15, second 17-18. For "2004:07:15 13:05:09" this gives 2004, 7, 15, 13, 5, 9.
            string yearStr = dataTimeString.Substring(0, 4);
            if (!IsDigitsOnly(yearStr))
                return false;
            // The digit check comes before the parse so that malformed text returns false instead
            // of throwing a FormatException. Four digits at most cannot overflow an Int32.
            int year = Int32.Parse(yearStr);

            // Each separator is checked at its exact index, so "2004-07-15 13:05:09" or a 'T'
            // between the date and the time is rejected.
            if (dataTimeString[4] != ':')
                return false;

            string monthStr = dataTimeString.Substring(5, 2);
            if (!IsDigitsOnly(monthStr))
                return false;
            // Month and the fields below are only known to be two digits (00-99) here. Range
            // checks are left to the DateTime constructor below.
            int month = Int32.Parse(monthStr);

            if (dataTimeString[7] != ':')
                return false;

            string dayStr = dataTimeString.Substring(8, 2);
            if (!IsDigitsOnly(dayStr))
                return false;
            int day = Int32.Parse(dayStr);

            if (dataTimeString[10] != ' ')
                return false;

            string hoursStr = dataTimeString.Substring(11, 2);
            if (!IsDigitsOnly(hoursStr))
                return false;
            int hours = Int32.Parse(hoursStr);

            if (dataTimeString[13] != ':')
                return false;

            string minutesStr = dataTimeString.Substring(14, 2);
            if (!IsDigitsOnly(minutesStr))
                return false;
            int minutes = Int32.Parse(minutesStr);

            if (dataTimeString[16] != ':')
                return false;

            string secondsStr = dataTimeString.Substring(17, 2);
            if (!IsDigitsOnly(secondsStr))
                return false;
            int seconds = Int32.Parse(secondsStr);
            // The DateTime constructor does the calendar validation. Month 00 or 13, day 31 in a
            // 30-day month, February 29 outside a leap year, hour 24 and year 0000 all throw
            // ArgumentOutOfRangeException, which is turned into false.
            try
            {
                // The result has DateTimeKind.Unspecified, because the text carries no time zone.
                resultDateTime = new System.DateTime(year, month, day, hours, minutes, seconds);
                return true;
            } catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Formats System.DateTime object as string with date and time in ImageGear format (YYYY:MM:DD hh:mm:ss)
        /// </summary>
        /// <param name="value">System.DateTime object that should be formatted</param>
        /// <returns>String with date and time in ImageGear format</returns>
        private static string DateTimeToString(System.DateTime value)
        {
            // InvariantCulture keeps the digits and separators fixed whatever the thread culture
            // is. The result is always 19 characters for years 1-9999. For example, 2004-07-15
            // 13:05:09.750 gives "2004:07:15 13:05:09"; the fractional seconds are dropped, so a
            // round trip through ParseDateTime loses them.
            return String.Format(CultureInfo.InvariantCulture,
                                "{0:0000}:{1:00}:{2:00} {3:00}:{4:00}:{5:00}"
                                , value.Year
                                , value.Month
                                , value.Day
                                , value.Hour
                                , value.Minute
                                , value.Second);
        }

        #endregion private helper methods

        #region internal helper methods

        /// <summary>
        /// Attempts to parse string with data and time stored in TIFF metadata
        /// </summary>
        /// <param name="dataTimeString">string with date and time in format YYYY:MM:DD hh:mm:ss</param>
        /// <returns>Parsed date and time or null if the string is invalid</returns>
        internal static System.DateTime? ParseDateTime(string dataTimeString)
        {
            // Null becomes null here rather than false, so a missing tag and an unparsable tag
            // both come back as null and cannot be told apart by the caller.
            if (dataTimeString == null)
                return null;
            System.DateTime result;
            // Any format or range failure gives null rather than an exception.
            if (! TryParseDateTime(dataTimeString, out result))
                return null;
            return result;
        } // ParseDateTime()

        /// <summary>
        /// Formats System.DateTime object as string with date and time in ImageGear format (YYYY:MM:DD hh:mm:ss)
        /// </summary>
        /// <param name="value">System.DateTime object that should be formatted</param>            
        /// <returns>String with date and time in ImageGear format</returns>
        internal static string FormatNullableDateTime(System.DateTime? value)
        {
            // Null maps to null, which lets a caller pass the result straight to the string
            // setters.
            if (! value.HasValue)
                return null;
            return DateTimeToString(value.Value);
        } // FormatNullableDateTime()

        #endregion

        #region internal constructor

        /// <summary>
        /// Wraps an existing metadata tree, such as one read from a file, instead of creating an
        /// empty one.
        /// </summary>
        internal ImGearTIFFMetadata(ImGearMetadataTree value) : base(value) { }

        #endregion internal constructor

        /// <summary>
        /// Creates ImGearTIFFMetadata instance
        /// </summary>
        public ImGearTIFFMetadata() : base
            (
                new ImGearMetadataTree
                    (
                        ImGearMetadataFormats.TIF
                        , Convert.ToInt32(ImGearTIFTagIDs.FORMAT)
                    )
            )
        { } // ImGearTIFFMetadata



        // Fields and properties:

        #region General Tags (The baseline)

        /// <summary>
        /// SubFileType mask allows image-processing applications to understand something
        /// about how the image data in an IFD is to be used. Each bit is independent and
        /// more than one can be set at the same time. The bits are defined as follows:
        /// 
        /// Bit 0: If set, this image is a reduced-resolution version of some other
        /// full-resolution image found in this file.
        /// Bit 1: If set, this image is a page of a multi-page image.
        /// Bit 2: If set, the image defines a transparency mask for another image in this TIFF file.
        /// </summary>
        public ImGearTIFFNewSubFileTypeMasks? NewSubfileType
        {
            get
            {
                // NEW_SUBFILE_TYPE is read as a 32-bit value, while SUBFILE_TYPE below is read as
                // 16-bit. The width must match how each tag is stored in the tree.
                var _value = GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.NEW_SUBFILE_TYPE);
                if (!_value.HasValue)
                    return null;
                // The cast does not check that the bits are defined flags. Unknown bits are kept
                // in the returned mask value.
                return (ImGearTIFFNewSubFileTypeMasks)_value.GetValueOrDefault();
            }
            set
            {
                // A null value is passed through as a null uint?. Otherwise the flags are cast to
                // their numeric form with no validation.
                GetRootTree().SetUInt32(
                ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.NEW_SUBFILE_TYPE,
                value != null ? (uint?)((uint)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The general kind of data in this subfile 
        /// </summary>
        public ImGearTIFFSubFileType? SubFileType
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.SUBFILE_TYPE);
                if (!_value.HasValue)
                    return null;
                // Any stored number is cast, including numbers with no named enum member. Callers
                // should not assume the value is a defined member.
                return (ImGearTIFFSubFileType)_value.GetValueOrDefault();
            }
            set
            {
                // Enum values are narrowed to ushort. This assumes the enum's values fit in 16
                // bits, because the cast drops any higher bits.
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SUBFILE_TYPE,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// Image width
        /// </summary>
        public uint? ImageWidth
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.IMAGE_WIDTH);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.IMAGE_WIDTH, 
                    value);
            }
        }

        /// <summary>
        /// Image length (height)
        /// </summary>
        public uint? ImageLength
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.IMAGE_HEIGHT);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.IMAGE_HEIGHT, 
                    value);
            }
        }

        /// <summary>
        /// Number of bits per component
        /// </summary>
        public ushort[] BitsPerSample
        {
            get
            {
                // The array holds one entry per sample, so its length is expected to follow
                // SamplesPerPixel. This property does not enforce that.
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.BITS_PER_SAMPLE);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.BITS_PER_SAMPLE,
                    value);
            }
        }

        /// <summary>
        /// Compression scheme used on the image data
        /// </summary>
        public ImGearTIFFCompression? Compression
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.COMPRESSION);
                if (!_value.HasValue)
                    return null;
                // An unrecognised compression code is returned as an enum value with no name
                // rather than being rejected.
                return (ImGearTIFFCompression)_value.GetValueOrDefault();

            }
            set
            {
                // The same null-to-null mapping as the other enum setters. A non-null value is
                // stored as its 16-bit numeric code.
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.COMPRESSION,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The color space of the image data 
        /// </summary>
        public ImGearTIFFPhotoInterpretation? PhotometricInterpretation
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.PHOTO_INTERP);
                if (!_value.HasValue)
                    return null;
                // As with the other enum tags, the raw 16-bit code is cast without being checked
                // against the defined members.
                return (ImGearTIFFPhotoInterpretation)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PHOTO_INTERP,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The thresholding technique used to convert gray to black and white
        /// </summary>
        public ushort? Threshholding
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.THRESHOLDING);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.THRESHOLDING,
                    value);
            }
        }

        /// <summary>
        /// The width of the dithering or halftoning matrix
        /// </summary>
        public ushort? CellWidth
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.CELL_WIDTH);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.CELL_WIDTH,
                    value);
            }
        }

        /// <summary>
        /// The length of the dithering or halftoning matrix
        /// </summary>
        public ushort? CellLength
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.CELL_HEIGHT);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.CELL_HEIGHT,
                    value);
            }
        }

        /// <summary>
        /// The logical order of bits within a byte
        /// </summary>
        public ImGearTIFFFillOrder? FillOrder
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.FILL_ORDER);
                if (!_value.HasValue)
                    return null;
                return (ImGearTIFFFillOrder)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.FILL_ORDER,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The name of the document from which this image was created 
        /// </summary>
        public string DocumentName
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.DOC_NAME);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.DOC_NAME,
                    value);
            }
        }

        /// <summary>
        /// Describes the contents of the image 
        /// </summary>
        public string ImageDescription
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.DESCRIPTION);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.DESCRIPTION,
                    value);
            }
        }

        /// <summary>
        /// The manufacturer of the scanner used to create this image 
        /// </summary>
        public string Make
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.MAKE);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.MAKE, 
                    value);
            }
        }

        /// <summary>
        /// The model and revision of the scanner used to create this image 
        /// </summary>
        public string Model
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.MODEL);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.MODEL, 
                    value);
            }
        }

        /// <summary>
        /// Offset from the start of the file to the data for each strip of image data 
        /// </summary>
        public uint[] StripOffsets
        {
            get
            {
                // Each entry pairs by index with StripByteCounts. The two arrays are set
                // independently here, so keeping their lengths equal is up to the caller.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.STRIP_OFFSETS);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.STRIP_OFFSETS, 
                    value);
            }
        }

        /// <summary>
        /// The orientation of the image with respect to the rows and columns 
        /// </summary>
        public ImGearTIFFOrientation? Orientation
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.ORIENTATION);
                if (!_value.HasValue)
                    return null;
                return (ImGearTIFFOrientation)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.ORIENTATION,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The number of components per pixel
        /// </summary>
        public ushort? SamplesPerPixel
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.SAMPLES_PER_PIXEL);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SAMPLES_PER_PIXEL,
                    value);
            }
        }

        /// <summary>
        /// The number of rows (scan lines) in each strip 
        /// </summary>
        public uint? RowsPerStrip
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.ROWS_PER_STRIP);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.ROWS_PER_STRIP,
                    value);
            }
        }

        /// <summary>
        /// The number of bytes in each strip 
        /// </summary>
        public uint[] StripByteCounts
        {
            get
            {
                // Index i gives the byte count for the strip at StripOffsets[i].
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.STRIP_BYTE_COUNT);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.STRIP_BYTE_COUNT,
                    value);
            }
        }

        /// <summary>
        /// The minimum component value used 
        /// </summary>
        public ushort[] MinSampleValue
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.MIN_SAMPLE_VAL);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.MIN_SAMPLE_VAL, 
                    value);
            }
        }

        /// <summary>
        /// The maximum component value used 
        /// </summary>
        public ushort[] MaxSampleValue
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.MAX_SAMPLE_VAL);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.MAX_SAMPLE_VAL, 
                    value);
            }
        }

        /// <summary>
        /// The number of pixels per ResolutionUnit in the ImageWidth direction 
        /// </summary>
        public ImGearRationalUInt? XResolution
        {
            get
            {
                // This is returned as a rational (numerator and denominator), not as a reduced
                // number. It is interpreted in the units given by ResolutionUnit.
                return GetRootTree().GetRationalUInt((ImGearTIFTagIDs)ImGearTIFTagIDs.X_RES);
            }
            set
            {
                GetRootTree().SetRationalUInt(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.X_RES, 
                    value);
            }
        }

        /// <summary>
        /// The number of pixels per ResolutionUnit in the ImageLength direction 
        /// </summary>
        public ImGearRationalUInt? YResolution
        {
            get
            {
                return GetRootTree().GetRationalUInt((ImGearTIFTagIDs)ImGearTIFTagIDs.Y_RES);
            }
            set
            {
                GetRootTree().SetRationalUInt(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.Y_RES, 
                    value);
            }
        }

        /// <summary>
        /// How the components of each pixel are stored 
        /// </summary>
        public ImGearTIFFPlanarConfig? PlanarConfig
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.PLANAR_CONFIG);
                if (!_value.HasValue)
                    return null;
                return (ImGearTIFFPlanarConfig)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PLANAR_CONFIG,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The name of the page form which this file was scanned. ASCII string terminated by a NULL byte
        /// </summary>
        public string PageName
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.PAGE_NAME);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PAGE_NAME,
                    value);
            }
        }

        /// <summary>
        /// The X offset in ResolutionUnits of the left side of the image, with respect to the left side of the page 
        /// </summary>
        public ImGearRationalUInt? XPosition
        {
            get
            {
                return GetRootTree().GetRationalUInt((ImGearTIFTagIDs)ImGearTIFTagIDs.X_POS);
            }
            set
            {
                GetRootTree().SetRationalUInt(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.X_POS, 
                    value);
            }
        }

        /// <summary>
        /// The Y offset of the top of the image with respect to the top of the page 
        /// </summary>
        public ImGearRationalUInt? YPosition
        {
            get
            {
                return GetRootTree().GetRationalUInt((ImGearTIFTagIDs)ImGearTIFTagIDs.Y_POS);
            }
            set
            {
                GetRootTree().SetRationalUInt(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.Y_POS, 
                    value);
            }
        }

        /// <summary>
        /// Byte offsets of the unused strings of bytes in the file
        /// </summary>
        public uint[] FreeOffsets
        {
            get
            {
                // Pairs by index with FreeByteCounts. Nothing here checks that the two arrays have
                // the same length.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.FREE_OFFSETS);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.FREE_OFFSETS,
                    value);
            }
        }

        /// <summary>
        /// Byte counts of the unused strings of bytes in the file
        /// </summary>
        public uint[] FreeByteCounts
        {
            get
            {
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.FREE_BYTE_COUNTS);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.FREE_BYTE_COUNTS,
                    value);
            }
        }

        /// <summary>
        /// The precision of the information contained in the GrayResponseCurve 
        /// </summary>
        public ushort? GrayResponseUnit
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.GRAY_RESPONSE_UNIT);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.GRAY_RESPONSE_UNIT,
                    value);
            }
        }

        /// <summary>
        /// Values along the component axis
        /// </summary>
        public ushort[] GrayResponseCurve
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.GRAY_RESPONSE_CURVE);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.GRAY_RESPONSE_CURVE,
                    value);
            }
        }

        /// <summary>
        /// Options for Group 3 Fax compression
        /// </summary>
        public uint? T4Options
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.T4_OPTIONS);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.T4_OPTIONS, 
                    value);
            }
        }

        /// <summary>
        /// Options for Group 4 Fax compression
        /// </summary>
        public uint? T6Options
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.T6_OPTIONS);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.T6_OPTIONS,
                    value);
            }
        }

        /// <summary>
        /// The unit of measurement for XResolution and YResolution
        /// </summary>
        public ImGearTIFFResolutionUnit? ResolutionUnit
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.RES_UNIT);
                if (!_value.HasValue)
                    return null;
                return (ImGearTIFFResolutionUnit)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.RES_UNIT,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The page numbers of the page from which this image was scanned 
        /// </summary>
        public ushort[] PageNumber
        {
            get
            {
                // Read as a raw ushort array. No element count is enforced on either get or set.
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.PAGE_NUMBER);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PAGE_NUMBER,
                    value);
            }
        }

        #endregion General Tags (The baseline)

        #region General Tags (Portable Document Format)

        /// <summary>
        /// A transfer function for the image described in tabular style. Normally this information will appear in a PostScript image dictionary
        /// </summary>
        public ushort[] TransferFunction
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.TRANSFER_FUNC);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TRANSFER_FUNC,
                    value);
            }
        }

        /// <summary>
        /// The name and version number of the software package(s) used to create the image 
        /// </summary>
        public string Software
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.SOFTWARE);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SOFTWARE, 
                    value);
            }
        }

        /// <summary>
        /// Date and time of image creation in the following format: “YYYY:MM:DD HH:MM:SS”
        /// </summary>
        /// <remarks>Always length = 20 bytes, including NULL.</remarks>
        public string DateTime
        {
            get
            {
                // This is the raw stored text with no format check. Use ParseDateTime to get a
                // date value, and ParseDateTime returns null if the text does not follow the fixed
                // layout.
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.DATE_TIME);
            }
            set
            {
                // The value is stored as given. To write a well-formed value, build it with
                // FormatNullableDateTime instead of a culture-dependent ToString.
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.DATE_TIME,
                    value);
            }
        }

        /// <summary>
        /// The name of the person who created the image. It is possible that
        /// this information will not be available if the source of the image is a scanner or fax machine
        /// </summary>
        public string Artist
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.ARTIST);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.ARTIST,
                    value);
            }
        }

        /// <summary>
        /// The computer and/or operating system in use at the time of image
        /// creation
        /// </summary>
        public string HostComputer
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.HOST_COMPUTER);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.HOST_COMPUTER, 
                    value);
            }
        }

        /// <summary>
        /// Differencing predictor type used by LZW or Deflate compressors
        /// </summary>
        public ImGearTIFFPredictorType? PredictorType
        {
            get
            {
                var _value = GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.PREDICTOR);
                if (!_value.HasValue)
                    return null;
                return (ImGearTIFFPredictorType)_value.GetValueOrDefault();
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PREDICTOR,
                    value != null ? (ushort?)((ushort)value.GetValueOrDefault()) : null);
            }
        }

        /// <summary>
        /// The chromaticity of the white point of the image 
        /// </summary>
        public ImGearRationalUInt[] WhitePoint
        {
            get
            {
                // The rational pairs are exposed as an array of ImGearRationalUInt. The number of
                // entries is not checked here.
                return GetRootTree().GetRationalUIntArray((ImGearTIFTagIDs)ImGearTIFTagIDs.WHITE_POINT);
            }
            set
            {
                GetRootTree().SetRationalUIntArray(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.WHITE_POINT,
                    value);
            }
        }

        /// <summary>
        /// The chromaticities of red, green, blue, and white channels in the image 
        /// </summary>
        public ImGearRationalUInt[] PrimaryChromaticities
        {
            get
            {
                return GetRootTree().GetRationalUIntArray((ImGearTIFTagIDs)ImGearTIFTagIDs.PRIMARY_CHROMA);
            }
            set
            {
                GetRootTree().SetRationalUIntArray(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.PRIMARY_CHROMA, 
                    value);
            }
        }

        /// <summary>
        /// Arrays representing a continuous shift in color 
        /// </summary>
        public ushort[] ColorMap
        {
            get
            {
                // The colour map is a flat ushort array. Nothing here checks its length against
                // BitsPerSample.
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.COLOR_MAP);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.COLOR_MAP,
                    value);
            }
        }

        /// <summary>
        /// Pairs of ink percentages that emulate gray 
        /// </summary>
        public ushort[] HalftoneHints
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.HALFTONE_HINTS);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.HALFTONE_HINTS,
                    value);
            }
        }

        /// <summary>
        /// The tile width in pixels 
        /// </summary>
        public uint? TileWidth
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_WIDTH);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_WIDTH,
                    value);
            }
        }

        /// <summary>
        /// The tile length in pixels 
        /// </summary>
        public uint? TileLength
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_HEIGHT);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_HEIGHT,
                    value);
            }
        }

        /// <summary>
        /// The offset of each tile's data within the file 
        /// </summary>
        public uint[] TileOffsets
        {
            get
            {
                // Pairs by index with TileByteCounts, in the same way strip offsets pair with
                // strip byte counts. Their lengths are not tied together here.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_OFFSETS);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_OFFSETS, 
                    value);
            }
        }

        /// <summary>
        /// The byte count for each tile 
        /// </summary>
        public uint[] TileByteCounts
        {
            get
            {
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_BYTE_COUNT);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TILE_BYTE_COUNT,
                    value);
            }
        }

        /// <summary>
        /// Indicates for separated images whether the data are CMYK or not 
        /// </summary>
        public ushort? InkSet
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.INK_SET);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.INK_SET, 
                    value);
            }
        }

        /// <summary>
        /// Array of NULL-terminated strings naming each of the inks 
        /// </summary>
        public string[] InkNames
        {
            get
            {
                // All ink names live in one string tag, separated by NUL characters. They are
                // split back into an array here.
                string s = GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.INK_NAMES);
                // How empty segments and a null string are handled is decided by
                // StringToStringArray, not by this property.
                return ImGearFormatMetadata.StringToStringArray(s, '\0');
            }
            set
            {
                // The setter joins the names with '\0' so they round-trip through the getter. A
                // name that itself contains '\0' would split into two names on the next read.
                string s = ImGearFormatMetadata.StringArrayToString(value, '\0');
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.INK_NAMES, s);
            }
        }
        
        /// <summary>
        /// The number of inks 
        /// </summary>
        public ushort? NumberOfInks
        {
            get
            {
                // Stored independently of InkNames, so the count and the number of names can
                // disagree unless the caller keeps them in step.
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.NUMBER_OF_INKS);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.NUMBER_OF_INKS, 
                    value);
            }
        }

        /// <summary>
        /// The component values that correspond to 0% and 100% dot area 
        /// </summary>
        public ushort[] DotRange
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.DOT_RANGE);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.DOT_RANGE,
                    value);
            }
        }

        /// <summary>
        /// A description of the printing environment for which this separation is intended 
        /// </summary>
        public string TargetPrinter
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.TARGET_PRINTER);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TARGET_PRINTER,
                    value);
            }
        }

        /// <summary>
        /// Describes the meaning of the extra components of each pixel 
        /// </summary>
        public byte[] ExtraSamples
        {
            get
            {
                // Stored as a byte array rather than a ushort array. Each entry must fit in 0-255
                // when set through this property.
                return GetRootTree().GetUInt8Array((ImGearTIFTagIDs)ImGearTIFTagIDs.EXTRA_SAMPLES);
            }
            set
            {
                GetRootTree().SetUInt8Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.EXTRA_SAMPLES,
                    value);
            }
        }

        /// <summary>
        /// Specifies how to interpret each data sample in a pixel 
        /// </summary>
        public ushort[] SampleFormat
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.SAMPLE_FORMAT);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SAMPLE_FORMAT, 
                    value);
            }
        }

        /// <summary>
        /// Specifies minimum sample value 
        /// </summary>
        public uint[] SMinSampleValue
        {
            get
            {
                // This tag and SMaxSampleValue are exposed as uint arrays, unlike MinSampleValue
                // and MaxSampleValue, which use ushort arrays.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.SMIN_SAMPLE_VAL);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SMIN_SAMPLE_VAL,
                    value);
            }
        }

        /// <summary>
        /// Specifies maximum sample value 
        /// </summary>
        public uint[] SMaxSampleValue
        {
            get
            {
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.SMAX_SAMPLE_VAL);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.SMAX_SAMPLE_VAL, 
                    value);
            }
        }

        /// <summary>
        /// Expands range of transfer functions to 0 to 2 to the power of BitsPerSample minus 1
        /// </summary>
        public ushort[] TransferRange
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.TRANSFER_RANGE);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.TRANSFER_RANGE, 
                    value);
            }
        }

        #endregion General Tags (Portable Document Format)

        #region General Tags (Extensions) and General Tags (Class R)

        /// <summary>
        /// The process used to compress the image data 
        /// </summary>
        public ushort? JPEGProc
        {
            get
            {
                // Read as a plain ushort rather than an enum, so the caller must interpret the
                // numeric process code.
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_PROC);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_PROC, 
                    value);
            }
        }

        /// <summary>
        /// The offset to the start of the image data 
        /// </summary>
        public uint? JPEGInterchangeFormat
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_INTERCHANGE);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_INTERCHANGE,
                    value);
            }
        }

        /// <summary>
        /// The number of bytes of image data 
        /// </summary>
        public uint? JPEGInterchangeFormatLength
        {
            get
            {
                return GetRootTree().GetUInt32((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN);
            }
            set
            {
                GetRootTree().SetUInt32(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN,
                    value);
            }
        }

        /// <summary>
        /// The MCU count between each restart marker 
        /// </summary>
        public ushort? JPEGRestartInterval
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_RESTART_INTERVAL);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_RESTART_INTERVAL,
                    value);
            }
        }

        /// <summary>
        /// The predictors for each component 
        /// </summary>
        public ushort? JPEGLosslessPredictors
        {
            get
            {
                // This is exposed as a single ushort, not as a per-component array.
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_LOSSLESS_PREDICTOR);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_LOSSLESS_PREDICTOR,
                    value);
            }
        }

        /// <summary>
        /// The point transform value for each component 
        /// </summary>
        public ushort? JPEGPointTransforms
        {
            get
            {
                // Also a single ushort rather than one value per component.
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_POINT_TRANSFORMS);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_POINT_TRANSFORMS,
                    value);
            }
        }

        /// <summary>
        /// The offset to the quantization step table for each component in the JPEG frame 
        /// </summary>
        /// <remarks>Table length 64 bytes</remarks>
        public uint[] JPEGQTables
        {
            get
            {
                // Each entry is a file offset to a table, not the table data itself.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_Q_TABLES);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_Q_TABLES,
                    value);
            }
        }

        /// <summary>
        /// The offset to the table definition for each component class 0 Huffman
        /// table in the JPEG frame.
        /// </summary>
        public uint[] JPEGDCTables
        {
            get
            {
                // Offsets, one per component, in the same manner as JPEGQTables.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_DC_TABLES);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_DC_TABLES,
                    value);
            }
        }

        /// <summary>
        /// The offset to the table definition for each class 1 Huffman table in the JPEG frame 
        /// </summary>
        public uint[] JPEGACTables
        {
            get
            {
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_AC_TABLES);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.JPEG_AC_TABLES,
                    value);
            }
        }

        /// <summary>
        /// Matrix coefficients for RGB to YCbCr conversion 
        /// </summary>
        public ImGearRationalUInt[] YCbCrCoefficients
        {
            get
            {
                return GetRootTree().GetRationalUIntArray((ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_COEFFICIENTS);
            }
            set
            {
                GetRootTree().SetRationalUIntArray(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_COEFFICIENTS, 
                    value);
            }
        }

        /// <summary>
        /// Sampling ratios of chrominance components in the image 
        /// </summary>
        public ushort[] YCbCrSubSampling
        {
            get
            {
                return GetRootTree().GetUInt16Array((ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_SUBSAMPLING);
            }
            set
            {
                GetRootTree().SetUInt16Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_SUBSAMPLING,
                    value);
            }
        }

        /// <summary>
        /// The position of chrominance components relative to the luminance component 
        /// </summary>
        public ushort? YCbCrPositioning
        {
            get
            {
                return GetRootTree().GetUInt16((ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_POS);
            }
            set
            {
                GetRootTree().SetUInt16(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.YCBCR_POS, 
                    value);
            }
        }

        /// <summary>
        /// The reference values for pairs of component levels permitted in headroom/footroom systems 
        /// </summary>
        public uint[] ReferenceBlackWhite
        {
            get
            {
                // Exposed as plain uint values rather than rationals, unlike YCbCrCoefficients.
                return GetRootTree().GetUInt32Array((ImGearTIFTagIDs)ImGearTIFTagIDs.REFERENCE_BLACK_WHITE);
            }
            set
            {
                GetRootTree().SetUInt32Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.REFERENCE_BLACK_WHITE, 
                    value);
            }
        }

        /// <summary>
        /// Copyright notice string
        /// </summary>
        public string Copyright
        {
            get
            {
                return GetRootTree().GetString((ImGearTIFTagIDs)ImGearTIFTagIDs.COPYRIGHT);
            }
            set
            {
                GetRootTree().SetString(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.COPYRIGHT, 
                    value);
            }
        }

        /// <summary>
        /// ICC profile data. Data format is defined by the ICC (International Color Consortium) 
        /// </summary>
        public byte[] InterColorProfile
        {
            get
            {
                // The profile bytes are passed through without interpretation or validation.
                return GetRootTree().GetUInt8Array((ImGearTIFTagIDs)ImGearTIFTagIDs.ICC_PROFILE);
            }
            set
            {
                GetRootTree().SetUInt8Array(
                    ImGearMetadataFormats.TIF, (ImGearTIFTagIDs)ImGearTIFTagIDs.ICC_PROFILE,
                    value);
            }
        }
        #endregion General Tags (Extensions) and General Tags (Class R)
    } // ImGearTIFFMetadata
}
