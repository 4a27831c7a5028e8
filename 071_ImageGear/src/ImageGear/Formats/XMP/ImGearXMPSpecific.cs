using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using ImageGear.Core;
using App.ByteConversion;
using Resources;

namespace ImageGear.Formats.XMP
{
	#region T_ImGearXMPDimensions
	/// <summary>
	/// See also XMP Specification, Part 2.
	/// This class represants image description's dimensions.
	/// Class uses standart dimension's namespace and element descriptions.
	/// </summary>
	public class ImGearXMPDimensions : ImGearXMPStructure
	{
		/// <summary>
		/// Namespace and prefix under which the width, height and unit fields are qualified.
		/// </summary>
		internal const string DimensionsNamespace = "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
		internal const string DimensionsPrefix = "stDim";

		private ImGearXMPReal m_width = null;
		private ImGearXMPReal m_height = null;
		private ImGearXMPString m_unit = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ImGearXMPDimensions()
			: base()
		{
		}

		/// <summary>
		/// Gets/sets dimension's width.
		/// </summary>
		public ImGearXMPReal Width
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
			}
		}

		/// <summary>
		/// Gets/sets dimension's height.
		/// </summary>
		public ImGearXMPReal Height
		{
			get
			{
				return m_height;
			}
			set
			{
				m_height = value;
			}

		}

		/// <summary>
		/// Gets/sets dimension's unit.
		/// </summary>
		public ImGearXMPString Unit
		{
			get
			{
				return m_unit;
			}
			set
			{
				m_unit = value;
			}

		}

		/// <summary>
		/// Intentionally empty; the fields are read through SetProperties rather than parsed from
		/// one value string.
		/// </summary>
		internal override void ParseValue(string type)
		{
		}

		/// <summary>
		/// The base constructor receives the raw fields; SetProperties is the override that fills
		/// this type's members from them.
		/// </summary>
		internal ImGearXMPDimensions(StructField[] values)
			: base(values)
		{
		}

		/// <summary>
		/// Names are matched exactly; unknown fields are skipped. When a name repeats, the last
		/// occurrence wins. A field that fails to parse sets its member to null, clearing any
		/// earlier value.
		/// </summary>
		internal override void SetProperties(StructField[] properties)
		{
			for (int n = 0; n < properties.Length; n++)
			{
				if (properties[n].Name == ResourceStrings.Width())
				{
					m_width = ImGearXMPReal.Create(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.Height())
				{
					m_height = ImGearXMPReal.Create(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.Unit())
				{
					m_unit = ImGearXMPString.FromString(properties[n].Value);
				}

			}
		}

		/// <summary>
		/// Fields are emitted in the fixed order width, height, unit, and only the non-null ones
		/// are included.
		/// </summary>
		internal override StructField[] GetProperties()
		{
			List<StructField> l = new List<StructField>();

			if (m_width != null)
			{
				// Written with the invariant culture, so the text must parse back through the
				// invariant Create; a value such as 2.5 is always written as "2.5".
				l.Add(new StructField(ResourceStrings.Width(), m_width.Value.ToString(CultureInfo.InvariantCulture)));
			}
			if (m_height != null)
			{
				l.Add(new StructField(ResourceStrings.Height(), m_height.Value.ToString(CultureInfo.InvariantCulture)));
			}
			if(m_unit != null)
			{
				l.Add(new StructField(ResourceStrings.Unit(), m_unit.Value.ToString()));
			}
			// Returns null rather than an empty array when no field is set, so callers must treat
			// null as "no fields".
			if (l.Count > 0)
				return l.ToArray();
			return null;
		}
	}
	#endregion
	#region T_ImGearXMPFont
    
  
	/// <summary>
	/// See also XMP Specification, Part 2.
	/// This class represants font description.
	/// Class uses standart font's namespace and element descriptions.
	/// </summary>
	public class ImGearXMPFont : ImGearXMPStructure
	{
		/// <summary>
		/// Namespace and prefix under which the font fields are qualified.
		/// </summary>
		internal const string FontNamespace = "http://ns.adobe.com/xap/1.0/sType/Font#";
		internal const string FontPrefix = "stFnt";

		private ImGearXMPString m_fontName = null;
		private ImGearXMPString m_fontFamily = null;
		private ImGearXMPString m_fontFace = null;
		private ImGearXMPString m_fontType = null;
		private ImGearXMPString m_versionString = null;
		private ImGearXMPBoolean m_composite = null;
		private ImGearXMPString m_fontFileName = null;
		/// <summary>
		/// A null sequence means the field is absent and it is omitted on write.
		/// </summary>
		private ImGearXMPSeq<ImGearXMPString> m_childFontFiles = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ImGearXMPFont()
			: base()
		{
		}

		/// <summary>
		/// Gets/sets font's name.
		/// </summary>
		public ImGearXMPString FontName
		{
			get
			{
				return m_fontName;
			}
			set
			{
				m_fontName = value;
			}
		}

		/// <summary>
		/// Gets/sets font's family name.
		/// </summary>
		public ImGearXMPString FontFamily
		{
			get
			{
				return m_fontFamily;
			}
			set
			{
				m_fontFamily = value;
			}
		}

		/// <summary>
		/// Gets/sets font's face.
		/// </summary>
		public ImGearXMPString FontFace
		{
			get
			{
				return m_fontFace;
			}
			set
			{
				m_fontFace = value;
			}

		}

		/// <summary>
		/// Gets/sets font's type.
		/// </summary>
		public ImGearXMPString FontType
		{
			get
			{
				return m_fontType;
			}
			set
			{
				m_fontType = value;
			}

		}

		/// <summary>
		/// Gets/sets font's version.
		/// </summary>
		public ImGearXMPString VersionString
		{
			get
			{
				return m_versionString;
			}
			set
			{
				m_versionString = value;
			}

		}

		/// <summary>
		/// Gets/sets flag which is true if font is composite.
		/// </summary>
		public ImGearXMPBoolean Composite
		{
			get
			{
				return m_composite;
			}
			set
			{
				m_composite = value;
			}

		}

		/// <summary>
		/// Gets/sets font's file name or pathname.
		/// </summary>
		public ImGearXMPString FontFileName
		{
			get
			{
				return m_fontFileName;
			}
			set
			{
				m_fontFileName = value;
			}

		}
		/// <summary>
		/// Gets/sets list of child's font file names or pathnames for a multiple byte font.
		/// </summary>
		public ImGearXMPSeq<ImGearXMPString> ChildFontFiles
		{
			get
			{
				return m_childFontFiles;
			}
			set
			{
				m_childFontFiles = value;
			}

		}

		/// <summary>
		/// Intentionally empty; the fields are read through SetProperties.
		/// </summary>
		internal override void ParseValue(string type)
		{
		}

		/// <summary>
		/// The base constructor receives the raw fields; SetProperties is the override that fills
		/// the font members from them.
		/// </summary>
		internal ImGearXMPFont(StructField[] values)
			: base(values)
		{
		}

		/// <summary>
		/// Each name is compared against the resource strings in turn; the first match wins. Names
		/// that match nothing are ignored, and a later duplicate overwrites an earlier one.
		/// </summary>
		internal override void SetProperties(StructField[] properties)
		{
			for (int n = 0; n < properties.Length; n++)
			{
				if (properties[n].Name == ResourceStrings.FontName())
				{
					m_fontName = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.FontFamily() )
				{
					m_fontFamily = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.FontFace() )
				{
					m_fontFace = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.FontType())
				{
					m_fontType = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.VersionString() )
				{
					m_versionString = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.CompositeFont() )
				{
					m_composite = ImGearXMPBoolean.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.FontFileName() )
				{
					m_fontFileName = ImGearXMPString.FromString(properties[n].Value);
				}
				else if (properties[n].Name == ResourceStrings.ChildFontFiles() )
				{
					m_childFontFiles = ImGearXMPSeq<ImGearXMPString>.Create(properties[n].Value);
				}
			}
		}

		/// <summary>
		/// Fields are emitted in the fixed order name, family, face, type, version, composite, file
		/// name, child files; unset fields are omitted.
		/// </summary>
		internal override StructField[] GetProperties()
		{
			List<StructField> l = new List<StructField>();

			if (m_fontName != null)
			{
				l.Add(new StructField(ResourceStrings.FontName(), m_fontName.Value.ToString()));
			}

			if (m_fontFamily != null)
			{
				l.Add(new StructField(ResourceStrings.FontFamily(), m_fontFamily.Value.ToString()));
			}

			if (m_fontFace != null)
			{
				l.Add(new StructField(ResourceStrings.FontFace(), m_fontFace.Value.ToString()));
			}

			if (m_fontType != null)
			{
				l.Add(new StructField(ResourceStrings.FontType(), m_fontType.Value.ToString()));
			}

			if (m_versionString != null)
			{
				l.Add(new StructField(ResourceStrings.VersionString(), m_versionString.Value.ToString()));
			}

			if (m_composite != null)
			{
				// The boolean is written with bool.ToString, giving "True" or "False";
				// ImGearXMPBoolean.FromString must accept that form when the text is read back.
				l.Add(new StructField(ResourceStrings.CompositeFont(), m_composite.Value.ToString()));
			}

			if (m_fontFileName != null)
			{
				l.Add(new StructField(ResourceStrings.FontFileName(), m_fontFileName.Value.ToString()));
			}

			if (m_childFontFiles != null)
			{
				// The sequence itself is converted with ToString, unlike the other fields, which
				// convert their Value. SetProperties reads it back with ImGearXMPSeq.Create, so
				// the two formats must stay in step.
				l.Add(new StructField(ResourceStrings.ChildFontFiles(), m_childFontFiles.ToString()));
			}

			// An empty result is returned as null, not as an empty array.
			if (l.Count > 0)
				return l.ToArray();
			return null;
		}
	}
	#endregion
	#region T_ImGearXMPReal
	/// <summary>
	/// See also XMP Specification, Part 2.
	/// This class represants Real value from XMP specification.
	/// </summary>
	public class ImGearXMPReal
	{
		private double m_rValue; 

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">Parameter specifies real value.</param>
		public ImGearXMPReal(double value)
			: base()
		{
			m_rValue = value;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">Parameter specifies real value.</param>
		/// <param name="binRep"></param>
		public ImGearXMPReal(double value, string binRep)
			: base()
		{
		}

		/// <summary>
		/// Gets Real value.
		/// </summary>
		public double Value
		{
			get
			{
				return m_rValue;
			}
		}
		/// <summary>
		/// Invalid attribute. Don't use.
		/// </summary>
		public string BinRepQualifier
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null for null or non-numeric text instead of throwing, so a malformed field
		/// leaves the property unset. Only FormatException is caught; a value beyond the double
		/// range does not reach the catch block and is not handled here.
		/// </summary>
		internal static ImGearXMPReal Create(string value)
		{
			if (value == null)
				return null;

			ImGearXMPReal r = null; 
			try
			{
				// double.Parse uses the invariant culture, so "1.5" parses the same way
				// regardless of the machine's settings.
				r = new ImGearXMPReal(double.Parse(value, CultureInfo.InvariantCulture));
			}
			catch (FormatException)
			{
				r = null;
			}

			return r;
		}
	}
	#endregion

	#region T_ImGearXMPThumbnail
	/// <summary>
	/// See also XMP Specification, Part 3, APPENDIX 2: EXIF and TIFF PROPERTIES IN XMP.
	/// This class represants JPEG thumbnail description.
	/// </summary>
	public class ImGearXMPThumbnail : ImGearXMPValue
	{
		/// <summary>
		/// Constuctor.
		/// </summary>
		public ImGearXMPThumbnail()
			: base()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="page"></param>
		public ImGearXMPThumbnail(ImGearPage page)
		{
		}

		/// <summary>
		/// Gets/sets page image for thumbnail.
		/// </summary>
		public ImGearPage Value
		{
			get
			{
				return null;
			}

			set
			{
			}
		}

		internal override void ParseValue(string type)
		{
		}
	}
	#endregion
}
