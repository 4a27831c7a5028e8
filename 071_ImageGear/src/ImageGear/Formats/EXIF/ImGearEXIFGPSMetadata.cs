/*
 * Exposes the GPS section of EXIF metadata as typed properties over an ImGearMetadataTree. No
 * property keeps a field: every getter reads its tag from the root tree again, and every setter
 * writes it back under the EXIF_GPS format. Reference tags stored as text go through a chain.
 * Getters call ConvTo, which calls Parse to match the first character, ignoring case, to an enum
 * member or null. Setters call the nullable ConvFrom overload, which boxes the value and lets the
 * object overload map it to a resource string. Numeric enum tags are cast directly from and to
 * ushort.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Formats.EXIF {
    public class ImGearEXIFGPSMetadata : ImGearFormatMetadata {
        /// <summary>
        /// Wraps a tree built elsewhere in the assembly; every property then reads and writes
        /// through it by way of GetRootTree.
        /// </summary>
        internal ImGearEXIFGPSMetadata(ImGearMetadataTree root) : base (root) { }

        /// <summary>
        /// Starts a fresh tree whose format is EXIF_GPS and whose root is given the FORMAT tag ID
        /// converted to int.
        /// </summary>
        public ImGearEXIFGPSMetadata () : base (new ImGearMetadataTree (ImGearMetadataFormats.EXIF_GPS, Convert.ToInt32 (ImGearEXIFGPSTagIDs.FORMAT))) { }

        /// <summary>
        /// Raw bytes are returned and stored as given, with no length check.
        /// </summary>
        public byte[] VersionID {
            get {
                return this.GetRootTree ().GetUInt8Array (ImGearEXIFGPSTagIDs.VERSIONID); 
            }
            set {
                this.GetRootTree ().SetUInt8Array (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.VERSIONID, value);
            }
        }

        /// <summary>
        /// Null when the tag is missing or empty, or when its first letter is neither N nor S; for
        /// example, "s" and "South" both read as South.
        /// </summary>
        public ImGearEXIFGPSLatitudeReference? LatitudeReference {
            get {
                return ConvToImGearEXIFGPSLatitudeReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.LATITUDEREF)); 
            }
            set {
                // The nullable overload is chosen because value is
                // ImGearEXIFGPSLatitudeReference?, an exact match; a null value reaches SetString
                // as null.
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.LATITUDEREF, ConvFromImGearEXIFGPSLatitudeReference (value));
            }
        }

        /// <summary>
        /// The rational array is handed to and from the tree unchanged; its length and values are
        /// not checked here.
        /// </summary>
        public ImGearRationalUInt[] Latitude {
            get {
                return this.GetRootTree ().GetRationalUIntArray (ImGearEXIFGPSTagIDs.LATITUDE); 
            }
            set {
                this.GetRootTree ().SetRationalUIntArray (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.LATITUDE, value); 
            }
        }

        /// <summary>
        /// Follows the same first-letter rule as LatitudeReference, with E for East and W for West;
        /// "west" reads as West and "X" reads as null.
        /// </summary>
        public ImGearEXIFGPSLongitudeReference? LongitudeReference {
            get {
                return ConvToImGearEXIFGPSLongitudeReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.LONGITUDEREF)); 
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.LONGITUDEREF, ConvFromImGearEXIFGPSLongitudeReference (value));
            }
        }

        public ImGearRationalUInt[] Longitude {
            get {
                return this.GetRootTree ().GetRationalUIntArray (ImGearEXIFGPSTagIDs.LONGITUDE); 
            }
            set {
                this.GetRootTree ().SetRationalUIntArray (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.LONGITUDE, value);
            }
        }

        /// <summary>
        /// Stored as a 16-bit number rather than text, so it bypasses the Parse and ConvFrom
        /// helpers.
        /// </summary>
        public ImGearEXIFGPSAltitudeReference? AltitudeReference {
            get {
                ushort? res = this.GetRootTree ().GetUInt16 (ImGearEXIFGPSTagIDs.ALTITUDEREF);
                if (!res.HasValue) {
                    return null;
                }
                // The cast does not check that the number names a member, so an unlisted value
                // still comes back as that enum number.
                return (ImGearEXIFGPSAltitudeReference) res.GetValueOrDefault();
            }
            set {
                // A null value becomes an empty ushort? before SetInt16, so SetInt16 receives no
                // number rather than a default of zero.
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.ALTITUDEREF, (value != null) ? (ushort) value.GetValueOrDefault() : new ushort?());
            }
        }

        /// <summary>
        /// A single rational, unlike the coordinate arrays; the getter returns the tree's nullable
        /// result as it is.
        /// </summary>
        public ImGearRationalUInt? Altitude {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.ALTITUDE);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.ALTITUDE, value);
            }
        }

        /// <summary>
        /// Like Latitude, the rational array passes through without any check on its length or
        /// contents.
        /// </summary>
        public ImGearRationalUInt[] TimeStamp {
            get {
                return this.GetRootTree ().GetRationalUIntArray (ImGearEXIFGPSTagIDs.TIMESTAMP);
            }
            set {
                this.GetRootTree ().SetRationalUIntArray (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.TIMESTAMP, value);
            }
        }

        /// <summary>
        /// Free text: unlike the reference tags, it is neither parsed nor converted in either
        /// direction.
        /// </summary>
        public string Satellites {
            get {
                return this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.SATELLITES);
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.SATELLITES, value);
            }
        }

        /// <summary>
        /// A first letter of A reads as InProgress and V as Interoperability; anything else, or an
        /// empty tag, reads as null.
        /// </summary>
        public ImGearEXIFGPSStatus? Status {
            get {
                return ConvToImGearEXIFGPSStatus (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.STATUS));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.STATUS, ConvFromImGearEXIFGPSStatus (value));
            }
        }

        /// <summary>
        /// Matched on the first character: "2" or "2D" reads as Mode2D, "3" reads as Mode3D, and
        /// anything else reads as null.
        /// </summary>
        public ImGearEXIFGPSMeasureMode? MeasureMode {
            get {
                return ConvToImGearEXIFGPSMeasureMode (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.MEASUREMODE));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.MEASUREMODE, ConvFromImGearEXIFGPSMeasureMode (value));
            }
        }

        /// <summary>
        /// A single rational read as it is, like Altitude.
        /// </summary>
        public ImGearRationalUInt? DOP {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.DOP);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DOP, value);
            }
        }

        /// <summary>
        /// A first letter of K, M or N selects kilometres per hour, miles per hour or knots; other
        /// letters give null.
        /// </summary>
        public ImGearEXIFGPSSpeedReference? SpeedReference {
            get {
                return ConvToImGearEXIFGPSSpeedReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.SPEEDREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.SPEEDREF, ConvFromImGearEXIFGPSSpeedReference (value));
            }
        }

        public ImGearRationalUInt? Speed {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.SPEED);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.SPEED, value);
            }
        }

        /// <summary>
        /// TrackReference, ImgDirectionReference and DestBearingReference share the direction
        /// parser, where M reads as Magnetic and T as True.
        /// </summary>
        public ImGearEXIFGPSDirectionReference? TrackReference {
            get {
                return ConvToImGearEXIFGPSDirectionReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.TRACKREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.TRACKREF, ConvFromImGearEXIFGPSDirectionReference (value));
            }
        }

        public ImGearRationalUInt? Track {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.TRACK);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.TRACK, value);
            }
        }

        /// <summary>
        /// Uses the same direction conversion as TrackReference, so both tags accept the same
        /// letters.
        /// </summary>
        public ImGearEXIFGPSDirectionReference? ImgDirectionReference {
            get {
                return ConvToImGearEXIFGPSDirectionReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.IMGDIRECTIONREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.IMGDIRECTIONREF, ConvFromImGearEXIFGPSDirectionReference (value));
            }
        }

        public ImGearRationalUInt? ImgDirection {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.IMGDIRECTION);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.IMGDIRECTION, value);
            }
        }

        /// <summary>
        /// Kept as plain text, like Satellites.
        /// </summary>
        public string MapDatum {
            get {
                return this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.MAPDATUM);
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.MAPDATUM, value);
            }
        }

        /// <summary>
        /// Uses the latitude parser, so the same N/S rule and null cases apply to the destination
        /// tag.
        /// </summary>
        public ImGearEXIFGPSLatitudeReference? DestLatitudeReference {
            get {
                return ConvToImGearEXIFGPSLatitudeReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.DESTLATITUDEREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTLATITUDEREF, ConvFromImGearEXIFGPSLatitudeReference (value));
            }
        }

        /// <summary>
        /// An unvalidated rational array, as with Latitude.
        /// </summary>
        public ImGearRationalUInt[] DestLatitude {
            get {
                return this.GetRootTree ().GetRationalUIntArray (ImGearEXIFGPSTagIDs.DESTLATITUDE);
            }
            set {
                this.GetRootTree ().SetRationalUIntArray (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTLATITUDE, value);
            }
        }

        /// <summary>
        /// Shares the E/W longitude conversion.
        /// </summary>
        public ImGearEXIFGPSLongitudeReference? DestLongitudeReference {
            get {
                return ConvToImGearEXIFGPSLongitudeReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.DESTLONGITUDEREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTLONGITUDEREF, ConvFromImGearEXIFGPSLongitudeReference (value));
            }
        }

        public ImGearRationalUInt[] DestLongitude {
            get {
                return this.GetRootTree ().GetRationalUIntArray (ImGearEXIFGPSTagIDs.DESTLONGITUDE);
            }
            set {
                this.GetRootTree ().SetRationalUIntArray (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTLONGITUDE, value);
            }
        }

        public ImGearEXIFGPSDirectionReference? DestBearingReference {
            get {
                return ConvToImGearEXIFGPSDirectionReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.DESTBEARINGREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTBEARINGREF, ConvFromImGearEXIFGPSDirectionReference (value));
            }
        }

        public ImGearRationalUInt? DestBearing {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.DESTBEARING);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTBEARING, value);
            }
        }

        /// <summary>
        /// The distance parser matches K, M and N in the same way as the speed parser but yields
        /// ImGearEXIFGPSDistanceReference members.
        /// </summary>
        public ImGearEXIFGPSDistanceReference? DestDistanceReference {
            get {
                return ConvToImGearEXIFGPSDistanceReference (this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.DESTDISTANCEREF));
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTDISTANCEREF, ConvFromImGearEXIFGPSDistanceReference (value));
            }
        }

        public ImGearRationalUInt? DestDistance {
            get {
                return this.GetRootTree ().GetRationalUInt (ImGearEXIFGPSTagIDs.DESTDISTANCE);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DESTDISTANCE, value);
            }
        }

        /// <summary>
        /// These bytes are not decoded; callers get exactly the bytes the tree returns.
        /// </summary>
        public byte[] ProcessingMethod {
            get {
                return this.GetRootTree ().GetUInt8Array (ImGearEXIFGPSTagIDs.PROCESSINGMETHOD);
            }
            set {
                this.GetRootTree ().SetUInt8Array (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.PROCESSINGMETHOD, value);
            }
        }

        public byte[] AreaInformation {
            get {
                return this.GetRootTree ().GetUInt8Array (ImGearEXIFGPSTagIDs.AREAINFORMATION);
            }
            set {
                this.GetRootTree ().SetUInt8Array (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.AREAINFORMATION, value);
            }
        }

        /// <summary>
        /// The date is kept as a string; no date parsing or format check happens here.
        /// </summary>
        public string DateStamp {
            get {
                return this.GetRootTree ().GetString (ImGearEXIFGPSTagIDs.DATESTAMP);
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DATESTAMP, value);
            }
        }

        /// <summary>
        /// Handled like AltitudeReference: a nullable ushort is cast to the enum, and null passes
        /// through in both directions.
        /// </summary>
        public ImGearEXIFGPSDifferential? Differential {
            get {
                ushort? res = this.GetRootTree ().GetUInt16 (ImGearEXIFGPSTagIDs.DIFFERENTIAL);
                if (!res.HasValue) {
                    return null;
                }
                return (ImGearEXIFGPSDifferential) res.GetValueOrDefault();
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_GPS, ImGearEXIFGPSTagIDs.DIFFERENTIAL, (value != null) ? (ushort) value.GetValueOrDefault() : new ushort?());
            }
        }


        /// <summary>
        /// True only for a string with at least one character, so the Parse helpers can index its
        /// first character without an exception; null and "" both give false.
        /// </summary>
        private bool HaveToFormat (string ID) {
            if (ID == null) {
                return false;
            }
            if (ID.Length < 1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a boxed enum member or null, which lets ConvTo tell "no match" apart from a real
        /// value.
        /// </summary>
        private object ParseImGearEXIFGPSLatitudeReference (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            // Only the first character counts and case is ignored, so "north" and "N" both give
            // North.
            switch (ID.ToUpper () [0]) {
                case 'N' :
                    return ImGearEXIFGPSLatitudeReference.North;
                case 'S' :
                    return ImGearEXIFGPSLatitudeReference.South;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Built the same way as the latitude parser, but for E and W.
        /// </summary>
        private object ParseImGearEXIFGPSLongitudeReference (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case 'E' :
                    return ImGearEXIFGPSLongitudeReference.East;
                case 'W' :
                    return ImGearEXIFGPSLongitudeReference.West;
                default:
                    return null;
            }
        }

        /// <summary>
        /// N means Knots here but North in the latitude parser; each property calls its own parser,
        /// so the two meanings never meet.
        /// </summary>
        private object ParseImGearEXIFGPSSpeedReference (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case 'K' :
                    return ImGearEXIFGPSSpeedReference.KilometersPerHour;
                case 'M' :
                    return ImGearEXIFGPSSpeedReference.MilesPerHour;
                case 'N' :
                    return ImGearEXIFGPSSpeedReference.Knots;
                default:
                    return null;
            }
        }

        /// <summary>
        /// M means Magnetic here but miles in the speed and distance parsers.
        /// </summary>
        private object ParseImGearEXIFGPSDirectionReference (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case 'M' :
                    return ImGearEXIFGPSDirectionReference.Magnetic;
                case 'T' :
                    return ImGearEXIFGPSDirectionReference.True;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Accepts the same letters as the speed parser.
        /// </summary>
        private object ParseImGearEXIFGPSDistanceReference (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case 'K' :
                    return ImGearEXIFGPSDistanceReference.Kilometers;
                case 'M' :
                    return ImGearEXIFGPSDistanceReference.Miles;
                case 'N' :
                    return ImGearEXIFGPSDistanceReference.Knots;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Letters are compared after ToUpper, so a lower-case "a" or "v" also matches.
        /// </summary>
        private object ParseImGearEXIFGPSStatus (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case 'A' :
                    return ImGearEXIFGPSStatus.InProgress;
                case 'V' :
                    return ImGearEXIFGPSStatus.Interoperability;
                default:
                    return null;
            }
        }

        /// <summary>
        /// ToUpper leaves digits unchanged, so in effect the switch compares the raw first
        /// character.
        /// </summary>
        private object ParseImGearEXIFGPSMeasureMode (string ID) {
            if (!HaveToFormat (ID)) {
                return null;
            }
            switch (ID.ToUpper () [0]) {
                case '2' :
                    return ImGearEXIFGPSMeasureMode.Mode2D;
                case '3' :
                    return ImGearEXIFGPSMeasureMode.Mode3D;
                default:
                    return null;
            }
        }



        /// <summary>
        /// Takes an object so that the nullable overload can pass null. A non-null value is cast
        /// back to the enum, and a member with no case yields null for SetString.
        /// </summary>
        private string ConvFromImGearEXIFGPSLatitudeReference (object val) {
            if (val == null) {
                return null;
            }
            // The nullable overload passes a boxed ImGearEXIFGPSLatitudeReference, so this cast
            // matches; an object of any other type would throw InvalidCastException.
            switch ((ImGearEXIFGPSLatitudeReference) val) {
                case ImGearEXIFGPSLatitudeReference.North :
                    return Resources.ResourceStrings.Rx ();
                case ImGearEXIFGPSLatitudeReference.South :
                    return Resources.ResourceStrings.da ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same pattern for East and West, each returning its resource string.
        /// </summary>
        private string ConvFromImGearEXIFGPSLongitudeReference (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSLongitudeReference) val) {
                case ImGearEXIFGPSLongitudeReference.East :
                    return Resources.ResourceStrings.RY ();
                case ImGearEXIFGPSLongitudeReference.West :
                    return Resources.ResourceStrings.Du ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Three members map to three resource-string calls; any other value yields null.
        /// </summary>
        private string ConvFromImGearEXIFGPSSpeedReference (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSSpeedReference) val) {
                case ImGearEXIFGPSSpeedReference.KilometersPerHour :
                    return Resources.ResourceStrings.Dw ();
                case ImGearEXIFGPSSpeedReference.MilesPerHour :
                    return Resources.ResourceStrings.Dv ();
                case ImGearEXIFGPSSpeedReference.Knots :
                    return Resources.ResourceStrings.Rx ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each direction member maps to its own resource-string call; an unknown value gives null.
        /// </summary>
        private string ConvFromImGearEXIFGPSDirectionReference (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSDirectionReference) val) {
                case ImGearEXIFGPSDirectionReference.True :
                    return Resources.ResourceStrings.Dy ();
                case ImGearEXIFGPSDirectionReference.Magnetic :
                    return Resources.ResourceStrings.Dv ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Makes the same resource-string calls as the speed converter, member for member.
        /// </summary>
        private string ConvFromImGearEXIFGPSDistanceReference (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSDistanceReference) val) {
                case ImGearEXIFGPSDistanceReference.Kilometers :
                    return Resources.ResourceStrings.Dw ();
                case ImGearEXIFGPSDistanceReference.Miles :
                    return Resources.ResourceStrings.Dv ();
                case ImGearEXIFGPSDistanceReference.Knots :
                    return Resources.ResourceStrings.Rx ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Keeps the same rule as the other converters: null in gives null out.
        /// </summary>
        private string ConvFromImGearEXIFGPSStatus (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSStatus) val) {
                case ImGearEXIFGPSStatus.InProgress :
                    return Resources.ResourceStrings.dD ();
                case ImGearEXIFGPSStatus.Interoperability :
                    return Resources.ResourceStrings.dE ();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mode2D and Mode3D each map to one resource string; any other value gives null.
        /// </summary>
        private string ConvFromImGearEXIFGPSMeasureMode (object val) {
            if (val == null) {
                return null;
            }
            switch ((ImGearEXIFGPSMeasureMode) val) {
                case ImGearEXIFGPSMeasureMode.Mode2D :
                    return Resources.ResourceStrings.dc ();
                case ImGearEXIFGPSMeasureMode.Mode3D :
                    return Resources.ResourceStrings.Ry ();
                default:
                    return null;
            }
        }


        /// <summary>
        /// Unboxes the parser's result into a nullable enum; a null from the parser stays null.
        /// </summary>
        private ImGearEXIFGPSLatitudeReference? ConvToImGearEXIFGPSLatitudeReference (string ID) {
            object val = ParseImGearEXIFGPSLatitudeReference (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSLatitudeReference) val;
        }

        /// <summary>
        /// Each ConvTo method from here on follows the same unboxing pattern for its own enum.
        /// </summary>
        private ImGearEXIFGPSLongitudeReference? ConvToImGearEXIFGPSLongitudeReference (string ID) {
            object val = ParseImGearEXIFGPSLongitudeReference (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSLongitudeReference) val;
        }

        private ImGearEXIFGPSSpeedReference? ConvToImGearEXIFGPSSpeedReference (string ID) {
            object val = ParseImGearEXIFGPSSpeedReference (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSSpeedReference) val;
        }

        private ImGearEXIFGPSDirectionReference? ConvToImGearEXIFGPSDirectionReference (string ID) {
            object val = ParseImGearEXIFGPSDirectionReference (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSDirectionReference) val;
        }

        private ImGearEXIFGPSDistanceReference? ConvToImGearEXIFGPSDistanceReference (string ID) {
            object val = ParseImGearEXIFGPSDistanceReference (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSDistanceReference) val;
        }

        private ImGearEXIFGPSStatus? ConvToImGearEXIFGPSStatus (string ID) {
            object val = ParseImGearEXIFGPSStatus (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSStatus) val;
        }

        private ImGearEXIFGPSMeasureMode? ConvToImGearEXIFGPSMeasureMode (string ID) {
            object val = ParseImGearEXIFGPSMeasureMode (ID);
            if (val == null) {
                return null;
            }
            return (ImGearEXIFGPSMeasureMode) val;
        }

        /// <summary>
        /// Bridges the nullable enum to the object overload: HasValue boxes the member, and
        /// otherwise null is passed, so the setters need no null check of their own.
        /// </summary>
        private string ConvFromImGearEXIFGPSLatitudeReference (ImGearEXIFGPSLatitudeReference? val) {
            return ConvFromImGearEXIFGPSLatitudeReference (val.HasValue ? ((object) val.Value) : null);
        }

        private string ConvFromImGearEXIFGPSLongitudeReference (ImGearEXIFGPSLongitudeReference? val) {
            return ConvFromImGearEXIFGPSLongitudeReference (val.HasValue ? ((object) val.Value) : null);
        }

        private string ConvFromImGearEXIFGPSSpeedReference (ImGearEXIFGPSSpeedReference? val) {
            return ConvFromImGearEXIFGPSSpeedReference (val.HasValue ? ((object) val.Value) : null);
        }

        private string ConvFromImGearEXIFGPSDirectionReference (ImGearEXIFGPSDirectionReference? val) {
            return ConvFromImGearEXIFGPSDirectionReference (val.HasValue ? ((object) val.Value) : null);
        }

        private string ConvFromImGearEXIFGPSDistanceReference (ImGearEXIFGPSDistanceReference? val) {
            return ConvFromImGearEXIFGPSDistanceReference (val.HasValue ? ((object) val.Value) : null);
        }

        private string ConvFromImGearEXIFGPSStatus (ImGearEXIFGPSStatus? val) {
            return ConvFromImGearEXIFGPSStatus (val.HasValue ? ((object) val.Value) : null);
        }

        /// <summary>
        /// The last of the bridges; like the others, it only converts the nullable to an object.
        /// </summary>
        private string ConvFromImGearEXIFGPSMeasureMode (ImGearEXIFGPSMeasureMode? val) {
            return ConvFromImGearEXIFGPSMeasureMode (val.HasValue ? ((object) val.Value) : null);
        }


    }
}
