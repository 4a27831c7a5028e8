using System;

namespace ImageGear.Formats.EXIF
{
    //EXIF GPS structures and functions

    public class ImGearEXIFGPSMetadata : ImGearFormatMetadata
    {
        #region Internal constructor(s)

        //internal constructor
        internal ImGearEXIFGPSMetadata(ImageGear.Core.ImGearMetadataTree tree)
            : base(tree)
        {
        }

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Generic constructor for creating crossplatform GPS metadata
        /// </summary>
        public ImGearEXIFGPSMetadata()
            : base(new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.EXIF_GPSIFD, Convert.ToInt32(ImGearMetadataFormats.EXIF_GPSIFD)))
        {
        }

        #endregion

        #region Internal parsing methods

        /// <summary>
        /// Treats null and the empty string alike as absent, so every Parse* method returns null
        /// before it indexes character 0; without this check, indexing an empty string would throw
        /// IndexOutOfRangeException.
        /// </summary>
        private bool CheckForValidString(string value) { 
          if (value == null) return false;
          if (value.Length < 1) return false;
          return true;
        }

        /// <summary>
        /// Only the first character decides the result, after upper-casing, so "N", "n" and "North"
        /// all yield North. Any other first character, such as "X", falls out of the switch and
        /// returns null. The enum is returned boxed as object so that null can signal an unknown
        /// value; ParseLatitudeRefI unboxes it.
        /// </summary>
        private object ParseLatitudeReference(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case 'N':
              return ImGearEXIFGPSLatitudeReference.North;
            case 'S':
              return ImGearEXIFGPSLatitudeReference.South;
          }
          return null;
        }

        /// <summary>
        /// Follows the same first-character rule as ParseLatitudeReference: 'E' or 'e' gives East,
        /// 'W' or 'w' gives West, and anything else gives null.
        /// </summary>
        private object ParseLongitudeReference(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case 'E':
              return ImGearEXIFGPSLongitudeReference.East;
            case 'W':
              return ImGearEXIFGPSLongitudeReference.West;
          }
          return null;
        }

        /// <summary>
        /// Maps K, M and N, in either case, to KilometersPerHour, MilesPerHour and Knots. Here N
        /// means knots rather than north, because each reference tag has its own parser and the
        /// letters are only compared within one switch.
        /// </summary>
        private object ParseSpeedReference(string value)
        {
          if (!CheckForValidString(value)) return null; 
          switch (value.ToUpper()[0])
          {
            case 'K':
              return ImGearEXIFGPSSpeedReference.KilometersPerHour;
            case 'M':
              return ImGearEXIFGPSSpeedReference.MilesPerHour;
            case 'N':
              return ImGearEXIFGPSSpeedReference.Knots;
          }
          return null;
        }

        /// <summary>
        /// Shared by TrackReference, ImgDirectionReference and DestBearingReference. A first letter
        /// of 'T' gives TrueDirection, 'M' gives MagneticDirection, and any other letter gives
        /// null.
        /// </summary>
        private object ParseDirectionReference(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case 'T':
              return ImGearEXIFGPSDirectionReference.TrueDirection;
            case 'M':
              return ImGearEXIFGPSDirectionReference.MagneticDirection;
          }
          return null;
        }

        /// <summary>
        /// Uses the same K/M/N letters as ParseSpeedReference but returns members of
        /// ImGearEXIFGPSDistanceReference. Only DestDistanceReference reads through this parser.
        /// </summary>
        private object ParseDistanceReference(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case 'K':
              return ImGearEXIFGPSDistanceReference.KilometersPerHour;
            case 'M':
              return ImGearEXIFGPSDistanceReference.MilesPerHour;
            case 'N':
              return ImGearEXIFGPSDistanceReference.Knots;
          }
          return null;
        }

        /// <summary>
        /// 'A' gives MeasurementInProgress and 'V' gives MeasurementInteroperability; the Status
        /// property is the only caller.
        /// </summary>
        private object ParseStatus(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case 'A':
              return ImGearEXIFGPSStatus.MeasurementInProgress;
            case 'V':
              return ImGearEXIFGPSStatus.MeasurementInteroperability;
          }
          return null;
        }

        /// <summary>
        /// The mode is matched as a digit character, and ToUpper leaves digits unchanged. Because
        /// only the first character counts, "2D" still parses as TwoDimensionalMeasurement, while
        /// "1" returns null.
        /// </summary>
        private object ParseMeasureMode(string value)
        {
          if (!CheckForValidString(value)) return null;
          switch (value.ToUpper()[0])
          {
            case '2':
              return ImGearEXIFGPSMeasureMode.TwoDimensionalMeasurement;
            case '3':
              return ImGearEXIFGPSMeasureMode.ThreeDimensionalMeasurement;
          }
          return null;
        }

        /// <summary>
        /// Inverse of ParseLatitudeReference, producing a one-letter string. The cast unboxes val,
        /// so callers must pass a boxed ImGearEXIFGPSLatitudeReference, and SerializeLatitudeRefI
        /// does so. A null val gives null, and so does an enum value outside the two named members.
        /// </summary>
        private string SerializeLatitudeReference(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSLatitudeReference)val)
          {
            case ImGearEXIFGPSLatitudeReference.North:
              return "N";
            case ImGearEXIFGPSLatitudeReference.South:
              return "S";
          }
          return null;
        }

        /// <summary>
        /// Inverse of ParseLongitudeReference: East becomes "E" and West becomes "W"; null, or a
        /// value that is neither member, gives null.
        /// </summary>
        private string SerializeLongitudeReference(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSLongitudeReference)val)
          {
            case ImGearEXIFGPSLongitudeReference.East:
              return "E";
            case ImGearEXIFGPSLongitudeReference.West:
              return "W";
          }
          return null;
        }

        /// <summary>
        /// Writes the K/M/N letter that ParseSpeedReference reads back, so reading SpeedReference
        /// after setting it returns the same member.
        /// </summary>
        private string SerializeSpeedReference(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSSpeedReference)val)
          {
            case ImGearEXIFGPSSpeedReference.KilometersPerHour:
              return "K";
            case ImGearEXIFGPSSpeedReference.MilesPerHour:
              return "M";
            case ImGearEXIFGPSSpeedReference.Knots:
              return "N";
          }
          return null;
        }

        /// <summary>
        /// Round-trips with ParseDirectionReference for all three direction-reference properties,
        /// writing "T" or "M".
        /// </summary>
        private string SerializeDirectionReference(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSDirectionReference)val)
          {
            case ImGearEXIFGPSDirectionReference.TrueDirection:
              return "T";
            case ImGearEXIFGPSDirectionReference.MagneticDirection:
              return "M";
          }
          return null;
        }

        /// <summary>
        /// Writes the same letters as SerializeSpeedReference, but takes the distance enum, so the
        /// two are not interchangeable.
        /// </summary>
        private string SerializeDistanceReference(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSDistanceReference)val)
          {
            case ImGearEXIFGPSDistanceReference.KilometersPerHour:
              return "K";
            case ImGearEXIFGPSDistanceReference.MilesPerHour:
              return "M";
            case ImGearEXIFGPSDistanceReference.Knots:
              return "N";
          }
          return null;
        }

        /// <summary>
        /// Writes "A" or "V", the only letters that ParseStatus accepts.
        /// </summary>
        private string SerializeStatus(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSStatus)val)
          {
            case ImGearEXIFGPSStatus.MeasurementInProgress:
              return "A";
            case ImGearEXIFGPSStatus.MeasurementInteroperability:
              return "V";
          }
          return null;
        }

        /// <summary>
        /// Emits the digit as a one-character string rather than a number, because MeasureMode is
        /// stored through SetStringValue.
        /// </summary>
        private string SerializeMeasureMode(object val)
        {
          if (val == null) return null;
          switch ((ImGearEXIFGPSMeasureMode)val)
          {
            case ImGearEXIFGPSMeasureMode.TwoDimensionalMeasurement:
              return "2";
            case ImGearEXIFGPSMeasureMode.ThreeDimensionalMeasurement:
              return "3";
          }
          return null;
        }

        private ImGearEXIFGPSLatitudeReference? ParseLatitudeRefI(string value) {
          object val = ParseLatitudeReference(value);
          if (val == null) return null;
          return (ImGearEXIFGPSLatitudeReference?)val; 
        }

        private ImGearEXIFGPSLongitudeReference? ParseLongitudeRefI(string value) {
          object val = ParseLongitudeReference(value);
          if (val == null) return null;
          return (ImGearEXIFGPSLongitudeReference?)val;
        }

        private ImGearEXIFGPSSpeedReference? ParseSpeedRefI(string value) {
          object val = ParseSpeedReference(value);
          if (val == null) return null;
          return (ImGearEXIFGPSSpeedReference?)val;
        }

        private ImGearEXIFGPSDirectionReference? ParseDirectionRefI(string value) {
          object val = ParseDirectionReference(value);
          if (val == null) return null;
          return (ImGearEXIFGPSDirectionReference?)val;
        }

        private ImGearEXIFGPSDistanceReference? ParseDistanceRefI(string value) {
          object val = ParseDistanceReference(value);
          if (val == null) return null;
          return (ImGearEXIFGPSDistanceReference?)val;
        }

        private ImGearEXIFGPSStatus? ParseStatusI(string value) {
          object val = ParseStatus(value);
          if (val == null) return null;
          return (ImGearEXIFGPSStatus?)val;
        }

        private ImGearEXIFGPSMeasureMode? ParseMeasureModeI(string value) {
          object val = ParseMeasureMode(value);
          if (val == null) return null;
          return (ImGearEXIFGPSMeasureMode?)val;
        }

        private string SerializeLatitudeRefI(ImGearEXIFGPSLatitudeReference? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeLatitudeReference(o);
        }

        private string SerializeLongitudeRefI(ImGearEXIFGPSLongitudeReference? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeLongitudeReference(o);
        }

        private string SerializeSpeedRefI(ImGearEXIFGPSSpeedReference? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeSpeedReference(o);
        }

        private string SerializeDirectionRefI(ImGearEXIFGPSDirectionReference? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeDirectionReference(o);
        }

        private string SerializeDistanceRefI(ImGearEXIFGPSDistanceReference? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeDistanceReference(o);
        }

        private string SerializeStatusI(ImGearEXIFGPSStatus? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeStatus(o);
        }

        private string SerializeMeasureModeI(ImGearEXIFGPSMeasureMode? val) {
          object o = val.HasValue ? (object)val.Value : null;
          return SerializeMeasureMode(o);
        }

        #endregion

        #region Metadata accessor/serializer properties

        #region VersionID accessor

        /// <summary>
        /// Raw bytes of the version tag, handed to and from the tree with no length check or
        /// conversion in this class.
        /// </summary>
        public byte[] VersionID
        {
          get
          {
            return tree.GetByteArray(ImGearEXIFGPSTagIDs.VersionID);
          }
          set
          {
            tree.SetByteArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.VersionID, value);
          }
        }

        #endregion

        #region LatitudeReference

        /// <summary>
        /// Stored as a string tag. Text the parser does not recognise reads back as null rather
        /// than throwing, so a null result can mean either that the tag is absent or that its text
        /// is unrecognised.
        /// </summary>
        public ImGearEXIFGPSLatitudeReference? LatitudeReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.LatitudeReference);
            return ParseLatitudeRefI(s);
          }
          set
          {
            string s = SerializeLatitudeRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.LatitudeReference, s);
          }
        }

        #endregion

        #region Latitude

        /// <summary>
        /// Rational array exactly as the tree gives it; this class neither checks the element count
        /// nor combines the parts into one angle.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt[] Latitude
        {
          get
          {
            return tree.GetRationalUIntArray(ImGearEXIFGPSTagIDs.Latitude);
          }
          set
          {
            tree.SetRationalUIntArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Latitude, value);
          }
        }

        #endregion

        #region LongitudeReference

        /// <summary>
        /// Same string-to-enum conversion as LatitudeReference, using the E/W letters instead of
        /// N/S.
        /// </summary>
        public ImGearEXIFGPSLongitudeReference? LongitudeReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.LongitudeReference);
            return ParseLongitudeRefI(s);
          }
          set
          {
            string s = SerializeLongitudeRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.LongitudeReference, s);
          }
        }

        #endregion

        #region Longitude

        public ImageGear.Core.ImGearRationalUInt[] Longitude
        {
          get
          {
            return tree.GetRationalUIntArray(ImGearEXIFGPSTagIDs.Longitude);
          }
          set
          {
            tree.SetRationalUIntArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Longitude, value);
          }
        }

        #endregion

        #region AltitudeReference

        /// <summary>
        /// Kept in the tree as a UInt16 code rather than a string, so no letter parsing applies.
        /// The numeric code is cast straight to the enum, so a code with no named member still
        /// comes back as that number inside the enum.
        /// </summary>
        public ImGearEXIFGPSAltitudeReference? AltitudeReference
        {
          get
          {
						ushort? val = tree.GetUInt16(ImGearEXIFGPSTagIDs.AltitudeReference);
            // The null test must come first, because converting a null ushort? to int throws
            // InvalidOperationException.
            return val == null ? null : (ImGearEXIFGPSAltitudeReference?)(int)val;
          }
          set
          {
						// Casting through int turns the nullable enum into a ushort? code; a null
						// value is passed on as null for the tree to handle.
						tree.SetUInt16(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.AltitudeReference, value.HasValue ? (ushort?)(int)value : null);
					}
        }

        #endregion

        #region Altitude

        /// <summary>
        /// A single nullable rational, unlike the array-valued Latitude and Longitude.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt? Altitude
        {
          get
          {
            return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.Altitude);
          }
          set
          {
            tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Altitude, value);
          }
        }

        #endregion

        #region TimeStamp

        /// <summary>
        /// Array of rationals passed through unchanged; this class does not build a time value from
        /// the parts.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt[] TimeStamp
        {
          get
          {
            return tree.GetRationalUIntArray(ImGearEXIFGPSTagIDs.TimeStamp);
          }
          set
          {
            tree.SetRationalUIntArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.TimeStamp, value);
          }
        }

        #endregion

        #region Satellites

        /// <summary>
        /// Plain string with no parsing, unlike the reference properties stored as letters.
        /// </summary>
        public string Satellites
        {
          get
          {
            return tree.GetStringValue(ImGearEXIFGPSTagIDs.Satellites);
          }
          set
          {
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Satellites, value);
          }
        }

        #endregion

        #region Status

        /// <summary>
        /// Stored as a single-letter string; ParseStatusI returns null for an empty string or an
        /// unknown letter.
        /// </summary>
        public ImGearEXIFGPSStatus? Status
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.Status);
            return ParseStatusI(s);
          }
          set
          {
            string s = SerializeStatusI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Status, s);
          }
        }

        #endregion

        #region MeasureMode

        /// <summary>
        /// Stored as a string holding a digit rather than as a number, so it goes through
        /// ParseMeasureModeI and SerializeMeasureModeI.
        /// </summary>
        public ImGearEXIFGPSMeasureMode? MeasureMode
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.MeasureMode);
            return ParseMeasureModeI(s);
          }
          set
          {
            string s = SerializeMeasureModeI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.MeasureMode, s);
          }
        }

        #endregion

        #region DOP

        /// <summary>
        /// Single rational with no scaling or validation in this class.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt? DOP
        {
          get
          {
            return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.DOP);
          }
          set
          {
            tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DOP, value);
          }
        }

        #endregion

        #region SpeedReference

        /// <summary>
        /// The letter stored here gives the unit for Speed. The two properties are read and written
        /// independently, and nothing in this class keeps them consistent when only one is set.
        /// </summary>
        public ImGearEXIFGPSSpeedReference? SpeedReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.SpeedReference);
            return ParseSpeedRefI(s);
          }
          set
          {
            string s = SerializeSpeedRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.SpeedReference, s);
          }
        }

        #endregion

        #region Speed

        /// <summary>
        /// Nullable rational passed straight to and from the Speed tag.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt? Speed
        {
          get
          {
            return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.Speed);
          }
          set
          {
            tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Speed, value);
          }
        }

        #endregion

        #region TrackReference

        /// <summary>
        /// Uses the direction parser shared with ImgDirectionReference and DestBearingReference, so
        /// all three accept only T or M as the first letter.
        /// </summary>
        public ImGearEXIFGPSDirectionReference? TrackReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.TrackReference);
            return ParseDirectionRefI(s);
          }
          set
          {
            string s = SerializeDirectionRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.TrackReference, s);
          }
        }

        #endregion

        #region Track

        /// <summary>
        /// Nullable rational for the Track tag, interpreted relative to TrackReference by whoever
        /// reads it.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt? Track
        {
          get
          {
            return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.Track);
          }
          set
          {
            tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Track, value);
          }
        }

        #endregion

        #region ImgDirectionReference

        /// <summary>
        /// Same direction conversion as TrackReference, but applied to its own tag.
        /// </summary>
        public ImGearEXIFGPSDirectionReference? ImgDirectionReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.ImgDirectionReference);
            return ParseDirectionRefI(s);
          }
          set
          {
            string s = SerializeDirectionRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.ImgDirectionReference, s);
          }
        }

        #endregion

        #region ImgDirection

        public ImageGear.Core.ImGearRationalUInt? ImgDirection
        {
          get
          {
            return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.ImgDirection);
          }
          set
          {
            tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.ImgDirection, value);
          }
        }

        #endregion

        #region MapDatum

        /// <summary>
        /// Free text passed straight to and from the tree.
        /// </summary>
        public string MapDatum
        {
          get
          {
            return tree.GetStringValue(ImGearEXIFGPSTagIDs.MapDatum);
          }
          set
          {
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.MapDatum, value);
          }
        }

        #endregion

        #region DestLatitudeReference

        /// <summary>
        /// Reuses the latitude helpers, so it accepts the same N/S letters as LatitudeReference but
        /// reads and writes its own tag.
        /// </summary>
        public ImGearEXIFGPSLatitudeReference? DestLatitudeReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.DestLatitudeReference);
            return ParseLatitudeRefI(s);
          }
          set
          {
            string s = SerializeLatitudeRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestLatitudeReference, s);
          }
        }

        #endregion

        #region DestLatitude

        /// <summary>
        /// Rational array handled like Latitude, with no count check in this class.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt[] DestLatitude
        {
          get
          {
            return tree.GetRationalUIntArray(ImGearEXIFGPSTagIDs.DestLatitude);
          }
          set
          {
            tree.SetRationalUIntArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestLatitude, value);
          }
        }

        #endregion

        #region DestLongitudeReference

        /// <summary>
        /// Reuses the longitude helpers with the E/W letters, on the destination tag.
        /// </summary>
        public ImGearEXIFGPSLongitudeReference? DestLongitudeReference
        {
          get
          {
            string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.DestLongitudeReference);
            return ParseLongitudeRefI(s);
          }
          set
          {
            string s = SerializeLongitudeRefI(value);
            tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestLongitudeReference, s);
          }
        }

        #endregion

        #region DestLongitude

        /// <summary>
        /// Rational array handled like Longitude.
        /// </summary>
        public ImageGear.Core.ImGearRationalUInt[] DestLongitude
        {
          get
          {
            return tree.GetRationalUIntArray(ImGearEXIFGPSTagIDs.DestLongitude);
          }
          set
          {
            tree.SetRationalUIntArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestLongitude, value);
          }
        }

        #endregion

          #region DestBearingReference

          /// <summary>
          /// Third user of the direction parser; T or M is the only accepted first letter.
          /// </summary>
          public ImGearEXIFGPSDirectionReference? DestBearingReference
          {
            get
            {
              string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.DestBearingReference);
              return ParseDirectionRefI(s);
            }
            set
            {
              string s = SerializeDirectionRefI(value);
              tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestBearingReference, s);
            }
          }

          #endregion

          #region DestBearing

          public ImageGear.Core.ImGearRationalUInt? DestBearing
          {
            get
            {
              return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.DestBearing);
            }
            set
            {
              tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestBearing, value);
            }
          }

          #endregion

          #region DestDistanceReference

          /// <summary>
          /// The only property that uses the distance parser and serializer.
          /// </summary>
          public ImGearEXIFGPSDistanceReference? DestDistanceReference
          {
            get
            {
              string s = tree.GetStringValue(ImGearEXIFGPSTagIDs.DestDistanceReference);
              return ParseDistanceRefI(s);
            }
            set
            {
              string s = SerializeDistanceRefI(value);
              tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestDistanceReference, s);
            }
          }

          #endregion

          #region DestDistance

          public ImageGear.Core.ImGearRationalUInt? DestDistance
          {
            get
            {
              return tree.GetRationalUInt(ImGearEXIFGPSTagIDs.DestDistance);
            }
            set
            {
              tree.SetRationalUInt(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DestDistance, value);
            }
          }

          #endregion

          #region ProcessingMethod

          /// <summary>
          /// Raw bytes returned as stored; no text decoding is done here, unlike the properties
          /// read through GetStringValue.
          /// </summary>
          public byte[] ProcessingMethod
          {
            get
            {
              return tree.GetByteArray(ImGearEXIFGPSTagIDs.ProcessingMethod);
            }
            set
            {
              tree.SetByteArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.ProcessingMethod, value);
            }
          }

          #endregion

          #region AreaInformation

          /// <summary>
          /// Handled like ProcessingMethod, as an undecoded byte array.
          /// </summary>
          public byte[] AreaInformation
          {
            get
            {
              return tree.GetByteArray(ImGearEXIFGPSTagIDs.AreaInformation);
            }
            set
            {
              tree.SetByteArray(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.AreaInformation, value);
            }
          }

          #endregion

          #region DateStamp

          /// <summary>
          /// Kept as a string; nothing here parses it into a date or checks its format.
          /// </summary>
          public string DateStamp
          {
            get
            {
              return tree.GetStringValue(ImGearEXIFGPSTagIDs.DateStamp);
            }
            set
            {
              tree.SetStringValue(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.DateStamp, value);
            }
          }

          #endregion

          #region Differential

          /// <summary>
          /// Follows the same UInt16-to-enum path as AltitudeReference, with the same null handling
          /// in both directions.
          /// </summary>
          public ImGearEXIFGPSDifferential? Differential
          {
            get
            {
							ushort? val = tree.GetUInt16(ImGearEXIFGPSTagIDs.Differential);
              // The null check comes before the int conversion, which would throw on a null
              // ushort?.
              return val == null ? null : (ImGearEXIFGPSDifferential?)(int)val;
            }
            set
            {
							tree.SetUInt16(ImGearMetadataFormats.EXIF_GPSIFD, ImGearEXIFGPSTagIDs.Differential, value.HasValue ? (ushort?)(int)value : null);
						}
          }

          #endregion


        #endregion
    }
}
namespace ImageGear.Formats.EXIF
{
    // EXIF InterOp structures and functions

    public class ImGearEXIFInteropMetadata : ImGearFormatMetadata
    {
        #region Internal constructor(s)

        //internal constructor
        internal ImGearEXIFInteropMetadata(ImageGear.Core.ImGearMetadataTree tree)
            : base(tree)
        {
        }

        #endregion
        #region Public constructor(s)

        /// <summary>
        /// Generic constructor for creating crossplatform metadata
        /// </summary>
        public ImGearEXIFInteropMetadata()
            : base(new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.EXIF_InteropIFD, Convert.ToInt32(ImGearMetadataFormats.EXIF_InteropIFD)))
        {
        }

        #endregion
        #region Metadata accessor/serializer properties

        #region InteroperabilityIndex accessor

        /// <summary>
        /// Every Interop property reads by tag ID and writes under EXIF_InteropIFD, with no enum or
        /// letter conversion.
        /// </summary>
        public string InteroperabilityIndex
        {
          get
          {
            return tree.GetStringValue(ImGearEXIFInterOpTagIDs.InteroperabilityIndex);
          }
          set
          {
            tree.SetStringValue(ImGearMetadataFormats.EXIF_InteropIFD, ImGearEXIFInterOpTagIDs.InteroperabilityIndex, value);
          }
        }

        #endregion

        #region InteroperabilityVersion accessor

        /// <summary>
        /// Version bytes passed through unchanged, as with the GPS VersionID.
        /// </summary>
        public byte[] InteroperabilityVersion
        {
          get
          {
            return tree.GetByteArray(ImGearEXIFInterOpTagIDs.InteroperabilityVersion);
          }
          set
          {
            tree.SetByteArray(ImGearMetadataFormats.EXIF_InteropIFD, ImGearEXIFInterOpTagIDs.InteroperabilityVersion, value);
          }
        }

        #endregion

        #region RelatedImageFileFormat accessor

        /// <summary>
        /// Plain string with no validation in this class.
        /// </summary>
        public string RelatedImageFileFormat
        {
          get
          {
            return tree.GetStringValue(ImGearEXIFInterOpTagIDs.RelatedImageFileFormat);
          }
          set
          {
            tree.SetStringValue(ImGearMetadataFormats.EXIF_InteropIFD, ImGearEXIFInterOpTagIDs.RelatedImageFileFormat, value);
          }
        }

        #endregion

        #region RelatedImageWidth accessor

        /// <summary>
        /// Exposed as ushort?, so the nullable value passes straight to and from the tree without
        /// any cast.
        /// </summary>
        public ushort? RelatedImageWidth
        {
          get
          {
            return tree.GetUInt16(ImGearEXIFInterOpTagIDs.RelatedImageWidth);
          }
          set
          {
            tree.SetUInt16(ImGearMetadataFormats.EXIF_InteropIFD, ImGearEXIFInterOpTagIDs.RelatedImageWidth, value);
          }
        }

        #endregion

        #region RelatedImageLength accessor

        /// <summary>
        /// Handled like RelatedImageWidth.
        /// </summary>
        public ushort? RelatedImageLength
        {
          get
          {
            return tree.GetUInt16(ImGearEXIFInterOpTagIDs.RelatedImageLength);
          }
          set
          {
            tree.SetUInt16(ImGearMetadataFormats.EXIF_InteropIFD, ImGearEXIFInterOpTagIDs.RelatedImageLength, value);
          }
        }

        #endregion

        #endregion
    }
}
