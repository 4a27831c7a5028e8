using System.Collections.Generic;
using App.ByteConversion;
using ImageGear.Formats.EXIF;

namespace ImageGear.Formats.XMP.EXIF
{
	/// <summary>
	/// The ImGearXMPOECFSFR class shows the name and values of the OECF in used while taking the image. 
	/// </summary>
	public class ImGearXMPOECFSFR : ImGearXMPStructure
	{
		/// <summary>
		/// The same EXIF namespace and prefix are declared by every structure in this file.
		/// </summary>
		internal const string NamespaceUri = "http://ns.adobe.com/exif/1.0/";
		internal const string Prefix = "exif";

		internal override void SetName(string stringValue)
		{
		}



		/// <summary>
		/// Instantiates a new instance of ImGearXMPOECFSFR class.
		/// </summary>
		public ImGearXMPOECFSFR() : base()
		{
		}



		internal ImGearXMPOECFSFR(StructField[] xmpAttributes)
			: base(xmpAttributes)
		{
		}



		/// <summary>
		/// Columns, Rows, Names and Values are stored independently; their counts are not checked
		/// against each other here.
		/// </summary>
		private ImGearXMPInteger exifOECFSFRColumns;
		private ImGearXMPInteger exifOECFSFRRows;
		private ImGearXMPSeq<ImGearXMPString> exifOECFSFRNames;
		private ImGearXMPSeq<ImGearXMPRational> exifOECFSFRValues;

		/// <summary>
		/// Gets or sets the amount of columns in the OECF.
		/// </summary>
		public ImGearXMPInteger Columns
		{
			get
			{
				return exifOECFSFRColumns;
			}
			set
			{
				exifOECFSFRColumns = value;
			}
		}

		/// <summary>
		/// Gets or sets the amount of row in the OECF table.
		/// </summary>
		public ImGearXMPInteger Rows
		{
			get
			{
				return exifOECFSFRRows;
			}
			set
			{
				exifOECFSFRRows = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of columns names separated by ",".
		/// </summary>
		public ImGearXMPSeq<ImGearXMPString> Names
		{
			get
			{
				return exifOECFSFRNames;
			}
			set
			{
				exifOECFSFRNames = value;
			}
		}

		/// <summary>
		/// Gets or sets the values of the table of OECF with items separated by ",".
		/// </summary>
		public ImGearXMPSeq<ImGearXMPRational> Values
		{
			get
			{
				return exifOECFSFRValues;
			}
			set
			{
				exifOECFSFRValues = value;
			}
		}

		/// <summary>
		/// Unknown names are ignored. A repeated name overwrites the earlier value because each
		/// match is a plain assignment.
		/// </summary>
		internal override void LoadEntries(StructField[] xmpAttrs)
		{
			foreach (var xmpAttr in xmpAttrs)
			{
				if (xmpAttr.Name == Resources.ResourceStrings.ColumnsName())
				{
					Columns = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.RowsName())
				{
					Rows = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.NamesName())
				{
					// The sequence is rebuilt from the attribute's string form, so a round trip
					// depends on FromString accepting what ToString writes.
					Names = ImGearXMPSeq<ImGearXMPString>.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.ValuesName())
				{
					// Table values are parsed as rationals, unlike Names, which stay strings.
					Values = ImGearXMPSeq<ImGearXMPRational>.FromString(xmpAttr.Value);
				}
			}
		}



		/// <summary>
		/// Scalars are written from their Value, while sequences are written through the sequence's
		/// own ToString.
		/// </summary>
		internal override StructField[] SaveEntries()
		{
			List<StructField> xmpAttrs = new List<StructField>();

			if (Columns != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ColumnsName(), this.Columns.Value.ToString()));
			}

			if (Rows != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.RowsName(), this.Rows.Value.ToString()));
			}

			if (Names != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.NamesName(), this.Names.ToString()));
			}

			if (Values != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ValuesName(), this.Values.ToString()));
			}

			// Returns null rather than an empty array when no field is set.
			if (xmpAttrs.Count > 0)
				return xmpAttrs.ToArray();
			else
				return null;
		}
	}



	/// <summary>
	/// The ImGearXMPFlash class shows the flash settings of the image.
	/// </summary>
	public class ImGearXMPFlash : ImGearXMPStructure
	{
		internal const string NamespaceUri = "http://ns.adobe.com/exif/1.0/";
		internal const string Prefix = "exif";

		internal override void SetName(string stringValue)
		{
		}


		/// <summary>
		/// Instantiates a new instance of ImGearXMPFlash class.
		/// </summary>
		public ImGearXMPFlash() : base()
		{
		}



		internal ImGearXMPFlash(StructField[] xmpAttributes)
			: base(xmpAttributes)
		{
		}



		private ImGearXMPBoolean exifFlashFired;
		private ImGearXMPEnum<ImGearEXIFFlashReturn> exifFlashReturn;
		private ImGearXMPEnum<ImGearEXIFFlashMode> exifFlashMode;
		private ImGearXMPBoolean exifFlashFunction;
		private ImGearXMPBoolean exifRedEyeMode;

		/// <summary>
		/// Gets or sets a true/false value that indicates the camera's flash fired.
		/// </summary>
		public ImGearXMPBoolean Fired
		{
			get
			{
				return exifFlashFired;
			}
			set
			{
				exifFlashFired = value;
			}
		}

		/// <summary>
		/// Gets or sets the sensing method based on the status of second flash on returning.
		/// </summary>
		public ImGearXMPEnum<ImGearEXIFFlashReturn> Return
		{
			get
			{
				return exifFlashReturn;
			}
			set
			{
				exifFlashReturn = value;
			}
		}

		/// <summary>
		/// Gets or sets the camera's flash mode.
		/// </summary>
		public ImGearXMPEnum<ImGearEXIFFlashMode> Mode
		{
			get
			{
				return exifFlashMode;
			}
			set
			{
				exifFlashMode = value;
			}
		}

		/// <summary>
		/// Gets or sets if flash is or is not present.
		/// </summary>
		public ImGearXMPBoolean Function
		{
			get
			{
				return exifFlashFunction;
			}
			set
			{
				exifFlashFunction = value;
			}
		}

		/// <summary>
		/// Indicates if red eye reduction was used when taking the shot.
		/// </summary>
		public ImGearXMPBoolean RedEyeMode
		{
			get
			{
				return exifRedEyeMode;
			}
			set
			{
				exifRedEyeMode = value;
			}
		}

		/// <summary>
		/// Each name is matched against the resource names in turn. Unmatched names are dropped,
		/// and the last duplicate wins.
		/// </summary>
		internal override void LoadEntries(StructField[] xmpAttrs)
		{
			foreach (var xmpAttr in xmpAttrs)
			{
				if (xmpAttr.Name == Resources.ResourceStrings.FiredName())
				{
					Fired = ImGearXMPBoolean.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.ReturnName())
				{
					// The flash return and flash mode are parsed into their EXIF enum types; the
					// other three fields are booleans.
					Return = ImGearXMPEnum<ImGearEXIFFlashReturn>.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.ModeName())
				{
					Mode = ImGearXMPEnum<ImGearEXIFFlashMode>.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.FunctionName())
				{
					Function = ImGearXMPBoolean.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.RedEyeModeName())
				{
					RedEyeMode = ImGearXMPBoolean.FromString(xmpAttr.Value);
				}
			}
		}



		/// <summary>
		/// Only fields that are set are written, in the order Fired, Return, Mode, Function,
		/// RedEyeMode.
		/// </summary>
		internal override StructField[] SaveEntries()
		{
			List<StructField> xmpAttrs = new List<StructField>();

			if (Fired != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.FiredName(), this.Fired.Value.ToString()));
			}

			if (Return != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ReturnName(), this.Return.Value.ToString()));
			}

			if (Mode != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ModeName(), this.Mode.Value.ToString()));
			}

			if (Function != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.FunctionName(), this.Function.Value.ToString()));
			}

			if (RedEyeMode != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.RedEyeModeName(), this.RedEyeMode.Value.ToString()));
			}

			// Returns null when nothing is set, so an empty flash structure writes no fields.
			if (xmpAttrs.Count > 0)
				return xmpAttrs.ToArray();
			else
				return null;
		}
	}



	/// <summary>
	/// The ImGearXMPCFAPattern class represents the CFA of the image.
	/// </summary>
	public class ImGearXMPCFAPattern : ImGearXMPStructure
	{
		internal const string NamespaceUri = "http://ns.adobe.com/exif/1.0/";
		internal const string Prefix = "exif";

		internal override void SetName(string stringValue)
		{
		}



		/// <summary>
		/// Instantiates a new instance of ImGearXMPCFAPattern class.
		/// </summary>
		public ImGearXMPCFAPattern() : base()
		{
		}



		internal ImGearXMPCFAPattern(StructField[] xmpAttributes)
			: base(xmpAttributes)
		{
		}



		/// <summary>
		/// For a 2 × 2 pattern, Columns and Rows are 2 each and Values holds four entries, one per
		/// cell. The counts are not checked here.
		/// </summary>
		private ImGearXMPInteger exifCFAPatternColumns;
		private ImGearXMPInteger exifCFAPatternRows;
		private ImGearXMPSeq<ImGearXMPInteger> exifCFAPatternValues;

		/// <summary>
		/// Gets or sets the amount of columns in the CFA.
		/// </summary>
		public ImGearXMPInteger Columns
		{
			get
			{
				return exifCFAPatternColumns;
			}
			set
			{
				exifCFAPatternColumns = value;
			}
		}

		/// <summary>
		/// Gets or sets the amount of row of the CFA.
		/// </summary>
		public ImGearXMPInteger Rows
		{
			get
			{
				return exifCFAPatternRows;
			}
			set
			{
				exifCFAPatternRows = value;
			}
		}

		/// <summary>
		/// Gets or sets the values of the CFA separated by ",".
		/// </summary>
		public ImGearXMPSeq<ImGearXMPInteger> Values
		{
			get
			{
				return exifCFAPatternValues;
			}
			set
			{
				exifCFAPatternValues = value;
			}
		}

		/// <summary>
		/// Same matching as the other structures: unknown names are skipped, and a later duplicate
		/// replaces an earlier value.
		/// </summary>
		internal override void LoadEntries(StructField[] xmpAttrs)
		{
			foreach (var xmpAttr in xmpAttrs)
			{
				if (xmpAttr.Name == Resources.ResourceStrings.ColumnsName())
				{
					Columns = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.RowsName())
				{
					Rows = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.ValuesName())
				{
					Values = ImGearXMPSeq<ImGearXMPInteger>.FromString(xmpAttr.Value);
				}
			}
		}



		/// <summary>
		/// Only set fields are written; null is returned when none is set.
		/// </summary>
		internal override StructField[] SaveEntries()
		{
			List<StructField> xmpAttrs = new List<StructField>();

			if (Columns != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ColumnsName(), this.Columns.Value.ToString()));
			}

			if (Rows != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.RowsName(), this.Rows.ToString()));
			}

			if (Values != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ValuesName(), this.Values.ToString()));
			}

			if (xmpAttrs.Count > 0)
				return xmpAttrs.ToArray();
			else
				return null;
		}
	}



	/// <summary>
	/// The ImGearXMPDeviceSettings represent the settings of a device.
	/// </summary>
	public class ImGearXMPDeviceSettings : ImGearXMPStructure
	{
		internal const string NamespaceUri = "http://ns.adobe.com/exif/1.0/";
		internal const string Prefix = "exif";

		internal override void SetName(string stringValue)
		{
		}



		/// <summary>
		/// Instantiates a new instance of ImGearXMPDeviceSettings class.
		/// </summary>
		public ImGearXMPDeviceSettings() : base()
		{
		}



		internal ImGearXMPDeviceSettings(StructField[] xmpAttributes)
			: base(xmpAttributes)
		{
		}



		/// <summary>
		/// Settings is kept as an ordered sequence of strings, independent of Columns and Rows.
		/// </summary>
		private ImGearXMPInteger exifDeviceSettingDescColumns;
		private ImGearXMPInteger exifDeviceSettingDescRows;
		private ImGearXMPSeq<ImGearXMPString> exifDeviceSettingDescSettings;

		/// <summary>
		/// Gets or sets the amount of columns of the device. 
		/// </summary>
		public ImGearXMPInteger Columns
		{
			get
			{
				return exifDeviceSettingDescColumns;
			}
			set
			{
				exifDeviceSettingDescColumns = value;
			}
		}

		/// <summary>
		/// Gets or sets the amount of rows of the device.
		/// </summary>
		public ImGearXMPInteger Rows
		{
			get
			{
				return exifDeviceSettingDescRows;
			}
			set
			{
				exifDeviceSettingDescRows = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of device settings separated by ",".
		/// </summary>
		public ImGearXMPSeq<ImGearXMPString> Settings
		{
			get
			{
				return exifDeviceSettingDescSettings;
			}
			set
			{
				exifDeviceSettingDescSettings = value;
			}
		}

		/// <summary>
		/// Unknown names are ignored, and a repeated name keeps its last value.
		/// </summary>
		internal override void LoadEntries(StructField[] xmpAttrs)
		{
			foreach (var xmpAttr in xmpAttrs)
			{
				if (xmpAttr.Name == Resources.ResourceStrings.ColumnsName())
				{
					Columns = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.RowsName())
				{
					Rows = ImGearXMPInteger.FromString(xmpAttr.Value);
				}
				else if (xmpAttr.Name == Resources.ResourceStrings.SettingsName())
				{
					Settings = ImGearXMPSeq<ImGearXMPString>.FromString(xmpAttr.Value);
				}
			}
		}



		/// <summary>
		/// Only set fields are written; with none set the result is null instead of an empty array.
		/// </summary>
		internal override StructField[] SaveEntries()
		{
			List<StructField> xmpAttrs = new List<StructField>();

			if (Columns != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.ColumnsName(), this.Columns.Value.ToString()));
			}

			if (Rows != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.RowsName(), this.Rows.Value.ToString()));
			}

			if (Settings != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.SettingsName(), this.Settings.ToString()));
			}

			if (xmpAttrs.Count > 0)
				return xmpAttrs.ToArray();
			else
				return null;
		}
	}



	/// <summary>
	/// This class stores GPS coordinate.
	/// </summary>
	public class ImGearXMPGPSCoordinate : ImGearXMPValue
	{
		/// <summary>
		/// Every part is optional and null until set. MinuteFraction is a separate field alongside
		/// Second.
		/// </summary>
		private ImGearXMPInteger exifGPSCoordinateDegree;
		private ImGearXMPInteger exifGPSCoordinateMinute;
		private ImGearXMPInteger exifGPSCoordinateSecond;
		private ImGearXMPInteger exifGPSCoordinateMinuteFraction;
		private ImGearXMPEnum<ImGearXMPGPSDirection> exifGPSCoordinateDirection;

		/// <summary>
		/// Gets or sets the degree of the GPS coordinate.
		/// </summary>
		public ImGearXMPInteger Degree
		{
			get
			{
				return exifGPSCoordinateDegree;
			}
			set
			{
				exifGPSCoordinateDegree = value;
			}
		}

		/// <summary>
		/// Gets or sets the minute of the GPS coordinate.
		/// </summary>
		public ImGearXMPInteger Minute
		{
			get
			{
				return exifGPSCoordinateMinute;
			}
			set
			{
				exifGPSCoordinateMinute = value;
			}
		}

		/// <summary>
		/// Gets or sets the second of GPS coordinate.
		/// </summary>
		public ImGearXMPInteger Second
		{
			get
			{
				return exifGPSCoordinateSecond;
			}
			set
			{
				exifGPSCoordinateSecond = value;
			}
		}

		/// <summary>
		/// Gets or sets the fractional part, in minutes, of the coordinate.
		/// </summary>
		public ImGearXMPInteger MinuteFraction
		{
			get
			{
				return exifGPSCoordinateMinuteFraction;
			}
			set
			{
				exifGPSCoordinateMinuteFraction = value;
			}
		}

		/// <summary>
		/// Gets or sets the direction of the GPS coordinate.
		/// </summary>
		public ImGearXMPEnum<ImGearXMPGPSDirection> Direction
		{
			get
			{
				return exifGPSCoordinateDirection;
			}
			set
			{
				exifGPSCoordinateDirection = value;
			}
		}



		/// <summary>
		/// Instantiates a new instance of ImGearXMPGPSCoordinate class.
		/// </summary>
		public ImGearXMPGPSCoordinate() : base()
		{
		}



		/// <summary>
		/// Instantiates a new instance of ImGearXMPGPSCoordinate class.
		/// </summary>
		/// <param name="degree">Degree of the GPS coordinate.</param>
		/// <param name="minute">Minute of the GPS coordinate.</param>
		/// <param name="second">Second of the GPS coordinate.</param>
		/// <param name="direction">Direction of the GPS coordinate.</param>
		public ImGearXMPGPSCoordinate(int degree, int minute, int second, ImGearXMPGPSDirection direction) : base()
		{
			// Whole-number parts, for example 40° 26′ 46″ N gives degree 40, minute 26 and second
			// 46.
			this.exifGPSCoordinateDegree = new ImGearXMPInteger (degree);
			this.exifGPSCoordinateMinute = new ImGearXMPInteger (minute);
			this.exifGPSCoordinateSecond = new ImGearXMPInteger (second);
			// This constructor takes whole seconds only, so the minute fraction is left unset.
			this.exifGPSCoordinateMinuteFraction = null;
			this.exifGPSCoordinateDirection = new ImGearXMPEnum<ImGearXMPGPSDirection> (direction);
		}



		internal override void ParseValue(string stringValue)
		{
		}
	}
}
